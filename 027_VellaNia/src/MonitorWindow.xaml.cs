using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DraveZo;
using VellaNia.Events;

namespace VellaNia
{
    public partial class MonitorWindow : Window
    {
        internal event MonitorWindowMouseDownHandler MonitorWindowMouseDown;

        private Rect m_rect = Rect.Empty;
        public Rect WindowRec
        {
            set { m_rect = value; }
            get { return m_rect; }
        }

        public MonitorWindow(Rect rect)
        {
            InitializeComponent();
            // WPF takes window position and size in device-independent units, so the rect passes
            // through DPIUtils.DivideByDPI before Top, Left, Width and Height are set from it.
            m_rect = DPIUtils.DivideByDPI(rect);
            ScreenWindow.Background = new SolidColorBrush(Colors.LightSlateGray);
            // Opacity 0.01 keeps the screen readable while the window still paints a background
            // that can take presses.
            ScreenWindow.Background.Opacity = 0.01;

            this.Top = m_rect.Top;
            this.Left = m_rect.Left;
            this.Width = m_rect.Width;
            this.Height = m_rect.Height;
        }

        ~MonitorWindow(){}

        static private long m_counter = 0;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point ptWindowPixels = e.GetPosition(this);

            // PointToScreen turns the window-relative point into screen pixels, so listeners get
            // one coordinate space across all monitors.
            Point ptScreenPixels = PointToScreen(ptWindowPixels);

            if(this.MonitorWindowMouseDown != null)
            {
                this.MonitorWindowMouseDown(this,new MonitorWindowMouseDownEventArgs(ptScreenPixels));
            }
        }

        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            Point ptWindowPixels = e.GetPosition(this);

            Point ptScreenPixels = PointToScreen(ptWindowPixels);

            if (MonitorWindowMouseDown != null)
            {
                MonitorWindowMouseDown(this, new MonitorWindowMouseDownEventArgs(ptScreenPixels));
            }

            // Marking the pen press handled keeps WPF from also promoting it to a mouse press,
            // which would report it a second time through OnMouseDown.
            e.Handled = true;
        }
    }
}
