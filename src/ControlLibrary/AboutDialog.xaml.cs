using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;

namespace ControlLibrary {
	/// <summary>
	/// The about dialog: icon, title, copyright and the web page as a link.
	/// </summary>
	public partial class AboutDialog : Window {
		public AboutDialog( VersionInfo info ) {
			InitializeComponent();
			DataContext = info;
		}

		/// <summary>
		/// Shows the dialog modal over the window whose handle is owner.
		/// </summary>
		public bool? Show3( IntPtr owner ) {
			new WindowInteropHelper( this ).Owner = owner;
			return ShowDialog();
		}

		void Link_RequestNavigate( object sender, RequestNavigateEventArgs e ) {
			Process.Start( e.Uri.AbsoluteUri );
			e.Handled = true;
		}
	}
}
