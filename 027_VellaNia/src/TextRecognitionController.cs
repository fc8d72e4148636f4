using System;
using System.Collections.Generic;
using VellaNia.Events;
using System.Windows;
using System.Threading;
using System.Windows.Media;

using DraveZo;

using VellaNia.EE;
using DraveZo.SBSDK;
using SMARTInkWindowTracker;

namespace VellaNia
{
    /// <summary>
    /// Runs handwriting recognition off the UI thread, shows the result bubble and types the text
    /// where the user next clicks.
    /// </summary>
    public class TextRecognitionController
    {
        #region Public members

        public event RecognitionCompletedHandler RecognitionCompleted;
        public event TextRecognitionBubbleShownHandler TextRecognitionBubbleShown;

        /// <summary>
        /// Static, so it is shared by every controller instance; it is true from the start of the
        /// flight until the fade finishes.
        /// </summary>
        public static bool TextRecognitionAnimationInProgress
        {
            get { return animationInProgress; }
        }

        #endregion


        #region Private members

        TextRecognitionBubble textRecognitionBubble;
        EEWindow eeWindow;
        private List<InkBase> strokes;
        private Point fromPoint;
        private Rect parentRect;
        private bool _enableSendReturn = false;

        static private bool animationInProgress = false;
        private ISBSDKToolChanger _toolChanger;
        string recognizedText;
        #endregion

        public TextRecognitionController(ISBSDKToolChanger toolChanger)
        {
            _toolChanger = toolChanger;
        }

        /// <summary>
        /// Positions are divided by DPI here, while ShowRecognitionBubble takes already-converted
        /// values.
        /// </summary>
        public void StartTextRecognition(List<InkBase> strokesToRecognize, Point fromPointBubble, Rect rectParent)
        {
            strokes = strokesToRecognize;
            fromPoint = DPIUtils.DivideByDPI(fromPointBubble);
            parentRect = DPIUtils.DivideByDPI(rectParent);
            recognizedText = null;
            _enableSendReturn = false;
            // Recognition may be slow, so it runs on a new thread. The result comes back on the UI
            // thread through TextRecognitionDone.
            new Thread(performTextRecognition).Start();
        }

        public void StopTextRecognition(bool bCancelled)
        {
            recognizedText = null;
            strokes = null;
            DestroyTextRecognitionBubbleWindowIfAny();
            if (RecognitionCompleted != null)
                RecognitionCompleted(this, new RecognitionCompletedEventArgs(bCancelled));
        }


        private void performTextRecognition()
        {
            string text;
            List<InkBase> toRecognize = strokes;
            try
            {
                // Only HWRException is caught; any other exception ends the worker thread without
                // posting a result.
                text = HWRUtils.GetInstance().RecognizeStrokes(toRecognize);
            }
            catch (HWRException e)
            {
                text = null;
                Logger.LogException("TextRecognitionController:performTextRecognition", e);
            }

            // Posts a null result on failure, so TextRecognitionDone still runs and shows a
            // bubble.
            MainThreadInvoker.BeginInvoke(new Action<string>(t =>
            {
                if (toRecognize != null && toRecognize == strokes)
                    TextRecognitionDone(t);
            }), text);
        }

        private void TextRecognitionDone(string hwrText)
        {
            recognizedText = hwrText;

            if (CheckForEE(strokes, recognizedText))
            {
                recognizedText = null;
                DoEE();
            }
            else
            {
                CreateTextRecognitionBubbleWindow();
            }
        }

        public void ShowRecognitionBubble(string recognizedText, Point bubbleTopLeft, Rect inParentRect)
        {
            this.fromPoint = bubbleTopLeft;
            this.parentRect = inParentRect;
            this.recognizedText = recognizedText;
            _enableSendReturn = false;
            CreateTextRecognitionBubbleWindow();
        }

        private void CreateTextRecognitionBubbleWindow()
        {
            // Ensures at most one bubble exists; any earlier bubble is closed and unsubscribed
            // first.
            DestroyTextRecognitionBubbleWindowIfAny();

            textRecognitionBubble = new TextRecognitionBubble(recognizedText, fromPoint, parentRect);
            textRecognitionBubble.RecognitionCancelled += textRecognitionBubble_RecognitionCancelled;
            textRecognitionBubble.Show();

            if (TextRecognitionBubbleShown != null)
                TextRecognitionBubbleShown(this, EventArgs.Empty);
        }

