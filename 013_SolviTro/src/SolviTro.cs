using System;
using Microsoft.Office.Interop.PowerPoint;

namespace SolviTro
{
    /// <summary>
    /// The PowerPoint plug-in's main class, with the same contract as the Word plug-in's: created
    /// with PowerPoint's Application, Startup once PowerPoint is up, Shutdown when it closes. While
    /// a slide show runs, a PresentationState follows it and keeps the ink overlay over it.
    /// </summary>
    public class SolviTro
    {
        private Application _application;
        private PresentationState _state;

        public SolviTro(Application application)
        {
            _application = application;
        }

        public void Startup()
        {
            _application.SlideShowBegin += Application_SlideShowBegin;
            _application.SlideShowEnd += Application_SlideShowEnd;
        }

        public void Shutdown()
        {
            _application.SlideShowBegin -= Application_SlideShowBegin;
            _application.SlideShowEnd -= Application_SlideShowEnd;
            EndShow();
        }

        /// <summary>
        /// Major version 12 is Office 2007, 15 is Office 2013. No board is chosen (-1), so the
        /// overlay keeps its default gesture scale.
        /// </summary>
        private void Application_SlideShowBegin(SlideShowWindow Wn)
        {
            EndShow();
            int major = Convert.ToInt32(_application.Version.Split('.')[0]);
            _state = new PresentationState(Wn, major == 12, major == 15, false, false, -1);
            _state.ActionRequested += State_ActionRequested;
        }

        private void Application_SlideShowEnd(Presentation Pres)
        {
            EndShow();
        }

        private void State_ActionRequested(PresentationState state, string requestType, params object[] args)
        {
            if (requestType == "SlideShowTerminated")
                EndShow();
        }

        private void EndShow()
        {
            if (_state != null)
            {
                _state.ActionRequested -= State_ActionRequested;
                _state.Reset();
                _state = null;
            }
        }
    }
}
