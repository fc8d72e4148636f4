/*
 * Turns handwriting drawn on a marker ink layer into text in a rich text box. That text is then
 * either injected into another window or handed to listeners. Each finished ink group goes to the
 * gesture engine first, whose caret, insert-space, remove and replace gestures edit the text;
 * groups that are not gestures are recognized and appended, inserted at a caret, or swapped for a
 * grayed selection. Accepting the text either raises TextFromInputPanelReady or starts injection:
 * boards switch to the selection tool, a bubble is shown, and the next mouse-down or board touch
 * outside the toolbar asks the recognition controller to inject there. A static CheckMarkControl
 * flag shared by every instance tracks the running session and drives the accept button, while the
 * panel widens as ink nears its right edge and restores its width and saved tools when recognition
 * completes.
 */
using InkToolbars.Events;
using InkToolbars.Tracker;
using InkToolbars.View.BoardAwareControls;
using VellaNia;
using VellaNia.Events;
using DraveZo;
using DraveZo.BrushPattern;
using DraveZo.SBSDK;
using SMARTInkWindowTracker;
using RalsaTra;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using InputType = DraveZo.SBSDK.InputType;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    public partial class InkToTextControl : UserControl, ISBSDKToolChanger, IToolSource, PenSelectionPanel.IPopoutPanel
    {
        /// <summary>
        /// Static, so one instance is shared by every InkToTextControl. Its TextRecognitionStarted
        /// flag marks an injection session in progress, and each constructor adds its own handlers
        /// to its events.
        /// </summary>
        private static CheckMarkControl _checkMarkControl = new CheckMarkControl();
        private TextRecognitionController _recogitionController = null;
        /// <summary>
        /// When true, accepting text starts injection into another window through StartInsertText.
        /// When false, the accept button raises TextFromInputPanelReady instead. The constructor
        /// sets it to true.
        /// </summary>
        public bool IsInsertText { get; set; }
        
        private IOverlayHelper _helper = null;

        /// <summary>
        /// Document reused as the rich text box's content by InsertContentIntoRichTextBox; once it
        /// has been assigned, clearing the box's blocks also empties it.
        /// </summary>
        private FlowDocument _flowDoc = null;
        /// <summary>
        /// Set by a successful replace gesture so the next recognized group replaces the grayed
        /// selection. TryRecognizeText clears it, and while it is set ShouldTryGestureRecognition
        /// returns false.
        /// </summary>
        private bool bReplaceSelected = false;
        /// <summary>
        /// Text position chosen by the caret or insert-space gesture; while InsertMode is on,
        /// TryRecognizeText inserts the next recognized text here.
        /// </summary>
        TextPointer caretPos = null;
        /// <summary>
        /// Offset of the replace start within the document, computed by ValidateReplaceGesture and
        /// used by TryRecognizeText to split the text before replacing.
        /// </summary>
        private int _startReplaceIndex;
        /// <summary>
        /// Strokes of the last group that matched a gesture. When the following group is recognized
        /// as text, these are removed from it first so they are not passed to the recognizer.
        /// </summary>
        private List<InkBase> gestureDetectedStrokeList = null;

        /// <summary>
        /// Defaults in layout units; UpdateComponentSize overwrites the width, trigger distance and
        /// expand width from display resources.
        /// </summary>
        private double _textPanelDefaultWidth = 674;
        private double _textPanelExpandTriggerDistance = 140;
        private double _textPanelExpandWidth = 280;
        /// <summary>
        /// Star weights out of 100 for the text box row: 70 normally and 40 in insert mode, with
        /// the empty row taking the rest (30 or 60).
        /// </summary>
        private double _initialTextBoxHeight = 70;
        private double _raisedTextBoxHeight = 40;
        /// <summary>
        /// Panel width including the shadow allowance, returned by GetRequiredWidth. It stays 0
        /// until UpdateComponentSize or ChangePanelWidth sets it.
        /// </summary>
        private double _requiredWidth = 0;
        private double _shadowAllowance = 0;

        private DisplayUtils _dispUtils = null;
        private ToolbarSize _size = default(ToolbarSize);

        private InkTool _tool = null;
        /// <summary>
        /// Tool each toolbar used before ChangeToolToSelection switched it, keyed by toolbar.
        /// RestoreTool puts them back and empties the map.
        /// </summary>
        private Dictionary<IToolbarWindow, InkTool> _savedInkTools = new Dictionary<IToolbarWindow, InkTool>();
        /// <summary>
        /// True only when this instance started the current session. The end and injection handlers
        /// act only when both this and the shared flag are set, so another instance's session is
        /// left alone.
        /// </summary>
        private bool _selfStartedTextRecognition = false;
        /// <summary>
        /// Set when the panel hides, so the next start of extending resets the width to the default
        /// once.
        /// </summary>
        private bool _shouldChangePanelSize = false;
        /// <summary>
        /// Screen point supplied by SetWheelCenterPoint; StartInsertText places the recognition
        /// bubble above it.
        /// </summary>
        private Point _ptCenterWheel;

        private bool _insertMode = false;
        private string _selectText = "";
        private const string onScreenKeyboardName = "osk.exe";
        /// <summary>
        /// Set when this control launched the on-screen keyboard for typing into the box, so
        /// CleanOSK closes it on accept.
        /// </summary>
        private bool _bringOSK = false;
        /// <summary>
        /// Strokes of the caret gesture, kept on screen until text for the caret is recognized and
        /// then removed.
        /// </summary>
        private List<InkBase> _previousStrokes = new List<InkBase>();
        /// <summary>
        /// Cleared by ChangePanelWidth while it calls UpdateComponentSize, so that call keeps the
        /// expanded width instead of resetting it to the default.
        /// </summary>
        private bool NeedUpdateRequiredWidth = true;
        /// <summary>
        /// Guards DelayedInsertTextOnTouchStart so only one timer-driven injection is pending at a
        /// time.
        /// </summary>
        private bool _delayedInsertPending = false;

        /// <summary>
        /// Win32 calls that turn file-system redirection off and back on for the calling thread, so
        /// a 32-bit process can start the keyboard program from the real system folder.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

#region "API from InkToolBarPanelUserControl"
        /// <summary>
        /// Raised after ChangePanelWidth recomputes the width so the hosting toolbar window can
        /// resize.
        /// </summary>
        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;

        /// <summary>
        /// Wires up the recognition controller, the global mouse hook, the ink layer callbacks and
        /// the three buttons. The ink layer gets this control as its tool source, so its strokes
        /// use the pen from GetToolForPointerId.
        /// </summary>
        public InkToTextControl()
        {
            InitializeComponent();
            _recogitionController = new TextRecognitionController(this);
            MouseHook.GlobalMouseDown += new MouseHook.GlobalMouseDownHandler(GlobalMouseDown);
            _recogitionController.TextRecognitionBubbleShown += new VellaNia.Events.TextRecognitionBubbleShownHandler(textRecognitionController_TextRecognitionBubbleShown);
            _recogitionController.RecognitionCompleted += new RecognitionCompletedHandler(textRecognitionController_RecognitionCompleted);
            _flowDoc = new FlowDocument();
            // A wide page lets the single paragraph run to 5000 units before it wraps;
            // UpdateComponentSize narrows it to the box width for right-to-left layouts.
            _flowDoc.PageWidth = 5000;
            MarkerInkLayer.ToolSource = this;
            MarkerInkLayer.IsForTextRecognition = true;
            MarkerInkLayer.InkFinished += MarkerInkLayer_InkFinished;
            MarkerInkLayer.InkPointAdded = InkPointAdded;
            MarkerInkLayer.TheFirstStroke += MarkerInkLayer_TheFirstStroke;
            TextInputKeyboardImg.Click += TextInputKeyboardImg_Click;
            TextInputClearImg.Click += TextInputClearImg_Click;
            TextInputAcceptImg.Click += TextInputAcceptImg_Click;
            Tips.Text = StringConstants.STR_TIP_TIPS;
            // Every instance adds these handlers to the shared static control, so a flag change
            // notifies all instances.
            _checkMarkControl.InsertCompletedTextEnded += new InsertTextEventHandler(InsertCompletedTextEnded);
            _checkMarkControl.InsertCompletedTextStarted += new InsertTextEventHandler(InsertCompletedTextStarted);

            //By default, it inserts text instead of Injecting
            IsInsertText = true;

            AttachmentPointOffset = 0;
            toolbarWindow = null;
        }

        /// <summary>
        /// Finalizer that stops any session this instance started and detaches its handlers. A
        /// fresh delegate for the same method and target removes the earlier one, because delegates
        /// compare by method and target.
        /// </summary>
        ~InkToTextControl()
        {
            StopRecognition();

            if (toolbarWindow != null)
            {
                toolbarWindow.PointerDownTracker.OnAnyWindowTouched -= new AnyWindowTouched(GlobalBoardContactDown);
            }

            if (_recogitionController != null)
            {
                _recogitionController.TextRecognitionBubbleShown -= new TextRecognitionBubbleShownHandler(textRecognitionController_TextRecognitionBubbleShown);
                _recogitionController.RecognitionCompleted -= new RecognitionCompletedHandler(textRecognitionController_RecognitionCompleted);
            }
        }

        /// <summary>
        /// Once the bubble is shown, the ink layer is told recognition is done.
        /// </summary>
        public void textRecognitionController_TextRecognitionBubbleShown(Object Sender, EventArgs e)
        {
            MarkerInkLayer.TextRecognitionIsDone();    
        }

        public void SetOverlayHelper(IOverlayHelper helper)
        {
            _helper = helper;
        }


        /// <summary>
        /// Runs when the shared flag turns false and re-evaluates the accept button now that no
        /// session is running.
        /// </summary>
        private void InsertCompletedTextEnded()
        {
            CheckIfShouldEnableCheckMark();
        }

        /// <summary>
        /// Runs when the shared flag turns true. Accept stays disabled for the whole session,
        /// because CheckIfShouldEnableCheckMark returns early while the flag is set.
        /// </summary>
        private void InsertCompletedTextStarted()
        {
            TextInputAcceptImg.ImageEnabled = false;
        }

        /// <summary>
        /// Finds the hosting extended toolbar window once, if none was set, and starts watching the
        /// text box for edits.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (toolbarWindow == null)
            {
                toolbarWindow = Window.GetWindow(this) as ExtendedToolbarWindow;
            }

            RecognizedText.TextChanged += TextChanged;
        }

        public ExtendedToolbarWindow toolbarWindow { get; set; }
        /// <summary>
        /// Accept is enabled only when the document text has a non-whitespace character; for
        /// example " " leaves it disabled and " hi" enables it. The instruction line follows the
        /// button state. While a session runs, the method returns early and leaves the button as
        /// InsertCompletedTextStarted set it.
        /// </summary>
        private void CheckIfShouldEnableCheckMark()
        {
            if (_checkMarkControl.TextRecognitionStarted)
            {
                return;
            }
            TextRange txtRange = GetDocumentTextRange();
            String helpTips;
           
            if (txtRange != null)
            {
                string recognizedText = txtRange.Text;
                if (recognizedText.Length > 0 && !string.IsNullOrWhiteSpace(recognizedText))
                {
                    TextInputAcceptImg.ImageEnabled = true;
                }
                else
                {
                    TextInputAcceptImg.ImageEnabled = false;
                }
            }
            else
            {
                TextInputAcceptImg.ImageEnabled = false;
            }
            helpTips = TextInputAcceptImg.ImageEnabled ? StringConstants.STR_TIP_INSTR2 : StringConstants.STR_TIP_INSTR1;
            // The tip strings carry a {0} placeholder, which is filled with a check mark.
            helpTips = helpTips.Replace("{0}", "✓");
            tbInstructions.Text = helpTips;
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckIfShouldEnableCheckMark();
        }

        /// <summary>
        /// Lazily creates a black polyline pen of width 3. Whatever the helper reports, that pen is
        /// returned, unless the helper's tool for this pointer is an EraserInkTool that reports a
        /// physical eraser; that eraser is passed through instead.
        /// </summary>
        public InkTool GetToolForPointerId(int pointerId)
        {
            if (_tool == null)
            {
                _tool = new PolylineInkTool(Colors.Black, 3);
            }
            // get Tool from ProcessingSession (Acetate Layer)
            if (_helper != null)
            {
                InkTool tool = _helper.GetToolForPointerId(pointerId);
                if (tool != null && this.IsVisible && tool.ToolType != ToolType.Erase)
                {
                    return _tool;
                }
                else if (tool != null && tool.ToolType == ToolType.Erase)
                {
                    EraserInkTool eraser = tool as EraserInkTool;
                    if (eraser != null && eraser.IsPhysicalEraser() == true)
                    {
                        return tool;
                    }
                }                
            }
            return _tool;
        }

        /// <summary>
        /// Tests whether the first stroke of a group lies over recognized text by sampling its
        /// points at one half and two thirds of its length; with 9 points it tests indexes 4 and 6.
        /// If either maps to a text position, the finish timeout drops to 1 from the 1300 or 1800
        /// that InkFinished sets. This is skipped while a replace or insert is pending, and
        /// hit-test exceptions are ignored.
        /// </summary>
        private void MarkerInkLayer_TheFirstStroke(object sender, StrokeEventArgs e)
        {
            TextRange objText = GetDocumentTextRange();                                        
            if (objText != null)
            {
                if(!string.IsNullOrEmpty(objText.Text) || objText.Text != " ")
                {

                    if (!bReplaceSelected && !InsertMode)
                    {
                        int idxStart = e.Stroke.Points.Count / 2;
                        int idxStart2 =  2 * e.Stroke.Points.Count / 3;
                        Point pointCenter = new Point(e.Stroke.Points[idxStart].X, e.Stroke.Points[idxStart].Y);
                        Point pointEnd = new Point(e.Stroke.Points[idxStart2].X, e.Stroke.Points[idxStart2].Y);
                        pointCenter = MarkerInkLayer.TranslatePoint(pointCenter, this.RecognizedText);
                        pointEnd = MarkerInkLayer.TranslatePoint(pointEnd, this.RecognizedText);

                        try
                        {
                            if (this.RecognizedText.GetPositionFromPoint(pointCenter, false) != null)
                            {
                                MarkerInkLayer.FinishInkTimeoutLen = 1;
                            }
                            else if (this.RecognizedText.GetPositionFromPoint(pointEnd, false) != null)
                            {
                                MarkerInkLayer.FinishInkTimeoutLen = 1;
                            }
                        }
                        catch(Exception)
                        {
                        }
                    }
                    
                }
            }


                
        }
        
        /// <summary>
        /// Handles a finished ink group. When gestures are allowed, the group is tried as a gesture
        /// and recognized as text only if that fails; the finish timeout is then set to 1800 in
        /// insert mode or 1300 otherwise. While a replace or caret insert is pending, gestures are
        /// skipped and the group is recognized after removing the strokes of the last gesture.
        /// </summary>
        void MarkerInkLayer_InkFinished(object sender, GroupCompletedEventArgs e)
        {
            if (e.Strokes != null && e.Strokes.Count > 0) 
            {
                if (ShouldTryGestureRecognition())
                {
                    if (TryGestureRecognitionWithShapeEngine(e.Strokes))
                    {
                        //Save Gesture detect action strokes before remove it 
                        gestureDetectedStrokeList = e.Strokes;
                    }
                    else
                    {
                        gestureDetectedStrokeList = null;
                        TryRecognizeText(e.Strokes);
                    }

                    MarkerInkLayer.FinishInkTimeoutLen = InsertMode ? 1800 : 1300;
                }
                else
                {
                    // The clone is edited, so the removal leaves the event's list unchanged.
                    List<InkBase> recognizedStrokeList = e.Strokes.Clone();
                                        
                    if(gestureDetectedStrokeList != null)
                    {
                        foreach (var removedStroke in gestureDetectedStrokeList)
                        {
                            recognizedStrokeList.Remove(removedStroke);
                        }
                        
                    }

                    TryRecognizeText(recognizedStrokeList);
                }
            }
        }

        /// <summary>
        /// Recognizes the strokes and merges the text in one of three ways: after a replace gesture
        /// it replaces the grayed selection, in insert mode it inserts at the caret-gesture
        /// position, and otherwise it appends with a separating space. Newlines from the recognizer
        /// become spaces so the text stays on one line. A recognizer HWRException is logged and
        /// swallowed.
        /// </summary>
        private void TryRecognizeText(List<InkBase> strokes)
        {
            string recognizedText = null;


            try
            {
                recognizedText = HWRUtils.GetInstance(null).RecognizeStrokes(strokes);
                if(recognizedText.Contains("\n"))
                {
                    recognizedText = recognizedText.Replace("\n", " ");
                }

                if (bReplaceSelected)
                {
                    bReplaceSelected = false;
                    TextRange txtRange = GetDocumentTextRange();
                    if (txtRange != null)
                    {
                        // Prefixes a space, splits at _startReplaceIndex, and replaces every
                        // occurrence of the padded selection in the tail only. For example, " ab
                        // foo cd" split at 3 gives " ab" and " foo cd"; with _selectText " foo "
                        // and "xy" recognized, the result is " abxycd".
                        String recognizedStr = " " + txtRange.Text;
                        String recognizedStr_1 = recognizedStr.Substring(0, _startReplaceIndex);
                        String recognizedStr_2 = recognizedStr.Substring(_startReplaceIndex);
                        recognizedStr_2 = recognizedStr_2.Replace(_selectText, recognizedText);
                        recognizedStr = recognizedStr_1 + recognizedStr_2;
                        InsertContentIntoRichTextBox(recognizedStr);

                    }
                }
                else if(InsertMode)
                {
                    // A result of just "^" is ignored, leaving insert mode on and the caret
                    // strokes in place.
                    if (recognizedText != "^")
                    {
                        // Undoes the gray that ValidateCaretGesture applied to the whole text. The
                        // recognized text is then trimmed of "^" and spaces at both ends before
                        // insertion.
                        RecognizedText.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(Colors.Black));
                        char[] charsToTrim = { '^', ' ' };
                        caretPos.InsertTextInRun(recognizedText.Trim(charsToTrim));
                        InsertMode = false;

                        ClearStrokes(_previousStrokes);


                    }
                }
                else
                {
                    // Append cases: an empty document gives " hello", a document of only " " gives
                    // " hello", and "abc" gives "abc hello".
                    TextRange txtRange = GetDocumentTextRange();
                    String recognizedStr;
                    if (txtRange == null)
                    {
                        recognizedStr = " " + recognizedText;
                    }
                    else if (txtRange.Text == " ")
                    {
                        recognizedStr = txtRange.Text + recognizedText;
                    }
                    else
                    {
                        recognizedStr = txtRange.Text + " " + recognizedText;
                    }
                    InsertContentIntoRichTextBox(recognizedStr);

                }

                // The strokes are removed whenever insert mode is now off, including right after a
                // successful caret insertion; after a lone "^" they stay.
                if (!InsertMode)
                {
                    ClearStrokes(strokes);
                }
                
            }
            catch (HWRException he)
            {
                recognizedText = null;
                Logger.LogException("TextRecognitionController:performTextRecognition", he);
            }            
        }

        /// <summary>
        /// Asks the recognizer for a gesture and validates it against the text under the ink. Only
        /// the four handled gestures can succeed; any other result returns false, so the group is
        /// read as text.
        /// </summary>
        private bool TryGestureRecognitionWithShapeEngine(List<InkBase> strokes)
        {            
            bool Sucess = false;
            var eInkGesture = HWRUtils.GetInstance(null).RecognizeInkGesture(strokes);
            switch (eInkGesture)
            {
                case EInkGesture.EInkG_CaretSymbol:
                    Sucess = ValidateCaretGesture(strokes);
                    if (Sucess)
                    {
                        //set text rect partially to the top
                        double totoalActHeight = rowTextBoxGrid.ActualHeight + rowEmptySpaceGrid.ActualHeight;
                        InsertMode = true;
                        // The text row shrinks from 70 to 40 stars, so the ink is moved up by 30%
                        // of the two rows' combined height to stay over the text. For example, a
                        // height of 200 moves it up 60.
                        MarkerInkLayer.MoveInk(0, -((_initialTextBoxHeight - _raisedTextBoxHeight) / 100) * totoalActHeight);
                    }

                    break;
                case EInkGesture.EInkG_InsertSpace:
                    Sucess = ValidateInsertSpaceGesture(strokes);
                    break;
                case EInkGesture.EInkG_RemoveSymbol:
                    Sucess = ValidateRemoveGestures(strokes);                    
                    break;
                case EInkGesture.EInkG_ReplaceSymbol:
                    Sucess = ValidateReplaceGesture(strokes);
                    if(Sucess)
                    {
                        bReplaceSelected = true;
                    }
                    break;
            }
            return Sucess;
        }

        /// <summary>
        /// Uses the topmost point of the strokes (smallest Y) as the caret tip. If it lies on text,
        /// the caret moves there, all text is selected and grayed, and the strokes are kept in
        /// _previousStrokes for later removal. Off the text, the gesture fails.
        /// </summary>
        private bool ValidateCaretGesture(List<InkBase> strokes)
        {
            bool Sucess = false;
            
            Point pos = FindTallestPoint(strokes, true);
            Point translatedPos = MarkerInkLayer.TranslatePoint(pos, RecognizedText);
            caretPos = RecognizedText.GetPositionFromPoint(translatedPos, false);
            if(caretPos != null)
            {
                RecognizedText.CaretPosition = caretPos;
                RecognizedText.SelectAll();
                RecognizedText.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(Colors.Gray));
                _previousStrokes = strokes;
                Sucess = true;
            }
            else
            {
                Sucess = false;                
            }

            return Sucess;
        }

        /// <summary>
        /// Places the caret at the center of the strokes' bounding box and inserts one space there.
        /// Off the text, the gesture fails and nothing changes.
        /// </summary>
        private bool ValidateInsertSpaceGesture(List<InkBase> strokes)
        {
            bool Sucess = false;            
            Point pos = GetInsertPosFromStrokes(strokes);
            caretPos = this.RecognizedText.GetPositionFromPoint(MarkerInkLayer.TranslatePoint(pos, this.RecognizedText), false);
            if (caretPos != null)
            {
                RecognizedText.CaretPosition = caretPos;
                caretPos.InsertTextInRun(" ");
                ClearStrokes(strokes);

                
                Sucess = true;

            }
            else
            {
                Sucess = false;
            }


            return Sucess;
        }

        /// <summary>
        /// Treats the first point of the first stroke and the last point of the last stroke as the
        /// ends of a strike-out, swapped so the left one has the smaller X. The characters between
        /// their text positions are deleted, counted as the difference of their forward run
        /// lengths; in the run "hello world", positions before "world" and at the end give 5 - 0 =
        /// 5.
        /// </summary>
        private bool ValidateRemoveGestures(List<InkBase> strokes)
        {
            bool Sucess = false;
            InkPoint leftPoint = strokes[0].Points[0];
            InkPoint rightPoint = strokes[strokes.Count - 1].Points[strokes[strokes.Count - 1].Points.Count - 1];

            if(leftPoint.X > rightPoint.X)
            {
                leftPoint = rightPoint;
                rightPoint = strokes[0].Points[0];
            }
            var curPostion_1 = this.RecognizedText.GetPositionFromPoint(MarkerInkLayer.TranslatePoint(new Point(leftPoint.X, leftPoint.Y), this.RecognizedText), false);
            var curPostion_2 = this.RecognizedText.GetPositionFromPoint(MarkerInkLayer.TranslatePoint(new Point(rightPoint.X, rightPoint.Y), this.RecognizedText), false);
            if (curPostion_1 != null || curPostion_2 != null)
            {
                // If one end hits text, the other is snapped to the nearest text. When the left
                // end's forward run equals the whole document text, the left end first moves one
                // insertion position forward.
                if (curPostion_1 == null)
                {
                    curPostion_1 = this.RecognizedText.
                        GetPositionFromPoint(MarkerInkLayer.TranslatePoint(new Point(leftPoint.X, leftPoint.Y), this.RecognizedText), true);
                }

                if(curPostion_2 == null)
                {
                    curPostion_2 = this.RecognizedText.
                        GetPositionFromPoint(MarkerInkLayer.TranslatePoint(new Point(rightPoint.X, rightPoint.Y), this.RecognizedText), true);
                }

                string str = curPostion_1.GetTextInRun(System.Windows.Documents.LogicalDirection.Forward);
                TextRange txtRange = GetDocumentTextRange();
                if(str.CompareTo(txtRange.Text) == 0)
                {
                    curPostion_1 = curPostion_1.GetNextInsertionPosition(LogicalDirection.Forward);
                }

                int delCount = curPostion_1.GetTextRunLength(LogicalDirection.Forward) - curPostion_2.GetTextRunLength(LogicalDirection.Forward);
                if (delCount > 0)
                {
                    curPostion_1.DeleteTextInRun(delCount);
                }

                ClearStrokes(strokes);                               
                Sucess = true;

            }
            else
            {
                // When neither end hits text exactly, both are snapped. The delete happens only if
                // the left position's forward text equals the whole document text.
                curPostion_1 = this.RecognizedText.
                            GetPositionFromPoint(MarkerInkLayer.TranslatePoint(new Point(leftPoint.X, leftPoint.Y), this.RecognizedText), true);
                curPostion_2 = this.RecognizedText.
                                            GetPositionFromPoint(MarkerInkLayer.TranslatePoint(new Point(rightPoint.X, rightPoint.Y), this.RecognizedText), true);
                if (curPostion_1 != null && curPostion_2 != null)
                {
                    String str1 = curPostion_1.GetTextInRun(LogicalDirection.Forward);
                    TextRange txtRange = GetDocumentTextRange();
                    if (txtRange != null)
                    {
                        if (str1.CompareTo(txtRange.Text) == 0)
                        {
                            int delCount = curPostion_1.GetTextRunLength(LogicalDirection.Forward) - curPostion_2.GetTextRunLength(LogicalDirection.Forward);
                            if (delCount > 0)
                            {
                                curPostion_1.DeleteTextInRun(delCount);
                            }
                            ClearStrokes(strokes);
                            Sucess = true;

                        }
                        else
                        {
                            Sucess = false;

                        }
                    }                   
                }
                else
                {
                    Sucess = false;
                }
            }

            return Sucess;
        }

        /// <summary>
        /// Selects the text between the leftmost and rightmost ink points, with the start snapped
        /// to nearby text and the end taken only on an exact hit. The ink is cleared whether or not
        /// the gesture is accepted.
        /// </summary>
        private bool ValidateReplaceGesture(List<InkBase> strokes)
        {
            bool Sucess = false;

            //New method for detec using left and right border points
            
            Point leftPoint;
            Point rightPoint;
            GetLeftAndRightMostPoints(strokes, out leftPoint, out rightPoint);
            leftPoint = MarkerInkLayer.TranslatePoint(leftPoint, RecognizedText);
            rightPoint = MarkerInkLayer.TranslatePoint(rightPoint, RecognizedText);

            TextPointer start = RecognizedText.GetPositionFromPoint(leftPoint, true);
            TextPointer end = RecognizedText.GetPositionFromPoint(rightPoint, false);

            if (start != null && end != null && start.CompareTo(end) < 0)
            {
                TextPointer cursorTxtPtr = start.DocumentStart;
                _startReplaceIndex = cursorTxtPtr.GetOffsetToPosition(start) - 2;     // minus 2 for handling tailing empty line correctly
                // When the computed index is 0, the start moves forward one insertion position and
                // the index is set to 1.
                if(_startReplaceIndex ==0)
                {
                    start = start.GetNextInsertionPosition(LogicalDirection.Forward);
                    _startReplaceIndex = 1;
                }
               
                RecognizedText.Selection.Select(start, end);
                String selectedText = RecognizedText.Selection.Text;
                if (selectedText != null && !string.IsNullOrWhiteSpace(selectedText))
                {
                    Sucess = PrepareForReplaceOP(start, end, selectedText);
                }
            }
            else
            {
                // Fallback for an end that missed the text or lay before the start. The end is
                // snapped, and the replace proceeds only if it falls two symbols before the
                // document end, which in one paragraph holding one run is the end of its text.
                end = RecognizedText.GetPositionFromPoint(rightPoint, true);
                if (end != null)
                {
                    if (RecognizedText.Document.ContentEnd.GetOffsetToPosition(end) == -2)
                    {
                        RecognizedText.Selection.Select(start, end);
                        String selectedText = RecognizedText.Selection.Text;
                        if (selectedText != null && string.IsNullOrEmpty(selectedText) == false)
                        {
                            Sucess = PrepareForReplaceOP(start, end, selectedText);
                        }
                    }
                }
            }

            ClearStrokes(strokes);
            return Sucess;
        }

        /// <summary>
        /// Pads the selection with spaces, records the padded text as _selectText for
        /// TryRecognizeText to find, grays it and deletes the document's first character. The end
        /// is padded before the start. The result is true only when the document has a text range.
        /// </summary>
        private bool PrepareForReplaceOP(TextPointer startReplacePointer, TextPointer endReplacePointer, String replacedText)
        {
            bool bSuccess = false;                 
            endReplacePointer.InsertTextInRun(" ");            
            startReplacePointer.InsertTextInRun(" ");

            _selectText = " " + replacedText + " ";
            RecognizedText.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(Colors.Gray));
            TextRange txtRange = GetDocumentTextRange();
            if (txtRange != null)
            {
                txtRange.Start.DeleteTextInRun(1); //Cut the first redundant space

                bSuccess = true;
                

            }
            return bSuccess;
        }

        /// <summary>
        /// Range from the document start to the last content position before its end, or null when
        /// there is none. Callers treat it as the whole recognized text.
        /// </summary>
        private TextRange GetDocumentTextRange()
        {
            TextRange result = null;
            TextPointer endPos = RecognizedText.Document.ContentEnd.GetNextContextPosition(LogicalDirection.Backward);

            if(endPos == null)
            {
                return null;
            }
                else
                {
                result = new TextRange(RecognizedText.Document.ContentStart, endPos);
            }
            return result;
        }

        /// <summary>
        /// Replaces the whole content with one paragraph holding one run.
        /// </summary>
        private void InsertContentIntoRichTextBox(String content)
        {
            RecognizedText.Document.Blocks.Clear();            
            Paragraph par =  new Paragraph(new Run(content));
            _flowDoc.Blocks.Add(par);
            RecognizedText.Document = _flowDoc;
          
        }

        /// <summary>
        /// Gestures are skipped while a replace or caret insert waits for its text.
        /// </summary>
        private bool ShouldTryGestureRecognition()
        {
            if((bReplaceSelected == true) || (InsertMode == true))
            {
                return false;
            }

            return true;
        }

        

        /// <summary>
        /// Scans every point for the smallest and largest X, and a tie keeps the first point found.
        /// For example, (5,1), (2,7) and (9,3) give left (2,7) and right (9,3). With no points,
        /// both stay (0,0).
        /// </summary>
        private void GetLeftAndRightMostPoints(List<InkBase> strokes, out Point left, out Point right)
        {
            right = new Point();
            left = new Point();
            double minX = double.NaN;
            double maxX = double.NaN;

            foreach (InkBase b in strokes)
            {
                foreach (InkPoint p in b.Points)
                {
                    if (double.IsNaN(minX) || p.X < minX)
                    {
                        minX = p.X;
                        left.X = p.X;
                        left.Y = p.Y;
                    }
                    

                    if (double.IsNaN(maxX) || p.X > maxX)
                    {
                        maxX = p.X;
                        right.X = p.X;
                        right.Y = p.Y;
                    }

                }
            }
        }

        private void MoveInsertStrokeUp(List<InkBase> strokes, int movedHeight)
        {
            foreach (InkBase b in strokes)
            {
                foreach (InkPoint p in b.Points)
                {
                    InkPoint newpoint = new InkPoint(p.X, p.Y + movedHeight);                    
                }
            }
        }

        /// <summary>
        /// With reverse true it keeps the point with the smallest Y, and with reverse false the
        /// largest; ties go to the later point. With no points, the result is (NaN, NaN).
        /// </summary>
        private Point FindTallestPoint(List<InkBase> strokes, bool reverse)
        {
            Point tallestPoint = new Point(Double.NaN, Double.NaN);
            foreach (InkBase b in strokes)
            {
                foreach (InkPoint p in b.Points)
                {
                    if (double.IsNaN(tallestPoint.Y))
                    {
                        tallestPoint.Y = p.Y;
                        tallestPoint.X = p.X;
                    }
                    else if (reverse)
                    {
                        if (p.Y <= tallestPoint.Y)
                        {
                            tallestPoint.Y = p.Y;
                            tallestPoint.X = p.X;
                        }
                    }
                    else if (p.Y >= tallestPoint.Y)
                    {
                        tallestPoint.Y = p.Y;
                        tallestPoint.X = p.X;
                    }
                }
            }

            return tallestPoint;
        }

        /// <summary>
        /// Returns the center of the bounding box of all points; X from 10 to 50 and Y from 20 to
        /// 40 give (30, 30). With no points, the result is (NaN, NaN).
        /// </summary>
        private Point GetInsertPosFromStrokes(List<InkBase> strokes)
        {
            int arraySize = 0;

            double minX = Double.NaN;
            double maxX = Double.NaN;
            double minY = Double.NaN;
            double maxY = Double.NaN;


            foreach (InkBase b in strokes)
            {
                arraySize = b.Points.Count;
                for (int i = 0; i < arraySize; i++)
                {
                    InkPoint p = b.Points[i];
                    if (double.IsNaN(minX) || p.X < minX)
                    {
                        minX = p.X;
                    }

                    if (double.IsNaN(maxX) || p.X > maxX)
                    {
                        maxX = p.X;
                    }

                    if (double.IsNaN(minY) || p.Y < minY)
                    {
                        minY = p.Y;
                    }
                    if (double.IsNaN(maxY) || p.Y > maxY)
                    {
                        maxY = p.Y;
                    }
                }
            }

            return new Point((maxX + minX) / 2, (maxY+ minY)/2);
        }

        public void ClearAll()
        {
            MarkerInkLayer.ClearAll();
        }

        public void ClearStrokes(List<InkBase> strokes)
        {
            foreach (InkBase b in strokes)
            {
                MarkerInkLayer.RemoveStroke(b);
            }
        }

        /// <summary>
        /// The arguments are ignored; the width was already computed by UpdateComponentSize or
        /// ChangePanelWidth.
        /// </summary>
        public double GetRequiredWidth(DisplayUtils dispUtils, ToolbarSize size)
        {
            return _requiredWidth;
        }

        private void SetupTipsImages(DisplayUtils dispUtils, ToolbarSize size)
        {
            // The tip image scales from a 201 by 28 base by the toolbar size factor.
            this.TipsRect.Width = dispUtils.GetSizeFactor(size) * 201;
            this.TipsRect.Height = dispUtils.GetSizeFactor(size) * 28;
        }

        private void SetupPressedStateImages(ClickableRectangleLabel image, string name, DisplayUtils dispUtils, ToolbarSize size)
        {            
            // Each action button becomes a square whose side is the doubleInkToTextGridSize
            // resource.
            double sideLength = (double)dispUtils.GetResource(size, "doubleInkToTextGridSize");
            image.Width = sideLength;
            image.Height = sideLength;           
        }

        private void SetupActionButtons(DisplayUtils dispUtils, ToolbarSize size)
        {
            SetupPressedStateImages(TextInputKeyboardImg, "TextInputKeyboard", dispUtils, size);                                       
            SetupPressedStateImages(TextInputClearImg, "TextInputClear", dispUtils, size);
            SetupPressedStateImages(TextInputAcceptImg, "TextInputAccept", dispUtils, size);
        }

        /// <summary>
        /// Applies size-dependent resources; a null DisplayUtils leaves everything as it is. The
        /// stored DisplayUtils and size let ChangePanelWidth rerun this later, and setting
        /// InsertMode to its own value refreshes the two star rows.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            if (dispUtils == null)
            {
                return;
            }

            if (dispUtils.FlowDirection == FlowDirection.RightToLeft)
            {
                _flowDoc.PageWidth = RecognizedText.Width;
            }

            _dispUtils = dispUtils;
            _size = size;

            _shadowAllowance = (double)dispUtils.GetResource(size, "doubleShadowAllowance");
            _textPanelDefaultWidth = (double)dispUtils.GetResource(size, "doubleInkToTextPanelWidth");
            //only update required width when it's not done by ChangePanelWidth.
            if (NeedUpdateRequiredWidth)
            {
                // For example, a panel width of 674 and an allowance of 20 give 694.
                _requiredWidth = _textPanelDefaultWidth + _shadowAllowance;
            }
            _textPanelExpandTriggerDistance = (double)dispUtils.GetResource(size, "doubleTextPanelExpandTriggerDistance");
            _textPanelExpandWidth = (double)dispUtils.GetResource(size, "doubleTextPanelExpandWidth");

            textInputPanelMainGrid.Width = _requiredWidth;
            textInputPanelMainGrid.Height = (double)dispUtils.GetResource(size, "doubleInkToTextPanelHeight");
            TextInputDefaultWidth.Width = new System.Windows.GridLength(_requiredWidth);
            RecognizedText.Style = (Style)dispUtils.GetResource(size, "fontInkToText");
            Tips.Style = (Style)dispUtils.GetResource(size, "fontInkToTextTips");
            tbInstructions.Style = (Style)dispUtils.GetResource(size, "fontInkToTextHeader");

            SetupRowHeights(dispUtils, size);
            SetupTipsImages(dispUtils, size);
            SetupActionButtons(dispUtils, size);


            InsertMode = _insertMode;

            CheckIfShouldEnableCheckMark();
        }

        public double GetRequiredHeight()
        {
            return textInputPanelMainGrid.Height;
        }

        /// <summary>
        /// Puts the required width back to the default plus the shadow allowance, without a
        /// relayout.
        /// </summary>
        public void ResetSize()
        {
            _requiredWidth = _textPanelDefaultWidth + _shadowAllowance;
        }

        private void SetupRowHeights(DisplayUtils dispUtils, ToolbarSize size)
        {
            rowHeader.Height = new GridLength((double)dispUtils.GetResource(size, "doubleInkToTextGridSize"));            
            rowFooter.Height = new GridLength((double)dispUtils.GetResource(size, "doubleInkToTextFooterHeight"));
        }

        
        
        /// <summary>
        /// Insert mode lays out the text and empty rows as 40:60 when on and 70:30 when off.
        /// </summary>
        public bool InsertMode
        {
            get
            {
                return _insertMode;
            }
            set
            {
                if (value == true)
                {
                    rowTextBoxGrid.Height = new GridLength(_raisedTextBoxHeight, System.Windows.GridUnitType.Star);                  
                    rowEmptySpaceGrid.Height = new GridLength(100 - _raisedTextBoxHeight, System.Windows.GridUnitType.Star);
                }
                else
                {
                    rowTextBoxGrid.Height = new GridLength(_initialTextBoxHeight, System.Windows.GridUnitType.Star);                    
                    rowEmptySpaceGrid.Height = new GridLength(100 - _initialTextBoxHeight, System.Windows.GridUnitType.Star);
                }

                _insertMode = value;
            }
        }

