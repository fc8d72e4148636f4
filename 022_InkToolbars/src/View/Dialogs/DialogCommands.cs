/*
 * Holds a routed command bound to the Escape key with no modifiers, created once statically.
 */
using System.Windows.Input;

namespace InkToolbars.View.Dialogs
{
    public static class DialogCommands
    {
		public static RoutedCommand ESCCommand;

		static DialogCommands()
		{
			ESCCommand = new RoutedCommand();
			ESCCommand.InputGestures.Add(new KeyGesture(Key.Escape, ModifierKeys.None));
		}
    }
}
