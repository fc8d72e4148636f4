using System.Windows;
using System.Windows.Media;

namespace DraveZo
{
    /// <summary>
    /// State of one contact on a board-aware control: where it went down and whether it can still
    /// be a click.
    /// </summary>
    public class ContactStateInfo
    {
        public bool possibleClick;

        public bool ContactDown { get; set; }
        public Point PtStart { get; private set; }
        public Point PtStartScreen { get; private set; }

        public void Initialize(Point ptStart, Point ptStartScreen)
        {
            PtStart = ptStart;
            PtStartScreen = ptStartScreen;
            ContactDown = true;
            possibleClick = true;
            ptLast = ptStart;
            dateStart = System.DateTime.Now;
            currentAction = ContactAction.None;
            touchAndHoldTriggered = false;
            dragTriggered = false;
        }

        // What board-aware toolbar controls follow for the contact.
        public ContactAction currentAction;
        public System.DateTime dateStart;
        public Point ptLast;
        public Point ptStartScroll;
        public bool touchAndHoldTriggered;
        public bool dragTriggered;
        public double h_scrollOffsetStart;
        public double v_scrollOffsetStart;
        public double h_lastScrollOffsetSet;
        public double v_lastScrollOffsetSet;
        /// <summary>Whatever the control keeps for the contact.</summary>
        public object userData;

        /// <summary>
        /// The nearest ancestor (visual, else logical) that handles contacts, or null.
        /// </summary>
        public static IContactHandler FindContactHandlerParent(DependencyObject obj)
        {
            while (obj != null)
            {
                DependencyObject parent = (obj is Visual) ? VisualTreeHelper.GetParent(obj) : null;
                obj = parent ?? LogicalTreeHelper.GetParent(obj);
                if (obj is IContactHandler)
                    return (IContactHandler)obj;
            }
            return null;
        }
    }
}
