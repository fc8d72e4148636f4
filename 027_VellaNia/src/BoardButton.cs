using DraveZo;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VellaNia.Creative;

namespace VellaNia
{
	/// <summary>
	/// This object conforms to the SMART
	/// Board multi-touch interface for compatibility.
	/// </summary>
	public class BoardButton : Button, IContactHandler
	{
		#region DependencyProperty listing
		/// <summary/>
		public static readonly DependencyProperty IsTouchedProperty =
			 DependencyProperty.Register("IsTouched", typeof(bool), typeof(BoardButton),
			new UIPropertyMetadata(false));

		/// <summary/>
		public static readonly DependencyProperty IsReactiveProperty =
			DependencyProperty.Register("IsReactive", typeof(bool), typeof(BoardButton),
			new UIPropertyMetadata(true));
		#endregion

		private bool? _enableMouseDrag;
		private bool _activateWindowOnDrag;

		/// <summary>
		/// Called by the SMART Board Agent when an object marked
		/// as multi-touch is released from a right-click event.
		/// </summary>
		public void OnRightClick(int contactId, Point pt) { }

		/// <summary>
		/// Called by the SMART Board Agent when an object marked
		/// as multi-touch is selected, or pressed down.
		/// </summary>
		public void OnContactDown(int contactId, Point pt, Size size)
		{
			// Contact state is kept per contact id, so several simultaneous touches each track
			// their own start point and click eligibility.
			ContactStateInfo contactInfo = null;
			if (!_contacts.TryGetValue(contactId, out contactInfo))
			{
				contactInfo = new ContactStateInfo();
				_contacts[contactId] = contactInfo;
			}
			// Re-initialising on every down resets a reused id, so a stale possibleClick flag from
			// an earlier contact never carries over.
			contactInfo.Initialize(pt, this.PointToScreen(pt));
			IsTouched = true;

			if (ContactDown != null)
				ContactDown(contactId, pt, size);
		}

		/// <summary>
		/// Called by the SMART Board Agent when an object marked 
		/// as multi-touch is moved around the Board.
		/// </summary>
		public void OnContactMove(int contactId, Point pt, Size size)
		{
			if (_contacts.ContainsKey(contactId))
			{
				ContactStateInfo contactInfo = _contacts[contactId];
				// Movement beyond 7 units from the start, measured in screen coordinates, cancels
				// the click; screen space keeps the test valid if the button itself moves during
				// the contact.
				if (contactInfo.ContactDown && (PointHelper.GetDistance(contactInfo.PtStartScreen, this.PointToScreen(pt)) > 7))
				{
					contactInfo.possibleClick = false;
				}
			}
			// Subscribers get move events even for ids that never went down here.
			if (ContactMove != null) ContactMove(contactId, pt, size);
		}

		/// <summary>
		/// Called by the SMART Board Agent when an object marked as 
		/// multi-touch is released at the end of a touch event.
		/// </summary>
		public void OnContactUp(int contactId, Point pt, Size size)
		{
			if (_contacts.ContainsKey(contactId))
			{
				ContactStateInfo contactInfo = _contacts[contactId];
				if (contactInfo.ContactDown)
				{
					// This check uses local coordinates rather than screen ones, so a button that
					// moved under the contact can still cancel the click here.
					if (PointHelper.GetDistance(contactInfo.PtStart, pt) > 7)
						contactInfo.possibleClick = false;

					// The click fires before ContactUp subscribers run, so handlers see the click
					// first.
					if (contactInfo.possibleClick)
						this.OnClick();
				}
			}
			if (ContactUp != null)
				ContactUp(contactId, pt, size);

			// turn off once no contact remains down.
			_contacts.Remove(contactId);
			IsTouched = _contacts.Count > 0;
		}

		/// <summary>
		/// Determines if the Button can be dragged within a window.
		/// </summary>
		public bool EnableWindowDrag { get; set; }

		/// <summary>
		/// Determines if the Button can be dragged with the mouse.
		/// </summary>
		public bool EnableMouseDrag
		{
			get
			{
				// With no explicit value, mouse drag follows EnableWindowDrag; assigning it once
				// breaks that link for good, since there is no way to reset it to null.
				return _enableMouseDrag == null
					 ? EnableWindowDrag
					 : _enableMouseDrag.GetValueOrDefault();
			}

			set { _enableMouseDrag = value; }
		}

		/// <summary>DependencyProperty
		/// Determines whether the BoardButton is currently activated
		/// by a touch event.
		/// </summary>
		public bool IsTouched
		{
			get { return (bool)GetValue(IsTouchedProperty); }
			set { SetValue(IsTouchedProperty, value); }
		}

		/// <summary>DependencyProperty
		/// Allows us to react to the Settings.IsReactive flag at a Board Object Level.
		/// </summary>
		public bool IsReactive
		{
			get { return (bool)GetValue(IsReactiveProperty); }
			set { SetValue(IsReactiveProperty, value); }
		}

		/// <summary>
		/// Entries are added on contact down and removed on contact up.
		/// </summary>
		readonly Dictionary<int, ContactStateInfo> _contacts = new Dictionary<int, ContactStateInfo>();

		/// <summary>
		/// Event called when a BoardButton is toggled via a ContactDown() 
		/// event.
		/// </summary>
		public event ContactEventHandler ContactDown;

		/// <summary>
		/// Event called when a BoardButton is toggled via a ContactMove()
		/// event.
		/// </summary>
		public event ContactEventHandler ContactMove;

		/// <summary>
		/// Event called when a BoardButton is toggled via a ContactUp()
		/// event.
		/// </summary>
		public event ContactEventHandler ContactUp;

		/// <summary>
		/// Exposed property on whether the window activates when we drag the window.
		/// Used to replicate native window dragging behavior
		/// IE: Drag on toolbar works, but does not activate window.
		/// </summary>
		public bool ActivateWindowOnDrag
		{
			get
			{
				return _activateWindowOnDrag;
			}
			set
			{
				_activateWindowOnDrag = value;
			}
		}
	}
}
