namespace SBSDKComWrapperLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Receives calls for the board's base event interface. As with the other helper, each instance
    /// is meant to carry one handler and its own cookie.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ISBSDKBaseClassEvents_SinkHelper : _ISBSDKBaseClassEvents
    {
        /// <summary>
        /// Usually one of these delegates is set on a given instance, so the other callbacks on
        /// that instance do nothing.
        /// </summary>
        public _ISBSDKBaseClassEvents_OnXYDownEventHandler m_OnXYDownDelegate;
        public _ISBSDKBaseClassEvents_OnXYMoveEventHandler m_OnXYMoveDelegate;
        public _ISBSDKBaseClassEvents_OnXYUpEventHandler m_OnXYUpDelegate;
        public _ISBSDKBaseClassEvents_OnXYNonProjectedDownEventHandler m_OnXYNonProjectedDownDelegate;
        public _ISBSDKBaseClassEvents_OnXYNonProjectedMoveEventHandler m_OnXYNonProjectedMoveDelegate;
        public _ISBSDKBaseClassEvents_OnXYNonProjectedUpEventHandler m_OnXYNonProjectedUpDelegate;
        public _ISBSDKBaseClassEvents_OnXMLAnnotationEventHandler m_OnXMLAnnotationDelegate;
        public _ISBSDKBaseClassEvents_OnNoToolEventHandler m_OnNoToolDelegate;
        public _ISBSDKBaseClassEvents_OnPenEventHandler m_OnPenDelegate;
        public _ISBSDKBaseClassEvents_OnEraserEventHandler m_OnEraserDelegate;
        public _ISBSDKBaseClassEvents_OnRectangleEventHandler m_OnRectangleDelegate;
        public _ISBSDKBaseClassEvents_OnLineEventHandler m_OnLineDelegate;
        public _ISBSDKBaseClassEvents_OnCircleEventHandler m_OnCircleDelegate;
        public _ISBSDKBaseClassEvents_OnPrintEventHandler m_OnPrintDelegate;
        public _ISBSDKBaseClassEvents_OnNextEventHandler m_OnNextDelegate;
        public _ISBSDKBaseClassEvents_OnPreviousEventHandler m_OnPreviousDelegate;
        public _ISBSDKBaseClassEvents_OnClearEventHandler m_OnClearDelegate;
        public _ISBSDKBaseClassEvents_OnSBSDKBoardStatusChangeEventHandler m_OnSBSDKBoardStatusChangeDelegate;
        /// <summary>
        /// Cookie from Advise, kept so that Unadvise can detach this one sink.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// The four coordinate values pass straight through without range checks or conversion. Any
        /// scaling is up to the handler.
        /// </summary>
        public void OnXYDown(int a, int b, int c, int d)
        {
            if (null != m_OnXYDownDelegate)
            {
                m_OnXYDownDelegate(a, b, c, d);
            }
        }

        public void OnXYMove(int a, int b, int c, int d)
        {
            if (null != m_OnXYMoveDelegate)
            {
                m_OnXYMoveDelegate(a, b, c, d);
            }
        }

        public void OnXYUp(int a, int b, int c, int d)
        {
            if (null != m_OnXYUpDelegate)
            {
                m_OnXYUpDelegate(a, b, c, d);
            }
        }

        public void OnXYNonProjectedDown(int a, int b, int c, int d)
        {
            if (null != m_OnXYNonProjectedDownDelegate)
            {
                m_OnXYNonProjectedDownDelegate(a, b, c, d);
            }
        }

        public void OnXYNonProjectedMove(int a, int b, int c, int d)
        {
            if (null != m_OnXYNonProjectedMoveDelegate)
            {
                m_OnXYNonProjectedMoveDelegate(a, b, c, d);
            }
        }

        public void OnXYNonProjectedUp(int a, int b, int c, int d)
        {
            if (null != m_OnXYNonProjectedUpDelegate)
            {
                m_OnXYNonProjectedUpDelegate(a, b, c, d);
            }
        }

        /// <summary>
        /// The annotation string is passed through as received. A null string from COM arrives as
        /// null, so the handler has to cope with it.
        /// </summary>
        public void OnXMLAnnotation(string a)
        {
            if (null != m_OnXMLAnnotationDelegate)
            {
                m_OnXMLAnnotationDelegate(a);
            }
        }

        /// <summary>
        /// The tool and button callbacks each pass their single int through unchanged.
        /// </summary>
        public void OnNoTool(int a)
        {
            if (null != m_OnNoToolDelegate)
            {
                m_OnNoToolDelegate(a);
            }
        }

        public void OnPen(int a)
        {
            if (null != m_OnPenDelegate)
            {
                m_OnPenDelegate(a);
            }
        }

        public void OnEraser(int a)
        {
            if (null != m_OnEraserDelegate)
            {
                m_OnEraserDelegate(a);
            }
        }

        public void OnRectangle(int a)
        {
            if (null != m_OnRectangleDelegate)
            {
                m_OnRectangleDelegate(a);
            }
        }

        public void OnLine(int a)
        {
            if (null != m_OnLineDelegate)
            {
                m_OnLineDelegate(a);
            }
        }

        public void OnCircle(int a)
        {
            if (null != m_OnCircleDelegate)
            {
                m_OnCircleDelegate(a);
            }
        }

        public void OnPrint(int a)
        {
            if (null != m_OnPrintDelegate)
            {
                m_OnPrintDelegate(a);
            }
        }

        public void OnNext(int a)
        {
            if (null != m_OnNextDelegate)
            {
                m_OnNextDelegate(a);
            }
        }

        public void OnPrevious(int a)
        {
            if (null != m_OnPreviousDelegate)
            {
                m_OnPreviousDelegate(a);
            }
        }

        public void OnClear(int a)
        {
            if (null != m_OnClearDelegate)
            {
                m_OnClearDelegate(a);
            }
        }

        /// <summary>
        /// This callback carries no arguments. A handler has to query the board itself to learn the
        /// new status.
        /// </summary>
        public void OnSBSDKBoardStatusChange()
        {
            if (null != m_OnSBSDKBoardStatusChangeDelegate)
            {
                m_OnSBSDKBoardStatusChangeDelegate();
            }
        }

        /// <summary>
        /// The cookie stays 0 and every delegate stays null until a subscriber sets one after
        /// Advise.
        /// </summary>
        internal _ISBSDKBaseClassEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnXYDownDelegate = null;
            m_OnXYMoveDelegate = null;
            m_OnXYUpDelegate = null;
            m_OnXYNonProjectedDownDelegate = null;
            m_OnXYNonProjectedMoveDelegate = null;
            m_OnXYNonProjectedUpDelegate = null;
            m_OnXMLAnnotationDelegate = null;
            m_OnNoToolDelegate = null;
            m_OnPenDelegate = null;
            m_OnEraserDelegate = null;
            m_OnRectangleDelegate = null;
            m_OnLineDelegate = null;
            m_OnCircleDelegate = null;
            m_OnPrintDelegate = null;
            m_OnNextDelegate = null;
            m_OnPreviousDelegate = null;
            m_OnClearDelegate = null;
            m_OnSBSDKBoardStatusChangeDelegate = null;
        }
    }
}