#endregion

#region ISBSDKToolChanger Implementation

        public void SendTextInput(string s)
        {
            // Hands the string to PrivilegedAccessClient, which sends it as text input.
            PrivilegedAccessClient.StartInstance(false).SendTextInput(s);
        }

        /// <summary>
        /// Mouse input and board tool requests from the tool-changer interface are accepted with
        /// empty bodies here.
        /// </summary>
        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen)
        {

        }

        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Windows.Point ptScreen)
        {

        }

        public void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, System.Windows.Media.Color color = default(System.Windows.Media.Color), bool isHighlighter = false)
        {

        }

        public void SetSBSDKToolEx(int boardNum, InputType inputType, ToolType tool, int width= 0, System.Windows.Media.Color color = default(System.Windows.Media.Color), bool isHighlighter = false)
        {

        }

        public void SetToolForInputStream(int pointerId, ToolType tool, int width = 0, System.Windows.Media.Color color = default(System.Windows.Media.Color), bool isHighlighter = false)
        {

        }

#endregion

#region Text Recognition Mechanics

        /// <summary>
        /// Ends a session only when it is running and was started here. Clearing the shared flag
        /// raises InsertCompletedTextEnded; then the window's injection flag is cleared and board
        /// touches are no longer watched. Calling it again does nothing.
        /// </summary>
        private void TextRecognitionEnded()
        {
            if (_checkMarkControl.TextRecognitionStarted && _selfStartedTextRecognition)
            {
                _checkMarkControl.TextRecognitionStarted = false;
                _selfStartedTextRecognition = false;

                if (toolbarWindow != null)
                {
                    toolbarWindow.TextInjectionInProgress = false;
                    toolbarWindow.PointerDownTracker.OnAnyWindowTouched -= new AnyWindowTouched(GlobalBoardContactDown);
                }
            }
        }

        /// <summary>
        /// Only the true case sets the window's TextInjectionInProgress.
        /// </summary>
        private void HideSelf(bool forTextInjection = true)
        {
            if (toolbarWindow != null)
            {
                if (forTextInjection)
                {
                    toolbarWindow.TextInjectionInProgress = true;
                }
            }
        }
        
        /// <summary>
        /// Switches boards to the selection tool. With force, it sets a SelectionTool on this
        /// window through SetBoardTool and saves nothing. Otherwise, if the current tool isn't
        /// already selection, it builds a "&lt;no_tool /&gt;" tool carrying the current pointer id
        /// and mode. That tool is applied to every shown extended toolbar on this display whose
        /// finger or pen kind matches the mode, and to full-screen toolbars, saving each one's
        /// previous tool.
        /// </summary>
        private void ChangeToolToSelection(bool force=false)
        {
            if(_helper != null)
            {
                if (force)
                {
                    SetBoardTool(new SelectionTool());
                    return;
                }

                InkTool curTool = toolbarWindow.CurrentTool;

                if (curTool!= null && !(curTool is SelectionTool))
                {
                    int pointerId = ToolManagerHelper.GetPointerIDFromToolchange(curTool.CreationXML);                    
                    InkTool tool = new SelectionTool();
                    string creationXML = "<no_tool />";
                    
                    if (pointerId > 0)
                    {
                        creationXML = ToolManagerHelper.SetPointerId(creationXML, pointerId);
                    }

                    tool.CreationXML = creationXML;
                    tool.Mode = curTool.Mode;
                    
                    foreach (IToolbarWindow toolbar in toolbarWindow.GetToolbarController().AllToolbarsForDisplay(toolbarWindow.DisplayId))
                    {
                        bool changeSelfTool = false;

                        if (toolbar is ExtendedToolbarWindow)
                        {
                            ExtendedToolbarWindow ewin = toolbar as ExtendedToolbarWindow;
                            if (ewin.InteractionState == InteractionState.PanelHidden)
                            {
                                continue;
                            }
                            if ((ewin.ToolbarType == ToolbarType.Finger && tool.Mode == "finger") ||
                                (ewin.ToolbarType != ToolbarType.Finger && tool.Mode != "finger"))
                            {
                                _savedInkTools[toolbar] = (toolbar as ExtendedToolbarWindow).CurrentTool;
                                changeSelfTool = true;
                            }
                        }
                        else if (toolbar is FullScreenToolbar.FullScreenToolbarWindow)
                        {
                            _savedInkTools[toolbar] = (toolbar as FullScreenToolbar.FullScreenToolbarWindow).CurrentTool;
                            changeSelfTool = true;
                        }

                        if (changeSelfTool)
                        {
                            SetBoardToolForToolbar(toolbar, tool);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits 500 ms on the calling thread, reapplies the saved tools, then forgets them.
        /// </summary>
        private void RestoreTool()
        {
            if (_savedInkTools != null && _savedInkTools.Count > 0)
            {
                System.Threading.Thread.Sleep(500);

                foreach (var each in _savedInkTools)
                {
                    SetBoardToolForToolbar(each.Key, each.Value);
                }

                _savedInkTools.Clear();
            }
        }

        public void SetWheelCenterPoint(Point centerPoint)
        {
            _ptCenterWheel = centerPoint;
        }

        /// <summary>
        /// Starts injecting text into another window, returning at once if any instance already has
        /// a session or there is no toolbar window. Otherwise it ends any earlier session, clears
        /// the panel, switches to selection and raises the shared flag. It then shows the bubble
        /// above the wheel center and listens for board touches until TextRecognitionEnded.
        /// </summary>
        public void StartInsertText(string textToInsert)
        {
            if(_checkMarkControl.TextRecognitionStarted == true || toolbarWindow == null)
            {
                return;
            }

            StopRecognition();
            HideSelf(true);
            ResetTIP();
            ChangeToolToSelection();
            _checkMarkControl.TextRecognitionStarted = true;
            _selfStartedTextRecognition = true;
            double heightOfTileOnScreen;
            toolbarWindow.GetWheelCenterPointScreen(out heightOfTileOnScreen);
            heightOfTileOnScreen *= DPIUtils.DPIX;  // This value is in device independent coordinates;
            Point ptOffset = _ptCenterWheel;
            // The bubble sits 1.1 tile heights above the wheel center; a height of 50 with DPIX
            // 1.5 becomes 75 and moves the point up 82.5.
            ptOffset.Offset(0, -heightOfTileOnScreen * 1.1);
            _recogitionController.ShowRecognitionBubble(textToInsert, ptOffset, toolbarWindow.GetDisplayRect());

            if (toolbarWindow != null)
            {
                toolbarWindow.PointerDownTracker.OnAnyWindowTouched += new AnyWindowTouched(GlobalBoardContactDown);
            }

            if (TextInsertionStarted != null)
            {
                TextInsertionStarted();
            }
        }

        /// <summary>
        /// Uses ToXML, while SetBoardToolForToolbar uses CreationXML; empty XML changes nothing.
        /// </summary>
        private void SetBoardTool(InkTool tool)
        {
            string txml = tool.ToXML();
            if (txml != null && txml.Length > 0)
            {
                toolbarWindow.ChangeTool(toolbarWindow, txml);
            }
        }

        /// <summary>
        /// Extended toolbars receive the XML and full-screen toolbars receive the tool object;
        /// other toolbar types are left as they are.
        /// </summary>
        private void SetBoardToolForToolbar(IToolbarWindow toolbar, InkTool tool)
        {
            string txml = tool.CreationXML;
            if (txml != null && txml.Length > 0)
            {
                if (toolbar is ExtendedToolbarWindow)
                {
                    (toolbar as ExtendedToolbarWindow).ChangeTool(toolbar as ExtendedToolbarWindow, txml);
                }
                else if (toolbar is FullScreenToolbar.FullScreenToolbarWindow)
                {
                    (toolbar as FullScreenToolbar.FullScreenToolbarWindow).SetCurrentTool(tool, 0);
                }
            }
        }
        
        
        /// <summary>
        /// Clears the recognized text and all ink and leaves insert mode.
        /// </summary>
        public void ResetTIP()
        {
            RecognizedText.Document.Blocks.Clear();
            ClearAll();
            InsertMode = false;
        }

        /// <summary>
        /// Handles a global mouse-down during a session this instance started. A missing controller
        /// counts as injected. The session ends only when injection reports success, so a click
        /// that fails leaves it waiting for the next one.
        /// </summary>
        public void InjectRecognizedTextOnGlobalMouseDown(Point point)
        {
            if (_checkMarkControl.TextRecognitionStarted && _selfStartedTextRecognition)
            {
                bool injected = true;
                if (_recogitionController != null)     
                {
                    injected = _recogitionController.InjectRecognizedTextOnGlobalMouseDown(point, false, false);
                }

                if (injected)
                {
                    TextRecognitionEnded();
                }
            }
        }

        private bool IsOnBoardRect(int boardId, System.Windows.Point point)
        {
            System.Windows.Rect boardRect = InkToolbars.Tracker.Utils.GetBoardRect(boardId);
            return boardRect.Contains(point);
        }

        /// <summary>
        /// Queued on this control's dispatcher rather than run inside the hook callback, since the
        /// handler touches UI state.
        /// </summary>
        private void GlobalMouseDown(object sender, GlobalMouseEventArgs e)
        {
            this.Dispatcher.BeginInvoke(
                 new Action<Point>(InjectRecognizedTextOnGlobalMouseDown), e.MousePoint);
        }

        /// <summary>
        /// Maps the touched window to the target the overlay helper reports; without a helper, the
        /// window is used as it is.
        /// </summary>
        private IntPtr CheckForOverlayWindow(IntPtr focusWindow)
        {
            if (_helper != null)
            {
                return _helper.GetOverlayTargetWindow(focusWindow);
            }
            return focusWindow;
        }

        /// <summary>
        /// Synthesizes a left click at the point, then asks the controller to inject; with no
        /// controller it reports success.
        /// </summary>
        private bool SendMouseDownAndStartTextInjection(System.Windows.Point point)
        {
            // Use the native input request to synthesize the mouse click
            SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTDOWN, point);
            SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTUP, point);

	    bool bInjectionComplete = true;
            if (_recogitionController != null)     // injection started within this funtion, should be done if looking for valid contacts
            {
                bInjectionComplete = _recogitionController.InjectRecognizedTextOnGlobalMouseDown(point, false, false);
            }

            return bInjectionComplete;
        }

        /// <summary>
        /// Waits 300 ms on a dispatcher timer. The tick forces the selection tool, pauses 500 ms,
        /// clicks and injects; a second attempt through InjectRecognizedTextOnGlobalMouseDown also
        /// counts. The tick ends the session on success, and the returned value is read before the
        /// tick runs, so it is false.
        /// </summary>
        private bool DelayedInsertTextOnTouchStart(System.Windows.Point point)
        {
            bool textInjected = false;
            if (_delayedInsertPending)
            {
                return false;
            }
            _delayedInsertPending = true;

            // Always use SendInput to inject text
            System.Windows.Threading.DispatcherTimer setTimerDispatcher = new System.Windows.Threading.DispatcherTimer();
            setTimerDispatcher.Tick += new EventHandler((s, args) =>
            {
                ChangeToolToSelection(true);
                System.Threading.Thread.Sleep(500);

                textInjected = SendMouseDownAndStartTextInjection(point);

                if (_recogitionController != null)     // injection started within this funtion, should be done if looking for valid contacts
                {
                    textInjected = _recogitionController.InjectRecognizedTextOnGlobalMouseDown(point, false, false) || textInjected;
                }

                setTimerDispatcher.Stop();
                _delayedInsertPending = false;
                if (textInjected)
                {
                    TextRecognitionEnded();
                }
            });
            setTimerDispatcher.Interval = new TimeSpan(0, 0, 0, 0, 300);
            setTimerDispatcher.Start();

            return textInjected;
        }

        /// <summary>
        /// Handles a board touch during this instance's session. Touches on toolbar windows are
        /// ignored, a missing toolbar window ends the session, and a zero target handle does
        /// nothing. Windows matched by OfficeUtils.IsOfficeWindow take the delayed path; others get
        /// an immediate click and injection.
        /// </summary>
        private void InjectRecognizedTextOnGlobalTouchStart(int boardId, int pointerId, IntPtr focusWindow, System.Windows.Point point, DraveZo.Tracker.ToolbarWindowInfo tbInfo)
        {
            if (!_checkMarkControl.TextRecognitionStarted || !_selfStartedTextRecognition)
            {
                return;
            }

            if (toolbarWindow == null)
            {
                TextRecognitionEnded();
                return;
            }

            // ignore touches on the toolbar, only respond to other windows
            if (tbInfo.IsWindowToolbarWindow(focusWindow))
            {
                // toolbar touch, do not inject text
                return;
            }

            focusWindow = CheckForOverlayWindow(focusWindow);

            bool textInjected = false;
            if (focusWindow != IntPtr.Zero)
            {
                if (OfficeUtils.IsOfficeWindow(focusWindow))
                {
                    textInjected = DelayedInsertTextOnTouchStart(point);
                }
                else
                {
                    textInjected = SendMouseDownAndStartTextInjection(point);                    
                }
            }

            if (textInjected)
            {
                TextRecognitionEnded();
            }
        }

        /// <summary>
        /// Marshals the board touch onto this control's dispatcher before handling it.
        /// </summary>
        private void GlobalBoardContactDown(int boardId, int pointerId, IntPtr focusWindow, System.Windows.Point point, DraveZo.Tracker.ToolbarWindowInfo tbInfo)
        {
            this.Dispatcher.BeginInvoke(
                new Action<int, int, IntPtr, Point, DraveZo.Tracker.ToolbarWindowInfo>(InjectRecognizedTextOnGlobalTouchStart), boardId, pointerId, focusWindow, point, tbInfo);
        }

        /// <summary>
        /// Stops the controller only for this instance's running session and never while the
        /// injection animation runs; TextRecognitionEnded then runs either way.
        /// </summary>
        public void StopRecognition()
        {
            // don't stop text injection animation
            if (_selfStartedTextRecognition && _checkMarkControl.TextRecognitionStarted && _recogitionController != null && !TextRecognitionController.TextRecognitionAnimationInProgress)
            {
                _recogitionController.StopTextRecognition(true);
            }

            TextRecognitionEnded();
        }

        /// <summary>
        /// When the controller finishes, the session ends, the ink layer's monitored windows are
        /// cleared, the panel returns to its default width, and the saved tools are restored.
        /// </summary>
        public void textRecognitionController_RecognitionCompleted(Object sender, RecognitionCompletedEventArgs e)
        {
            TextRecognitionEnded();
            MarkerInkLayer.ClearMonitorWindowList();
            ChangePanelWidth(_textPanelDefaultWidth);
            RestoreTool();
        }
                       
        
#endregion

#region State Change Mechanics

        /// <summary>
        /// Acts only at the start of a transition. Extending stops a running session and, if the
        /// panel had been hidden, resets the width once. Hiding clears the text and ink and marks
        /// the width for reset.
        /// </summary>
        public void OnTrayStateChange(InteractionState oldState, InteractionState newState, bool animationComplete)
        {
            if (!animationComplete)
            {
                // Start of animation
                if (newState == InteractionState.Extended)
                {
                    if (_checkMarkControl.TextRecognitionStarted)
                    {
                        StopRecognition();
                    }
                    if (_shouldChangePanelSize)
                    {
                        ChangePanelWidth(_textPanelDefaultWidth);
                        _shouldChangePanelSize = false;
                    }

                }
                else if (newState == InteractionState.PanelHidden)
                {
                    _shouldChangePanelSize = true;
                    ResetTIP();
                }
            }
        }
#endregion

#region Panel Resize Methods

        /// <summary>
        /// Widens the panel by the expand width, clipped to the monitor, starting from the current
        /// column width without the shadow. For example, 694 wide with a 20 shadow and 120 extra
        /// gives a new width of 794.
        /// </summary>
        public void ExpandPanel()
        {
            double extra = _textPanelExpandWidth;

            // check to see if the needed extra width would cause the window to extend beyond the edge
            //  of the monitor, if so, limit it to what is available
            extra = LimitToMonitorEdge(extra);

            // check if there is extra remaining after clipping
            if (extra > 0)
            {
                ChangePanelWidth(TextInputDefaultWidth.ActualWidth - _shadowAllowance + extra);
            }
        }

        /// <summary>
        /// Finds the monitor under the panel's middle and returns how much the window can still
        /// grow to the right. The result is 0 if the window already reaches the edge, otherwise the
        /// smaller of extra and the gap; a right edge of 1800, a monitor edge of 1920 and extra of
        /// 280 give 120.
        /// </summary>
        private double LimitToMonitorEdge(double extra)
        {
            // check to see if the needed extra width would cause the window to extend beyond the edge
            //  of the monitor, if so, limit it to what is available
            Window win = Window.GetWindow(this);
            Point midPointWin = TranslatePoint(new Point(ActualWidth / 2, ActualHeight / 2), win);
            midPointWin = new Point(win.Left + midPointWin.X, win.Top + midPointWin.Y);
            System.Windows.Rect displayRect = DisplayMapper.GetDisplayRectFromPointWPF(midPointWin);
            Rect winRect = new Rect(win.Left, win.Top, win.ActualWidth, win.ActualHeight);

            if (winRect.Right >= displayRect.Right)
            {
                // if the window extends this far already, no need to expand it
                return 0;
            }
            else if (winRect.Right + extra > displayRect.Right)
            {
                return displayRect.Right - winRect.Right;
            }
            else
            {
                return extra;
            }
        }

        private void ChangePanelWidth(double newWidth)
        {
            // only change width on LToR languages
            if (LocalizationUtils.GetInstance().CheckLangRtoL() == false)
            {
                // Stores the width plus the shadow and relays out, holding NeedUpdateRequiredWidth
                // false so the new width survives. Listeners are then told to resize. Before the
                // first UpdateComponentSize, the stored DisplayUtils is null and the relayout is
                // skipped.
                _requiredWidth = newWidth + _shadowAllowance;

                NeedUpdateRequiredWidth = false;
                UpdateComponentSize(_dispUtils, _size);

                if (NeedToolbarWindowResized != null)
                {
                    NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(false, false));
                }
                NeedUpdateRequiredWidth = true;
            }
        }

        /// <summary>
        /// Expands when ink comes within the trigger distance of the right edge; a width of 674 and
        /// a distance of 140 trigger at X 534 or more. A later point near the new edge can trigger
        /// it again.
        /// </summary>
        private void InkPointAdded(Object sender, InkPointEventArgs e)
        {
            if (e.InkPoint.X + _textPanelExpandTriggerDistance >= this.ActualWidth)
            {
                ExpandPanel();
            }
        }
#endregion

#region Button Handlers        
        /// <summary>
        /// Starts the on-screen keyboard with file-system redirection turned off so the path in the
        /// system folder resolves. If turning redirection off fails, the program is started by
        /// name. Launch errors are ignored.
        /// </summary>
        private void TextInputKeyboardImg_Click(object sender, EventArgs e)
        {
            try
            {
                IntPtr ptr = new IntPtr();
                if (Wow64DisableWow64FsRedirection(ref ptr))
                {
                    Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), onScreenKeyboardName));
                    Wow64RevertWow64FsRedirection(ptr);  //might not run in case of exception, assuming this will fine
                }
                else
                {
                    Process.Start(onScreenKeyboardName);
                }
            }
            catch (Exception)
            {

            }


            if (KeyboardIsShown != null)
            {
                KeyboardIsShown();
            }

            // In injection mode the panel is left as it is. In typing mode, this window is brought
            // forward and the text box focused, and _bringOSK marks the keyboard for closing on
            // accept.
            if (IsInsertText)
            {
                HideSelf(false);
            }
            else
            {
                System.Threading.Thread.Sleep(1000);  //sleep a second so that the foucs can show the caret - Keyboard must display in the display that has focus
                Window win = Window.GetWindow(this);
                if (win != null)
                {
                    NativeInterop.GetInstance(null).SetForegroundWindow(new WindowInteropHelper(win).EnsureHandle());
                }
                RecognizedText.Focus();
                RecognizedText.CaretBrush = Brushes.White;  //set OSK's caret brush to visible color, in case focus is not on this rich text box
                _bringOSK = true;
            }

            // Logs a usage event naming the pressed button.
            UTAPI.Event ev = new UTAPI.Event(UTEnum.Events.TextInput, UTEnum.Methods.ButtonClick);
            ev.push(UTEnum.Params.ButtonName, "TextInput_Keyboard");
            ev.log();
        }

        private void TextInputRevertBackToInkImg_Click(object sender, EventArgs e)
        {
        }

        private void TextInputClearImg_Click(object sender, EventArgs e)
        {
            ResetTIP();

            UTAPI.Event ev = new UTAPI.Event(UTEnum.Events.TextInput, UTEnum.Methods.ButtonClick);
            ev.push(UTEnum.Params.ButtonName, "TextInput_Clear");
            ev.log();
        }

        /// <summary>
        /// Trims the text and ignores blank input. In injection mode it starts injection; otherwise
        /// it closes the keyboard if it was opened here, clears the panel and hands the text to
        /// TextFromInputPanelReady. The click is logged either way.
        /// </summary>
        private void TextInputAcceptImg_Click(object sender, EventArgs e)
        {
            TextRange textRange = GetDocumentTextRange();
            if (textRange != null)
            {
                string textString = textRange.Text;
                textString = textString.Trim();
                if (textString.Length > 0)
                {
                    if (IsInsertText)
                    {
                        StartInsertText(textString);
                    }
                    else
                    {
                        //check if there any OSK window need to clean
                        CleanOSK();
                        ResetTIP();
                        if(TextFromInputPanelReady != null)
                        {
                            TextFromInputPanelReady(textString);
                        }
                    }                    
                }
            }
            
            UTAPI.Event ev = new UTAPI.Event(UTEnum.Events.TextInput, UTEnum.Methods.ButtonClick);
            ev.push(UTEnum.Params.ButtonName, "TextInput_Accept");
            ev.log();
        }

        /// <summary>
        /// Ends every process named osk, not only the one started here, then clears _bringOSK.
        /// </summary>
        private void CleanOSK()
        {
            if (_bringOSK)
            {
                RecognizedText.CaretBrush = Brushes.White ;  //set OSK's caret brush to visible color, in case focus is not on this rich text box

                Process[] procs = Process.GetProcessesByName("osk");
                foreach (var each in procs)
                {
                    each.Kill(); 
                }

                _bringOSK = false;
            }
        }

        public void PanelHiding()
        {
            ResetTIP();
        }

        #endregion 

