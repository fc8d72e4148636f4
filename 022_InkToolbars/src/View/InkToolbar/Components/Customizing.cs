using System.Windows;

namespace InkToolbars.View.InkToolbar.Components
{
  /// <summary>
  /// Centralizes the management of IsCustomizing property, changes of which can be then
  /// handled in a common way.
  /// </summary>
  internal class Customizing
  {
    /// <summary>
    /// Specifies, whether the button should react during customization.
    /// </summary>
    public static readonly DependencyProperty IsCustomizingProperty =
        DependencyProperty.RegisterAttached(
            "IsCustomizing", // Property name
            typeof(bool),
            typeof(Customizing),
            new FrameworkPropertyMetadata(
                false, // Property default value
                FrameworkPropertyMetadataOptions.Inherits, // ==> this is a value-inheritance property
                new PropertyChangedCallback(OnIsCustomizingPropertyChanged))); // ==> call this  whenever the property's value is changed


    /// <summary>
    /// Provides a static implementation of the IsCustomizing property's Get method.
    /// </summary>
    public static bool GetIsCustomizing(DependencyObject obj)
    {
      return (bool)obj.GetValue(IsCustomizingProperty);
    }


    /// <summary>
    /// Provides a static implementation of the IsCustomizing property's Set method.
    /// </summary>
    public static void SetIsCustomizing(DependencyObject obj, bool value)
    {
      obj.SetValue(IsCustomizingProperty, value);
    }


    /// <summary>
    /// A static event handler, which calls the hook method once the object's IsCustomizing
    /// property value has been changed. This method implements a mechanism, which allows the
    /// control, which the IsCustomizing property was attached to, to handle the property change
    /// within its own class.
    /// </summary>
    private static void OnIsCustomizingPropertyChanged(
        DependencyObject obj,
        DependencyPropertyChangedEventArgs args)
    {
      // Only targets that implement ICustomizingChangedHandler are notified; because the property
      // inherits its value, each descendant that implements it receives its own call.
      ICustomizingChangedHandler instance = obj as ICustomizingChangedHandler;

      if (instance != null)
        instance.OnIsCustomizingChanged(args);
    }
  }
}
