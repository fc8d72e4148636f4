namespace SBSDKComWrapperLib
{
	using System.Runtime.InteropServices;
	using System;
	using System.Collections;

	/// <summary>
	/// SinkHelper class
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
	public sealed class _ISBSDKBaseClass2_4PrivateEvents_SinkHelper : _ISBSDKBaseClass2_4PrivateEvents
	{
		/// <summary>
		/// A sink helper carries one delegate only. The provider makes a new helper for each added
		/// handler, so each handler has its own COM subscription and cookie.
		/// </summary>
		public _ISBSDKBaseClass2_4PrivateEvents_OnVolumeEventHandler m_OnVolumeDelegate;
		public _ISBSDKBaseClass2_4PrivateEvents_OnMuteEventHandler m_OnMuteDelegate;
		public _ISBSDKBaseClass2_4PrivateEvents_OnBubbleNotificationEventHandler m_OnBubbleNotificationDelegate;
		public _ISBSDKBaseClass2_4PrivateEvents_OnPenTrayExistsEventHandler m_OnPenTrayExistsDelegate;
		public _ISBSDKBaseClass2_4PrivateEvents_OnGetDeviceIsHIDOnlyEventHandler m_OnGetDeviceIsHIDOnlyDelegate;
		public _ISBSDKBaseClass2_4PrivateEvents_OnGetIntHardwareParameterEventHandler m_OnGetIntHardwareParameterDelegate;
		/// <summary>
		/// The cookie returned by Advise. Unadvise needs it to detach exactly this sink and leave
		/// the others connected.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Called by the event source through the connection point. If no delegate is set for this
		/// event the call is ignored, so on any one helper only the method for its own event does
		/// anything.
		/// </summary>
		public void OnVolume(int a, _SBCSDK_VOLUME_DEVICE b, float c)
		{
			if (m_OnVolumeDelegate != null)
			{
				m_OnVolumeDelegate(a, b, c);
			}
		}

		public void OnMute(int a, _SBCSDK_MUTE_DEVICE b, bool c)
		{
			if (m_OnMuteDelegate != null)
			{
				m_OnMuteDelegate(a, b, c);
			}
		}

		public void OnBubbleNotification(int a, _SBCSDK_BUBBLE_NOTIFICATION_TYPE b, int c, int d)
		{
			if (m_OnBubbleNotificationDelegate != null)
			{
				m_OnBubbleNotificationDelegate(a, b, c, d);
			}
		}

		public void OnPenTrayExists(int a, bool b)
		{
			if (m_OnPenTrayExistsDelegate != null)
			{
				m_OnPenTrayExistsDelegate(a, b);
			}
		}

		public void OnGetDeviceIsHIDOnly(int a, bool b)
		{
			if (m_OnGetDeviceIsHIDOnlyDelegate != null)
			{
				m_OnGetDeviceIsHIDOnlyDelegate(a, b);
			}
		}

		public void OnGetIntHardwareParameter(int a, _SBCSDK_INT_HARDWARE_PARAMETER b, int c)
		{
			if (m_OnGetIntHardwareParameterDelegate != null)
			{
				m_OnGetIntHardwareParameterDelegate(a, b, c);
			}
		}

		/// <summary>
		/// Only the provider creates helpers. The cookie stays 0 and every delegate stays null
		/// until the provider calls Advise and sets one delegate.
		/// </summary>
		internal _ISBSDKBaseClass2_4PrivateEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnVolumeDelegate = null;
			m_OnMuteDelegate = null;
			m_OnBubbleNotificationDelegate = null;
			m_OnPenTrayExistsDelegate = null;
			m_OnGetDeviceIsHIDOnlyDelegate = null;
			m_OnGetIntHardwareParameterDelegate = null;
		}
	}

	/// <summary>
	/// EventProvider class
	/// </summary>
	internal sealed partial class _ISBSDKBaseClass2_4PrivateEvents_EventProvider : _ISBSDKBaseClass2_4PrivateEvents_Event, IDisposable
	{
		/// <summary>
		/// Connection point's container
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// List of event sink helpers.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Connection point for the _ISBSDKBaseClass2_4PrivateEvents sinks.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;


		/// <summary>
		/// Initializes event provider and attempts to locate the default source interface supported on the connectable coclass.
		/// </summary>
		private void Init()
		{
			// Both fields are set here together, so they are null together before the first add
			// and after the last remove.
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
			System.Guid tmpGuid = new System.Guid(new byte[] { 0x19, 0x37, 0xb3, 0x70, 0x66, 0xf2, 0xc8, 0x41, 0xb5, 0xe6, 0xc6, 0x9b, 0x79, 0x3e, 0xa9, 0xbb, });
			// If the host has no connection point for this interface, this throws and the add that
			// called Init fails.
			m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out pConnectionPoint);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)pConnectionPoint;
			// The list is created only after the connection point is found, so an add that fails
			// here leaves both fields as they were.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// OnVolume event add method
		/// </summary>
		/// <param name="value">Specifies the event handler to be added.</param>
		public event _ISBSDKBaseClass2_4PrivateEvents_OnVolumeEventHandler OnVolume
		{
		add
		{
			// Add and remove for all six events take this same lock, so the list and the
			// connection point change on one thread at a time.
			lock (this)
			{
				// The connection point is null before the first add and after the last handler is
				// removed, so the next add connects again.
				if (m_ConnectionPoint == null)
				{
					Init();
				}

				_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = new _ISBSDKBaseClass2_4PrivateEvents_SinkHelper();
				int tmp = 0;
				// If Advise throws, the helper is never put in the list and nothing needs undoing.
				// A callback that arrives before the delegate is set finds it null and is ignored.
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmp);
				tmpSinkHelper.m_dwCookie = tmp;
				tmpSinkHelper.m_OnVolumeDelegate = value;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}

		/// <summary>
		/// OnVolume event remove method
		/// </summary>
		/// <param name="value">Specifies the event handler to be removed.</param>
		remove
		{
			// Removing a handler that was never added, or passing null, matches nothing and does
			// nothing. A handler added twice has two sinks, so each remove detaches one of them.
			lock (this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int tmpCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < tmpCount; i++)
					{
						_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = (_ISBSDKBaseClass2_4PrivateEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Delegate Equals compares target and method, so an equal delegate built
						// separately still matches the one that was stored.
						if (tmpSinkHelper.m_OnVolumeDelegate != null && tmpSinkHelper.m_OnVolumeDelegate.Equals(value))
						{
							// Removing shifts the later indexes and makes tmpCount stale, so the
							// loop breaks right after the first match.
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
							// tmpCount was taken before the removal, so 1 means the list is now
							// empty. The list holds helpers for all six events, so this happens
							// only when the last handler of any event goes.
							if (tmpCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								// Clearing both fields makes the next add run Init again instead
								// of using a released object.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}
		}

		/// <summary>
		/// OnMute event add method
		/// </summary>
		/// <param name="value">Specifies the event handler to be added.</param>
		public event _ISBSDKBaseClass2_4PrivateEvents_OnMuteEventHandler OnMute
		{
		add
		{
			// Same steps as add_OnVolume, but this stores the mute delegate.
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}

				_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = new _ISBSDKBaseClass2_4PrivateEvents_SinkHelper();
				int tmp = 0;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmp);
				tmpSinkHelper.m_dwCookie = tmp;
				tmpSinkHelper.m_OnMuteDelegate = value;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}

		/// <summary>
		/// OnMute event remove method
		/// </summary>
		/// <param name="value">Specifies the event handler to be removed.</param>
		remove
		{
			// Same matching and teardown as remove_OnVolume. Only helpers whose mute delegate is
			// set can match.
			lock (this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int tmpCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < tmpCount; i++)
					{
						_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = (_ISBSDKBaseClass2_4PrivateEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tmpSinkHelper.m_OnMuteDelegate != null && tmpSinkHelper.m_OnMuteDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
							if (tmpCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}
		}

		/// <summary>
		/// OnBubbleNotification event add method
		/// </summary>
		/// <param name="value">Specifies the event handler to be added.</param>
		public event _ISBSDKBaseClass2_4PrivateEvents_OnBubbleNotificationEventHandler OnBubbleNotification
		{
		add
		{
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}

				_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = new _ISBSDKBaseClass2_4PrivateEvents_SinkHelper();
				int tmp = 0;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmp);
				tmpSinkHelper.m_dwCookie = tmp;
				tmpSinkHelper.m_OnBubbleNotificationDelegate = value;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}

		/// <summary>
		/// OnBubbleNotification event remove method
		/// </summary>
		/// <param name="value">Specifies the event handler to be removed.</param>
		remove
		{
			lock (this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int tmpCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < tmpCount; i++)
					{
						_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = (_ISBSDKBaseClass2_4PrivateEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tmpSinkHelper.m_OnBubbleNotificationDelegate != null && tmpSinkHelper.m_OnBubbleNotificationDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
							if (tmpCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}
		}

		/// <summary>
		/// OnPenTrayExists event add method
		/// </summary>
		/// <param name="value">Specifies the event handler to be added.</param>
		public event _ISBSDKBaseClass2_4PrivateEvents_OnPenTrayExistsEventHandler OnPenTrayExists
		{
		add
		{
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}

				_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = new _ISBSDKBaseClass2_4PrivateEvents_SinkHelper();
				int tmp = 0;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmp);
				tmpSinkHelper.m_dwCookie = tmp;
				tmpSinkHelper.m_OnPenTrayExistsDelegate = value;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}

		/// <summary>
		/// OnPenTrayExists event remove method
		/// </summary>
		/// <param name="value">Specifies the event handler to be removed.</param>
		remove
		{
			lock (this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int tmpCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < tmpCount; i++)
					{
						_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = (_ISBSDKBaseClass2_4PrivateEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tmpSinkHelper.m_OnPenTrayExistsDelegate != null && tmpSinkHelper.m_OnPenTrayExistsDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
							if (tmpCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}
		}

		/// <summary>
		/// OnGetDeviceIsHIDOnly event add method
		/// </summary>
		/// <param name="value">Specifies the event handler to be added.</param>
		public event _ISBSDKBaseClass2_4PrivateEvents_OnGetDeviceIsHIDOnlyEventHandler OnGetDeviceIsHIDOnly
		{
		add
		{
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}

				_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = new _ISBSDKBaseClass2_4PrivateEvents_SinkHelper();
				int tmp = 0;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmp);
				tmpSinkHelper.m_dwCookie = tmp;
				tmpSinkHelper.m_OnGetDeviceIsHIDOnlyDelegate = value;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}

		/// <summary>
		/// OnGetDeviceIsHIDOnly event remove method
		/// </summary>
		/// <param name="value">Specifies the event handler to be removed.</param>
		remove
		{
			lock (this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int tmpCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < tmpCount; i++)
					{
						_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = (_ISBSDKBaseClass2_4PrivateEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tmpSinkHelper.m_OnGetDeviceIsHIDOnlyDelegate != null && tmpSinkHelper.m_OnGetDeviceIsHIDOnlyDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
							if (tmpCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}
		}

		/// <summary>
		/// OnGetIntHardwareParameter event add method
		/// </summary>
		/// <param name="value">Specifies the event handler to be added.</param>
		public event _ISBSDKBaseClass2_4PrivateEvents_OnGetIntHardwareParameterEventHandler OnGetIntHardwareParameter
		{
		add
		{
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}

				_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = new _ISBSDKBaseClass2_4PrivateEvents_SinkHelper();
				int tmp = 0;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmp);
				tmpSinkHelper.m_dwCookie = tmp;
				tmpSinkHelper.m_OnGetIntHardwareParameterDelegate = value;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}

		/// <summary>
		/// OnGetIntHardwareParameter event remove method
		/// </summary>
		/// <param name="value">Specifies the event handler to be removed.</param>
		remove
		{
			lock (this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int tmpCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < tmpCount; i++)
					{
						_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper = (_ISBSDKBaseClass2_4PrivateEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tmpSinkHelper.m_OnGetIntHardwareParameterDelegate != null && tmpSinkHelper.m_OnGetIntHardwareParameterDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
							if (tmpCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}
		}

		/// <summary>
		/// Constructor of the event provider class.
		/// </summary>
		public _ISBSDKBaseClass2_4PrivateEvents_EventProvider(object host)
		{
			//get a connection point container object from the host...
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)host;
		}

		/// <summary>
		/// Finalizer: unadvises every sink still connected and releases the connection point.
		/// </summary>
		~_ISBSDKBaseClass2_4PrivateEvents_EventProvider()
		{
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					return;
				}
				foreach (_ISBSDKBaseClass2_4PrivateEvents_SinkHelper tmpSinkHelper in m_aEventSinkHelpers)
				{
					m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
				}
				m_aEventSinkHelpers = null;
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			// Runs the Finalize method through reflection, then tells the GC not to call it again,
			// so the cleanup runs only once.
			GetType().GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			System.GC.SuppressFinalize(this);
		}
	}
}