#region IPopoutPanel implementation

        public PenSelectionPanel.AttachmentPointDirection AttachmentPointDirection
        {
            get
            {
                // The popout panel always attaches at its bottom.
                return PenSelectionPanel.AttachmentPointDirection.Bottom;
            }
        }

        public double AttachmentPointOffset
        {
            get;
            set;
        }

        public void Showing()
        {
        }

        public void AddingAsChild(BoardAwareControls.ToolbarConsumer consumer)
        {

        }

        public void RemovingAsChild(BoardAwareControls.ToolbarConsumer consumer)
        {

        }
#endregion

        /// <summary>
        /// Brush patterns come from the overlay helper; without one, the result is null.
        /// </summary>
        public BrushPatternMap GetPatternMap(int pointerId)
        {
            if (_helper != null)
            {
                return _helper.GetBrushPatternMap(pointerId);
            }
            return null;

        }

        #region Events
        private delegate void InsertTextEventHandler();

        public event TextFromInputPanelHandler TextFromInputPanelReady;

        public delegate void KeyboardShownDelegate();
        public event KeyboardShownDelegate KeyboardIsShown;

        public delegate void TextInsertionStartedDelegate();
        public event TextInsertionStartedDelegate TextInsertionStarted;

        #endregion

        #region CheckMarkControl
        /// <summary>
        /// Holds the session flag shared by all instances and raises events as it changes.
        /// </summary>
        private class CheckMarkControl
        {
            private bool _textRecognitionStarted = false;

            public bool TextRecognitionStarted
            {
                get
                {
                    return _textRecognitionStarted;
                }

                // Setting true always raises InsertCompletedTextStarted. Setting false raises
                // InsertCompletedTextEnded only on a change from true. The field is set before
                // that event because its handler calls CheckIfShouldEnableCheckMark, which returns
                // early while the flag is still true.
                set
                {
                    if(value == true)
                    {
                        if (InsertCompletedTextStarted != null)
                        {
                            InsertCompletedTextStarted();
                        }
                        
                    }
                    else if(InsertCompletedTextEnded != null && _textRecognitionStarted == true)
                    {
                        _textRecognitionStarted = value;
                        InsertCompletedTextEnded();
                    }

                    _textRecognitionStarted = value;
                }
            }


            public event InsertTextEventHandler InsertCompletedTextStarted;
            public event InsertTextEventHandler InsertCompletedTextEnded;
        }


        #endregion
    }

}
