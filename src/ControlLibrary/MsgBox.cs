using System.Windows;

namespace ControlLibrary {
	public static class MsgBox {
		/// <summary>
		/// A message box over owner.
		/// </summary>
		public static MessageBoxResult Show( Window owner, string text, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None ) {
			return MessageBox.Show( owner, text, caption, button, image );
		}
	}
}
