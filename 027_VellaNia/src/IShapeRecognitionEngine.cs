using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Windows;

using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Recognize shapes from strokes.
    ///
    /// Does not guarantee thread-safety!
    /// 
    /// DEPRECATED BECAUSE SHAPE RECOGNITION IS NO LONGER USED
    /// </summary>
    public interface IShapeRecognitionEngine
    {
        /// <summary>
        /// Check this before starting a session.
        /// </summary>
        bool IsAvailable();

        #region API Wrapper

        /// <summary>
        /// A session runs in this order: StartSession, then AddStrokes, then GetResult, then
        /// EndSession.
        /// </summary>
        bool StartSession();
        bool AddStrokes(List<InkBase> strokes);
        string GetResult();
        void EndSession();  //ignore a failed result here.  we will start a new session anyway and end it again.

        void Uninitialize();  //stop the recognizer from running

        #endregion
    }
}
