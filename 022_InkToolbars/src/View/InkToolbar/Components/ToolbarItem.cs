/*
 * A panel that holds the pieces of one toolbar entry as dependency properties: three icon
 * elements, a tray panel and a click action, all null until set. UpdateComponentSize reads one
 * icon size from the size-specific resources and makes each icon that is set a square of that
 * size. It then passes the same sizing on to the tray panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using System.Windows.Media.Animation;
using DraveZo;
using InkToolbars.View.InkToolbar;
using InkToolbars.View.InkToolbar.Animations;

namespace InkToolbars.View.InkToolbar.Components
{
    public class ToolbarItem : Panel, ISizingComponent
    {
        /// <summary>
        /// Registered with a null default. The element's Width and Height are overwritten by
        /// UpdateComponentSize.
        /// </summary>
        public static readonly DependencyProperty WheelIconProperty = DependencyProperty.Register("WheelIcon", typeof(FrameworkElement), typeof(ToolbarItem), new UIPropertyMetadata(null));
        public static readonly DependencyProperty WheelIconRedProperty = DependencyProperty.Register("WheelIconRed", typeof(FrameworkElement), typeof(ToolbarItem), new UIPropertyMetadata(null));
        public static readonly DependencyProperty WheelIconPressedProperty = DependencyProperty.Register("WheelIconPressed", typeof(FrameworkElement), typeof(ToolbarItem), new UIPropertyMetadata(null));
        /// <summary>
        /// The panel stored here receives the size updates passed on by UpdateComponentSize.
        /// </summary>
        public static readonly DependencyProperty TrayPanelProperty = DependencyProperty.Register("TrayPanel", typeof(IToolbarItemPanel), typeof(ToolbarItem), new UIPropertyMetadata(null));
        /// <summary>
        /// Holds a parameterless Action delegate, null by default.
        /// </summary>
        public static readonly DependencyProperty ClickActionProperty = DependencyProperty.Register("ClickAction", typeof(Action), typeof(ToolbarItem), new UIPropertyMetadata(null));

        public ToolbarItem()
        {
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // The resource must be a boxed double. It sets both width and height, so every icon
            // that is set ends up square.
            double wheelIconSize = (double)dispUtils.GetResource(size, "WheelIconSize");

            if (WheelIcon != null)
            {				
                WheelIcon.Width = wheelIconSize;
                WheelIcon.Height = wheelIconSize;
            }

            if (WheelIconRed != null)
            {
                WheelIconRed.Width = wheelIconSize;
                WheelIconRed.Height = wheelIconSize;
            }

            if (WheelIconPressed != null)
            {
                WheelIconPressed.Width = wheelIconSize;
                WheelIconPressed.Height = wheelIconSize;
            }

            // Any icon left null is skipped, and the tray panel is resized after the icons.
            if (TrayPanel != null)
            {
                if (TrayPanel != null)
                {
                    TrayPanel.UpdateComponentSize(dispUtils, size);
                }
            }
        }

        /// <summary>
        /// These wrappers read and write the dependency properties, so values from XAML, styles or
        /// bindings are what they return.
        /// </summary>
        public FrameworkElement WheelIcon
        {
            get
            {
                return (FrameworkElement)GetValue(WheelIconProperty);
            }

            set
            {
                SetValue(WheelIconProperty, value);
            }
        }

        public FrameworkElement WheelIconRed
        {
            get
            {
                return (FrameworkElement)GetValue(WheelIconRedProperty);
            }

            set
            {
                SetValue(WheelIconRedProperty, value);
            }
        }

        public FrameworkElement WheelIconPressed
        {
            get
            {
                return (FrameworkElement)GetValue(WheelIconPressedProperty);
            }

            set
            {
                SetValue(WheelIconPressedProperty, value);
            }
        }

        /// <summary>
        /// Stored as the interface type, so any IToolbarItemPanel can be assigned.
        /// </summary>
        public IToolbarItemPanel TrayPanel
        {
            get
            {
                return (IToolbarItemPanel)GetValue(TrayPanelProperty);
            }

            set
            {
                SetValue(TrayPanelProperty, value);
            }
        }

        /// <summary>
        /// Returns whatever delegate was set, or null.
        /// </summary>
        public Action ClickAction
        {
            get
            {
                return (Action)GetValue(ClickActionProperty);
            }

            set
            {
                SetValue(ClickActionProperty, value);
            }
        }
    }
}