        private void DestroyTextRecognitionBubbleWindowIfAny()
        {
            if (textRecognitionBubble != null)
            {
                textRecognitionBubble.RecognitionCancelled -= textRecognitionBubble_RecognitionCancelled;
                textRecognitionBubble.Close();
                textRecognitionBubble = null;
            }
        }

        /// <summary>
        /// Returns true when the click was consumed. Clicks are ignored while no bubble exists or a
        /// flight is running, and clicks on the bubble itself or on a stroke adorner are not
        /// consumed.
        /// </summary>
        public bool InjectRecognizedTextOnGlobalMouseDown(Point point, bool bIsSMARTInkToolbarClick, bool bIsStrokeAdornerClick)
        {
            if (textRecognitionBubble != null && !animationInProgress)
            {
                if (bIsSMARTInkToolbarClick)
                {
                    StopTextRecognition(true);
                    return true;
                }
                else if (textRecognitionBubble.InputHitTest(textRecognitionBubble.PointFromScreen(point)) == null && !bIsStrokeAdornerClick)
                {
                    // With empty or null text there is nothing to type, so the click cancels
                    // instead.
                    if (!string.IsNullOrEmpty(recognizedText))
                    {
                        textRecognitionBubble.AnimationCompleted += textRecognitionBubble_AnimationCompleted;

                        Point outputPoint = DPIUtils.DivideByDPI(point);

                        // WindowFromPoint uses the raw screen point, while the animation target
                        // uses the DPI-divided one.
                        IntPtr wndHit = NativeInterop.GetInstance().WindowFromPoint(point.PointToDrawingPoint());
                        if (wndHit != IntPtr.Zero)
                        {
                            ProcessInfo procInfo = new ProcessInfo(wndHit);
                            // A newline is typed after the text only when the window under the
                            // click belongs to a process named chrome.
                            if (procInfo.ProcessName.ToLower() == "chrome")
                            {
                                _enableSendReturn = true;
                            }
                        }

                        textRecognitionBubble.AnimateToScreenPoint(outputPoint);

                        animationInProgress = true;
                    }
                    else
                        StopTextRecognition(true);

                    return true;
                }
            }

            return false;
        }

        #region Private methods/callbacks
        /// <summary>
        /// Unsubscribes first so a reused bubble cannot type the text twice. The flag is cleared
        /// before StopTextRecognition so later clicks are accepted again.
        /// </summary>
        public void textRecognitionBubble_AnimationCompleted(object sender, EventArgs e)
        {
            if (textRecognitionBubble != null)
                textRecognitionBubble.AnimationCompleted -= textRecognitionBubble_AnimationCompleted;

            if (!string.IsNullOrEmpty(recognizedText) && _toolChanger != null)
            {
                _toolChanger.SendTextInput(recognizedText);
                if (_enableSendReturn)
                {
                    _toolChanger.SendTextInput("\n");
                }
            }

            animationInProgress = false;
            StopTextRecognition(false);
        }

        public void textRecognitionBubble_RecognitionCancelled(object sender, EventArgs e)
        {
            StopTextRecognition(true);
        }

        private void DoEE()
        {
            if (eeWindow != null)
            {
                eeWindow.Close();
                eeWindow = null;
            }
            eeWindow = new EEWindow();
            eeWindow.Show();
        }

        private bool CheckForEE(List<InkBase> strokes, string recognizedText)
        {
            if ((!string.IsNullOrWhiteSpace(recognizedText)) && strokes != null)
            {
                if ((recognizedText.ToLower().Equals("who made this?")) || (recognizedText.ToLower().Equals("make me crash?")))
                {
                    bool hasRed = false;
                    bool hasBlue = false;
                    bool hasGreen = false;
                    bool hasBlack = false;
                    foreach (InkBase ink in strokes)
                    {
                        hasRed |= (ink.Color == DraveZo.PolylineInkTool.Red);
                        hasBlue |= (ink.Color == DraveZo.PolylineInkTool.Blue);
                        hasGreen |= (ink.Color == DraveZo.PolylineInkTool.Green);
                        hasBlack |= (ink.Color == DraveZo.PolylineInkTool.Black);
                    }
                    if (hasRed && hasBlue && hasGreen && hasBlack)
                    {
                        if (recognizedText.ToLower().Equals("who made this?"))
                            return true;
                        else if (recognizedText.ToLower().Equals("make me crash?"))
                        {
                            int i = 0;
                            int j = 100 / i;
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
