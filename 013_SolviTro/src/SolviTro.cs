using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.PowerPoint;

namespace SolviTro
{
    /// <summary>
    /// The PowerPoint plug-in's main class, with the same contract as the Word plug-in's: created
    /// with PowerPoint's Application, Startup once PowerPoint is up, Shutdown when it closes. While
    /// a slide show runs, a PresentationState follows it and keeps the ink overlay over it; each
    /// slide's ink is kept by slide index when the show leaves it and put back when it is shown again.
    /// </summary>
    public class SolviTro
    {
        private Application _application;
        private PresentationState _state;
        private Dictionary<int, List<SMARTInkSDK.Stroke>> _slideInk = new Dictionary<int, List<SMARTInkSDK.Stroke>>();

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
            _state.SlideChanged += State_SlideChanged;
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

        private void State_SlideChanged(PresentationState state, int beforeChangeIndex)
        {
            List<int> strokeIds;
            _slideInk[beforeChangeIndex] = state.Visuals.GetAllStrokes(out strokeIds);
            state.Visuals.ClearInk();
            int clickIndex;
            List<SMARTInkSDK.Stroke> strokes;
            if (_slideInk.TryGetValue(state.GetCurrentSlideIndex(out clickIndex), out strokes) && strokes != null)
            {
                foreach (SMARTInkSDK.Stroke stroke in strokes)
                    state.Visuals.AddStroke(stroke);
            }
        }

        private void EndShow()
        {
            _slideInk.Clear();
            if (_state != null)
            {
                _state.ActionRequested -= State_ActionRequested;
                _state.SlideChanged -= State_SlideChanged;
                _state.Reset();
                _state = null;
            }
        }
    }
}
