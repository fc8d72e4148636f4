using VellaNia.Events;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for StrokeControl.xaml
    /// </summary>
    public partial class StrokeControl : UserControl
    {
        /// <summary>
        /// Raised for every toolbar button; StrokeControlButtonClickedEventArgs carries which
        /// button was pressed.
        /// </summary>
        internal event ButtonClickedHandler ButtonClicked;
        private bool _textRecognitionAvailable;
        private bool _hasStampObject;

        /// <summary>
        /// Recognition availability is fixed at construction; only the stamp flag can change later
        /// through SetGroupIncludesStamp.
        /// </summary>
        public StrokeControl(bool bTextRecognitionAvailable=false)
        {
            _textRecognitionAvailable = bTextRecognitionAvailable;

            InitializeComponent();

            UpdateTextRecognitionButtonState();
        }

        /// <summary>
        /// Insert-as-text is enabled only when recognition is available and the selected group
        /// holds no stamp object.
        /// </summary>
        private void UpdateTextRecognitionButtonState()
        {
            BtnInsertAsText.IsEnabled = _textRecognitionAvailable && (!_hasStampObject);
        }

        /// <summary>
        /// Call whenever the selection changes so the convert button's enabled state tracks the
        /// current group.
        /// </summary>
        internal void SetGroupIncludesStamp(bool bHasStamp)
        {
            _hasStampObject = bHasStamp;
            UpdateTextRecognitionButtonState();
        }

        private void InsertAsText(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.Convert);
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.Delete);
        }

        private void Cut(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.Cut);
        }

        private void ButtonClickedEvent(StrokeControlButtonType type)
        {
            if (ButtonClicked != null)
            {
                ButtonClicked(this, new StrokeControlButtonClickedEventArgs(type));
            }
        }

        private void SelectMultiple(object sender, RoutedEventArgs e)
        {
            ButtonClickedEvent(StrokeControlButtonType.SelectMultiple);
        }

        /// <summary>
        /// Takes a point in this control's coordinates and maps it into each button. A disabled
        /// convert button never reports a hit, so callers cannot trigger conversion through this
        /// path.
        /// </summary>
        public StrokeControlButtonType HitTest(Point ptLocal)
        {
            if (BtnDelete.InputHitTest(TranslatePoint(ptLocal, BtnDelete)) != null)
            {
                return StrokeControlButtonType.Delete;
            }
            else if (BtnInsertAsText.IsEnabled && BtnInsertAsText.InputHitTest(TranslatePoint(ptLocal, BtnInsertAsText)) != null)
            {
                return StrokeControlButtonType.Convert;
            }
            else if (BtnSelectMutiple.InputHitTest(TranslatePoint(ptLocal, BtnSelectMutiple)) != null)
            {
                return StrokeControlButtonType.SelectMultiple;
            }
            else
            {
                // Also returned for hits on the separators or the gaps between buttons.
                return StrokeControlButtonType.None;
            }
        }
    }
}
