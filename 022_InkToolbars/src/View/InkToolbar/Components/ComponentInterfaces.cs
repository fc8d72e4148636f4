using System.Windows;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>The centre pen display of the wheel, which flips to a new tool.</summary>
    public interface ICurrentPenDisplay
    {
        UIElement Element { get; }
        void ApplyPendingToolUpdate();
    }

    /// <summary>Told when the attached Pin.IsPinned property changes.</summary>
    public interface IPinChangedHandler
    {
        void OnIsPinnedChanged(DependencyPropertyChangedEventArgs e);
    }

    /// <summary>Told when the attached Customizing property changes.</summary>
    public interface ICustomizingChangedHandler
    {
        void OnIsCustomizingChanged(DependencyPropertyChangedEventArgs e);
    }
}
