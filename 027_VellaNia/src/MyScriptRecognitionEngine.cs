using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Wrapper around a native handwriting recogniser; the bool argument of each native call picks
    /// the English recogniser or the default one.
    /// </summary>
    class MyScriptRecognitionEngine : IRecognitionEngine
    {
        static class NativeMethods
        {
            private const string SPUDLL = "SPUWrapper-vc141-mt.dll";

            [DllImport(SPUDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool InitializeHWRWrapper(string productName);

            [DllImport(SPUDLL, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void UninitializeHWRWrapper();


            [DllImport(SPUDLL, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool InitializeRecognizerWrappers();

            [DllImport(SPUDLL, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void FreeRecognizerWrapper(bool englishRecognizer);

            [DllImport(SPUDLL, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool OpenSessionWrapper(bool englishRecognizer);

            [DllImport(SPUDLL, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool AddStrokeWrapper(bool englishRecognizer,
                             [MarshalAs(UnmanagedType.LPArray)]PointF[] points, int pointCount);

            [DllImport(SPUDLL, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void GetResultWrapper(bool englishRecognizer, int index, StringBuilder resultString, int buflen);
        }

        /// <summary>
        /// Caches the first init result, so a failed init is never retried.
        /// </summary>
        private bool? bInitStatus = null;
        public bool IsAvailable()
        {
            if (bInitStatus != null)
            {
                return bInitStatus.Value;
            }

            bool bSuccess = false;
            try
            {
                // A missing DLL or entry point throws here and is logged; it counts as
                // unavailable.
                bSuccess = NativeMethods.InitializeHWRWrapper("VelleVio");
                if (bSuccess)
                {
                    bSuccess = NativeMethods.InitializeRecognizerWrappers();
                }
            }
            catch (Exception e)
            {
                Logger.LogException("MyScriptRecognitionEngine:IsAvailable:InitializeHWRWrapper", e);
            }

            bInitStatus = bSuccess;
            return bInitStatus.Value;
        }

        public bool StartSession()
        {
            bool rc = false;
            if (this.IsAvailable())
            {
                rc = NativeMethods.OpenSessionWrapper(false);
            }
            return rc;
        }

        public bool AddStrokes(List<InkBase> s)
        {
            return AddStrokes(false, s);
        }

        private bool AddStrokes(bool englishRecognizer, List<InkBase> s)
        {

            // In right-to-left languages X is negated so the recogniser reads the strokes
            // mirrored; the English recogniser is never mirrored.
            bool bIsRToLCulture = !englishRecognizer && LocalizationUtils.GetInstance().CheckLangRtoL();

            foreach (InkBase st in s)
            {
                // TransformedPoints allocates on each access, and the loops below call it per
                // point.
                int count = st.TransformedPoints.Length;
                PointF[] myPoints = new PointF[count];

                if (bIsRToLCulture)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        myPoints[i] = new PointF((float)(-(st.TransformedPoints[i].X)), (float)(st.TransformedPoints[i].Y));
                    }
                }
                else
                {
                    for (int i = 0; i < count; ++i)
                    {
                        myPoints[i] = new PointF((float)(st.TransformedPoints[i].X), (float)(st.TransformedPoints[i].Y));
                    }
                }

                // Stops at the first stroke the recogniser rejects, so strokes already added stay
                // in the session.
                if (!NativeMethods.AddStrokeWrapper(englishRecognizer, myPoints, count))
                {
                    return false;
                }
            }
            return true;
        }

        public string GetResult()
        {
            return GetResult(false);
        }

        private string GetResult(bool englishRecognizer)
        {
            //Tried to use MarshalAs(UnmanagedType.LPWStr) directly on the method, kept throwing type exceptions on return from wrapped method call
            //note that StringBuilder must be initialized with a capacity to be set by InteropServices, otherwise we get back empty strings.
            StringBuilder wrapperVisiblePanel = new StringBuilder(1024);
            // Capacity is passed as the buffer length, so results longer than 1024 characters are
            // not returned in full.
            NativeMethods.GetResultWrapper(englishRecognizer, 0, wrapperVisiblePanel, wrapperVisiblePanel.Capacity);
            return wrapperVisiblePanel.ToString();
        }

        public bool EndSession()
        {
            // we keep the session open, no need to end it.
            return true;
        }

        /// <summary>
        /// Opens a fresh English session on every call, unlike the default recogniser, which reuses
        /// StartSession.
        /// </summary>
        public bool RecognizeStrokesEnglish(List<InkBase> s, out string result)
        {
            if (this.IsAvailable() &&
                NativeMethods.OpenSessionWrapper(true) &&
                AddStrokes(true, s))
            {
                result = GetResult(true);
                return true;
            }
            result = null;
            return false;
        }

        public void Uninitialize()
        {
            try
            {
                NativeMethods.UninitializeHWRWrapper();
            }
            catch (Exception)
            {
                //if we have an exception here, just swallow it.
            }
        }
    }
}
