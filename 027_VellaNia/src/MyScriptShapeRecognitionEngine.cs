using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;

namespace VellaNia
{
    class MyScriptShapeRecognitionEngine : IShapeRecognitionEngine
    {
        private const string SPUDLL = "SPUWrapper-vc141-mt.dll";

        #region native method calls
        [DllImport(SPUDLL, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool InitializeShapeRecognizerWrapper();

        [DllImport(SPUDLL, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UnInitializeShapeRecognizerWrapper();

        [DllImport(SPUDLL, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AddShapeStrokeWrapper([MarshalAs(UnmanagedType.LPArray)]PointF[] points, Int32 pointCount);

        [DllImport(SPUDLL, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string GetShapeAnswersWrapper();

        [DllImport(SPUDLL, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool OpenShapeSessionWrapper();
 
        [DllImport(SPUDLL, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern void CloseShapeSessionWrapper();

        #endregion

        /// <summary>
        /// Null until the first IsAvailable call; after that it caches the result, so a failed load
        /// is never retried.
        /// </summary>
        private bool? bInitStatus;

        public bool IsAvailable()
        {
            if (bInitStatus != null)
            {
                return bInitStatus.Value;
            }

            bool isAvail = false;
            try
            {
                // A missing DLL or entry point throws here; the exception is caught and
                // availability stays false.
                isAvail = InitializeShapeRecognizerWrapper();
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.Message);
            }

            bInitStatus = isAvail;
            return bInitStatus.Value;
        }

		/// <summary>
		/// start a shape recognition engine session
		/// </summary>
		/// <returns>session started</returns>
		public bool StartSession()
        {
			return OpenShapeSessionWrapper();
		}

		/// <summary>
		/// add strokes to current session
		/// </summary>
		/// <returns>true if at least a point has been added</returns>
		public bool AddStrokes(List<InkBase> s)
        {
            List<PointF> pointList = new List<PointF>();

            foreach (InkBase stroke in s)
            {
				System.Windows.Point[] points = stroke.TransformedPoints;
                // Only every other point is sent; an odd trailing point is dropped, so a stroke of
                // 7 points sends points 0, 2 and 4.
                int pointsCount = points.Length/2;
                for (int i = 0; i < pointsCount; i++)
                {
                    pointList.Add(new PointF((float)points[i * 2].X, (float)points[i * 2].Y));
                }
            }

            // All strokes go in one native call; with no points the native side is never called.
            if (pointList.Count == 0)
            {
                return false;
            }

			return AddShapeStrokeWrapper(pointList.ToArray(), pointList.Count);
		}

		/// <summary>
		/// get recognition result of current session
		/// </summary>
		/// <returns>recognition result, could be empty string</returns>
		public string GetResult()
        {
			// The native string is copied to a managed ANSI string and may be empty.
			return GetShapeAnswersWrapper();
		}

		/// <summary>
		/// end the recognition session
		/// </summary>
		public void EndSession()
        {
            CloseShapeSessionWrapper();
        }

		/// <summary>
		/// The engine initialised in IsAvailable is not uninitialised here.
		/// </summary>
		public void Uninitialize()
        {
            // do nothing
        }

	}
}
