using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Windows;

using DraveZo;
namespace VellaNia
{
    /// <summary>
    /// Recognize text from strokes.
    ///
    /// Does not guarantee thread-safety!
    /// </summary>
    public interface IRecognitionEngine
    {
        /// <summary>
        /// Check this before starting a session.
        /// </summary>
        bool IsAvailable();

        #region API Wrapper

        /// <summary>
        /// Starts the analyzer session.
        /// </summary>
        bool StartSession();

        /// <summary>
        /// Adds strokes to the analyzer session.
        /// </summary>
        bool AddStrokes(List<InkBase> strokes);

        /// <summary>
        /// Returns the text recognized from the strokes added in the current session.
        /// </summary>
        string GetResult();

        /// <summary>
        /// ends the analyzer session.  this must be called before a new session can be started.
        /// </summary>
        bool EndSession();

        #endregion API Wrapper

        /// <summary>
        /// Releases the engine after recognition is finished.
        /// </summary>
        void Uninitialize();

        #region Interface of functions used by InkLayer

        /// <summary>
        /// Returns true on success. The recognized text comes back through the out parameter
        /// result.
        /// </summary>
        bool RecognizeStrokesEnglish(List<InkBase> strokes, out string result);

        #endregion Interface of functions used by InkLayer
    }
}
