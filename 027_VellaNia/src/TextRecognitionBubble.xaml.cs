using VellaNia.Events;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for TextRecognitionBubble.xaml
    /// </summary>
    public partial class TextRecognitionBubble : DPIAwareWindow
    {
        internal event AnimationCompletedHandler AnimationCompleted;
        internal event RecognitionCancelledHandler RecognitionCancelled;

        /// <summary>
        /// Pixels per second of travel. For example, a 3200 px flight takes 2 s, and any flight
        /// shorter than 1600 px is held to the 1 s minimum.
        /// </summary>
        private const double AnimationSpeedRatio = 1600;

        private Storyboard _storyboardMoving = null;
        private Storyboard _storyboardFadeOut = null;

        private Rect parentRect;
        private Rect bubbleRect;

        #region Public members
        /// <summary>
        /// Stays an empty rectangle (0,0,0,0) until Window_Loaded has run.
        /// </summary>
        public Rect TextRecognitionBubbleRect
        {
            get { return bubbleRect; }
        }
        #endregion


        #region Constructor
        /// <summary>
        /// fromPoint is where the close image should be centred, not the window's top-left;
        /// Window_Loaded shifts the window once its size is known.
        /// </summary>
        public TextRecognitionBubble(string recognizedText, Point fromPoint, Rect parentRect)
        {
            this.AddResourceDictionary("VellaNia", "Bubble", SkinType.Blue_Screen_White_Text_Small);

            InitializeComponent();

            FontFamily pFontFamily = LocalizationUtils.GetInstance().GetProperFontFamily();
            if (pFontFamily != null)
                this.FontFamily = pFontFamily;                

            //Set the owning window.
            if (Application.Current != null)
                Owner = Application.Current.MainWindow;

            // These are provisional coordinates; InitializeAnimation reads them as starting values
            // before Window_Loaded adjusts them.
            this.Left = fromPoint.X;
            this.Top = fromPoint.Y;

            this.parentRect = parentRect;
            this.bubbleRect = new Rect(0, 0, 0, 0);

            TranslateContents(recognizedText);
            InitializeAnimation();
        }
        #endregion


        #region Private methods
        private void TranslateContents(string recognizedText)
        {
            this.textPrompt.Text = StringConstants.STR_INSERT_PROMPT;
            this.textRecognized.Text = recognizedText;

            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                textPrompt.FlowDirection = FlowDirection.RightToLeft;
                textRecognized.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                textPrompt.FlowDirection = FlowDirection.LeftToRight;
                textRecognized.FlowDirection = FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Only the Top animation signals completion, so the fade starts once after a move rather
        /// than once per axis.
        /// </summary>
        private void InitializeAnimation()
        {
            DoubleAnimation x = new DoubleAnimation();
            x.From = this.Left;
            Storyboard.SetTarget(x, this);
            Storyboard.SetTargetProperty(x, new PropertyPath(Window.LeftProperty));

            DoubleAnimation y = new DoubleAnimation();
            y.From = this.Top;
            y.Completed += moving_Completed;
            Storyboard.SetTarget(y, this);
            Storyboard.SetTargetProperty(y, new PropertyPath(Window.TopProperty));

            _storyboardMoving = new Storyboard();
            _storyboardMoving.Children.Add(x);
            _storyboardMoving.Children.Add(y);

            // The fade's completion raises AnimationCompleted, which the controller uses to type
            // the recognized text.
            DoubleAnimation fade = new DoubleAnimation();
            fade.From = 1;
            fade.To = 0;
            fade.Duration = TimeSpan.FromSeconds(0.5);
            fade.Completed += animation_Completed;
            Storyboard.SetTarget(fade, this);
            Storyboard.SetTargetProperty(fade, new PropertyPath(Window.OpacityProperty));

            _storyboardFadeOut = new Storyboard();
            _storyboardFadeOut.Children.Add(fade);
        }
        #endregion


        #region Events callbacks
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the close image horizontally and the whole bubble vertically on the start
            // point. For example, with Width 320, a 32 px image and a scale of 1.5, Left moves
            // back by (160 - 16) * 1.5 = 216.
            Left = Left - (Width / 2 - this.closeImage.Width / 2) * CurrentWindowScaleFactor;
            Top = Top - Height / 2 * CurrentWindowScaleFactor;

            // This records the unclamped position, so the clamp checks below compare against where
            // the bubble first landed.
            bubbleRect = new Rect(Left, Top, Width * CurrentWindowScaleFactor, Height * CurrentWindowScaleFactor);

            //Reposition of parent rect has been specified
            if (!parentRect.IsEmpty && !parentRect.Contains(bubbleRect))
            {
                if (bubbleRect.Right > parentRect.Right)
                {
                    Left = parentRect.Right - (Width * CurrentWindowScaleFactor);
                }

                if (bubbleRect.Left < parentRect.Left)
                {
                    Left = parentRect.Left;
                }

                if (bubbleRect.Bottom > parentRect.Bottom)
                {
                    Top = parentRect.Bottom - (Height * CurrentWindowScaleFactor);
                }

                if (bubbleRect.Top < parentRect.Top)
                {
                    Top = parentRect.Top;
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Marks the event handled so the window's MouseDown does not begin a drag from the close
        /// image.
        /// </summary>
        private void CloseImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (RecognitionCancelled != null)
                RecognitionCancelled(this, EventArgs.Empty);
        }
        #endregion


        #region Animation methods/callbacks
        /// <summary>
        /// Hides everything but the recognized text so that only the text appears to fly to the
        /// click.
        /// </summary>
        public void AnimateToScreenPoint(Point toPoint)
        {
            textPrompt.Visibility = Visibility.Collapsed;
            closeImage.Visibility = Visibility.Hidden;
            separatorArc.Visibility = Visibility.Hidden;

            (_storyboardMoving.Children[0] as DoubleAnimation).From = this.Left;
            (_storyboardMoving.Children[1] as DoubleAnimation).From = this.Top;
            (_storyboardMoving.Children[0] as DoubleAnimation).To = toPoint.X;
            (_storyboardMoving.Children[1] as DoubleAnimation).To = toPoint.Y - closeImage.Width / 2 * CurrentWindowScaleFactor;

            // Straight-line distance divided by the speed ratio, never below 1 s.
            double duration = Math.Sqrt((toPoint.X - this.Left) * (toPoint.X - this.Left) + (toPoint.Y - this.Top) * (toPoint.Y - this.Top)) / AnimationSpeedRatio;
            if (duration < 1)
                duration = 1;

            (_storyboardMoving.Children[0] as DoubleAnimation).Duration = TimeSpan.FromSeconds(duration);
            (_storyboardMoving.Children[1] as DoubleAnimation).Duration = TimeSpan.FromSeconds(duration);

            _storyboardMoving.Begin();
        }

        private void moving_Completed(object sender, EventArgs e)
        {
            _storyboardFadeOut.Begin();
        }

        private void animation_Completed(object sender, EventArgs e)
        {
            if (AnimationCompleted != null)
                AnimationCompleted(this, EventArgs.Empty);
        }
        #endregion
    }
}
