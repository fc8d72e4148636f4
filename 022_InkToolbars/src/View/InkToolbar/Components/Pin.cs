/*
 * Stores a toolbar window's pin status as an attached `PinState` flag set, where pressed,
 * flyout-open, capture-in-progress and favourites-edit are independent bits. Because the property
 * inherits, children of the object it is set on read the same value unless they have their own.
 * Each change is passed to the object in the change callback if that object implements
 * `IPinChangedHandler`. The query helpers test a single bit. The set, clear and toggle helpers
 * read the current value, change one bit and write the result back, so the other bits are kept.
 */
using System.Windows;

namespace InkToolbars.View.InkToolbar.Components
{
    internal class Pin
    {
        // pressed states
        public enum PinState
        {
            Pin_None = 0,
            Pin_Pressed = 1 << 0,
            Pin_FlyoutOpen = 1 << 1,
            Pin_CaptureInProgress = 1 << 2,
            Pin_FavoritesEdit = 1 << 3
        }

        public static readonly DependencyProperty IsPinnedProperty;

        static Pin()
        {
            // `Inherits` makes descendants take the value from an ancestor. `AffectsRender` asks
            // for a redraw on every change.
            IsPinnedProperty = DependencyProperty.RegisterAttached(
                "IsPinned",
                typeof(PinState),
                typeof(Pin),
                new FrameworkPropertyMetadata(
                    PinState.Pin_None, 
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits, 
                    OnIsPinnedPropertyChanged));
        }

        /// <summary>
        /// Objects that do not implement `IPinChangedHandler` are ignored.
        /// </summary>
        private static void OnIsPinnedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            //Handle change at the command center.
            IPinChangedHandler handler = obj as IPinChangedHandler;
            if (handler != null)
            {
                handler.OnIsPinnedChanged(args);
            }
        }

        public static PinState GetIsPinned(DependencyObject obj)
        {
            return (PinState)obj.GetValue(IsPinnedProperty);
        }

        public static void SetIsPinned(DependencyObject obj, PinState value)
        {
            obj.SetValue(IsPinnedProperty, value);
        }

        public static bool IsPinned(DependencyObject obj)
        {
            // True if any bit is set, not only `Pin_Pressed`.
            return GetIsPinned(obj) != PinState.Pin_None;
        }

        public static bool IsPinPressed(DependencyObject obj)
        {
            return (GetIsPinned(obj) & PinState.Pin_Pressed) != 0;
        }

        public static bool IsPinFlyoutOpen(DependencyObject obj)
        {
            return (GetIsPinned(obj) & PinState.Pin_FlyoutOpen) != 0;
        }

        public static bool IsPinCaptureInProgress(DependencyObject obj)
        {
            return (GetIsPinned(obj) & PinState.Pin_CaptureInProgress) != 0;
        }

        public static bool IsPinFavoritesEdit(DependencyObject obj)
        {
            return (GetIsPinned(obj) & PinState.Pin_FavoritesEdit) != 0;
        }

        // Setters
        public static void SetPinPressed(DependencyObject obj)
        {
            // The value read here may be inherited, but `SetValue` writes a local value on `obj`.
            // From then on, `obj` no longer follows its ancestor's value.
            PinState currentState = GetIsPinned(obj);
            obj.SetValue(IsPinnedProperty, currentState | PinState.Pin_Pressed);
        }

        public static void SetPinFlyoutOpen(DependencyObject obj)
        {
            PinState currentState = GetIsPinned(obj);
            obj.SetValue(IsPinnedProperty, currentState | PinState.Pin_FlyoutOpen);
        }

        public static void SetPinCaptureInProgress(DependencyObject obj)
        {
            PinState currentState = GetIsPinned(obj);
            obj.SetValue(IsPinnedProperty, currentState | PinState.Pin_CaptureInProgress);
        }

        public static void SetPinFavoritesEdit(DependencyObject obj)
        {
            PinState currentState = GetIsPinned(obj);
            obj.SetValue(IsPinnedProperty, currentState | PinState.Pin_FavoritesEdit);
        }

        // Clear
        public static void ClearPinPressed(DependencyObject obj)
        {
            PinState currentState = GetIsPinned(obj);
            // Only the named bit is removed. For example, 3 (pressed and flyout open) becomes 2.
            obj.SetValue(IsPinnedProperty, currentState & ~(PinState)Pin.PinState.Pin_Pressed);
        }

        public static void ClearPinFlyoutOpen(DependencyObject obj)
        {
            PinState currentState = GetIsPinned(obj);
            obj.SetValue(IsPinnedProperty, currentState & ~(PinState)Pin.PinState.Pin_FlyoutOpen);
        }

        public static void ClearPinCaptureInProgress(DependencyObject obj)
        {
            PinState currentState = GetIsPinned(obj);
            obj.SetValue(IsPinnedProperty, currentState & ~(PinState)Pin.PinState.Pin_CaptureInProgress);
        }

        public static void ClearPinFavoritesEdit(DependencyObject obj)
        {
            PinState currentState = GetIsPinned(obj);
            obj.SetValue(IsPinnedProperty, currentState & ~(PinState)Pin.PinState.Pin_FavoritesEdit);
        }

        // Toggle
        public static void TogglePinPressed(DependencyObject obj)
        {
            // Reads the value once and flips only the pressed bit, so a flyout-open or capture bit
            // survives a toggle.
            PinState currentState = GetIsPinned(obj);
            if (IsPinPressed(obj))
            {
                currentState &= ~(PinState)Pin.PinState.Pin_Pressed;
            }
            else
            {
                currentState |= Pin.PinState.Pin_Pressed;
            }

            obj.SetValue(IsPinnedProperty, currentState);
        }

        //reset
        public static void ClearPinnedState(DependencyObject obj)
        {
            // Resets every bit at once, unlike the single-bit clear helpers.
            obj.SetValue(IsPinnedProperty, Pin.PinState.Pin_None);
        }
    }
}
