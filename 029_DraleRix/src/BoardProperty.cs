using System.Windows;

namespace DraleRix
{ 
    public class BoardProperty
    {
        public BoardProperty() { }
        /// <summary>
        /// Copy constructor; each new property must be added here too, or copies lose it. Rect is a
        /// struct, so the copy shares nothing with the source. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public BoardProperty(BoardProperty property)
        {
            this.ModelNumber = property.ModelNumber;
            this.TouchRecognitionEnabled = property.TouchRecognitionEnabled;
            this.BoardRect = property.BoardRect;
            this.MultiTouchEnabled = property.MultiTouchEnabled;
            this.CalligraphicInk = property.CalligraphicInk;
            this.PenIdEnabled = property.PenIdEnabled;
            this.HasPenTray = property.HasPenTray;
            this.WidthCM = property.WidthCM;
            this.IsHIDOnly = property.IsHIDOnly;
        }

        /// <summary>
        /// Defaults to 0, which equals BoardModels.SB_MODEL_UNKNOW.
        /// </summary>
        public byte ModelNumber { get; set; }

        public bool TouchRecognitionEnabled { get; set; }

        public Rect BoardRect { get; set; }

        public bool MultiTouchEnabled { get; set; }

        public bool CalligraphicInk { get; set; }

        public bool PenIdEnabled { get; set; }

        public bool HasPenTray { get; set; }

        public double WidthCM { get; set; }

        public bool IsHIDOnly { get; set; }
    }
}
