using System.Windows;
using System.Windows.Media;
using System.Windows.Automation;
using DraveZo;
using VellaNia.Events;

namespace VellaNia
{
    /// <summary>
    /// MonitorWindow.xaml
    /// </summary>
    public partial class MonitorWindow : Window
    {
        public Rect WindowRec
        {
            get
            {
                return this.m_rect;
            }

            set
            {
                this.m_rect = value;
            }
        }

        private Rect m_rect = Rect.Empty;
        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        private static long m_counter = 0;
        ~MonitorWindow()
        {
        }

        internal event MonitorWindowMouseDownHandler MonitorWindowMouseDown;

        public MonitorWindow(Rect rect)
        {
            InitializeComponent();
            // The rectangle arrives in pixels and is divided by the DPI scale so it can be used as
            // WPF window coordinates.
            m_rect = DPIUtils.DivideByDPI(rect);
            SolidColorBrush br = new SolidColorBrush(Colors.LightSlateGray);
            // An almost transparent fill still takes hit tests, so the window catches clicks while
            // staying nearly invisible; a fully transparent background would let them pass
            // through.
            br.Opacity = 0.01;
            this.ScreenWindow.Background = br;
            this.Top = m_rect.Top;
            this.Left = m_rect.Left;
            this.Width = m_rect.Width;
            this.Height = m_rect.Height;
        }

		protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			Point ptMouseInWindow = e.GetPosition(this);
			// The position is converted to screen coordinates so listeners can work across several
			// monitor windows.
			Point newPoint = PointToScreen(ptMouseInWindow);
			if (MonitorWindowMouseDown != null)
			{
				MonitorWindowMouseDown(this, new MonitorWindowMouseDownEventArgs(newPoint));
			}
        }

		protected override void OnStylusDown(System.Windows.Input.StylusDownEventArgs e)
		{
	    	Point ptMouseInWindow = e.GetPosition(this);
    		Point newPoint = PointToScreen(ptMouseInWindow);
    		if (MonitorWindowMouseDown != null)
    		{
    			MonitorWindowMouseDown(this, new MonitorWindowMouseDownEventArgs(newPoint));
			}
			// The stylus event is marked handled; the mouse handler does not do this.
			e.Handled = true;
        }
	}
}
