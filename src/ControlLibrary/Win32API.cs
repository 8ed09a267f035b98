using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;

namespace ControlLibrary {
	/// <summary>
	/// The DPI_AWARENESS_CONTEXT values of the Windows API.
	/// </summary>
	public enum AwarenessContext {
		Unaware = -1,
		SystemAware = -2,
		PerMonitorAware = -3,
		PerMonitorAwareV2 = -4,
		UnawareGdiScaled = -5,
	}

	public static class Win32API {
		public const int WM_SYSCOMMAND = 0x0112;
		public const int SC_SIZE = 0xF000;
		public const int SC_MOVE = 0xF010;
		public const int SC_MINIMIZE = 0xF020;
		public const int SC_MAXIMIZE = 0xF030;
		public const int SC_RESTORE = 0xF120;
		const int SC_MOUSEMENU = 0xF090;
		const int WM_NCRBUTTONUP = 0x00A5;
		const int HTCAPTION = 2;

		[DllImport( "user32.dll" )]
		public static extern IntPtr SendMessage( IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam );

		[DllImport( "user32.dll", EntryPoint = "SetProcessDpiAwarenessContext" )]
		static extern bool SetDpiAwarenessContext( IntPtr value );

		/// <summary>
		/// Sets the process DPI awareness; a Windows without the call keeps its own and gives false.
		/// </summary>
		public static bool SetProcessDpiAwarenessContext( int value ) {
			try {
				return SetDpiAwarenessContext( new IntPtr( value ) );
			} catch( EntryPointNotFoundException ) {
				return false;
			}
		}

		/// <summary>
		/// The window's normal bounds as "left,top,width,height,maximized", or def while it has
		/// none.
		/// </summary>
		public static string GetWindowPosition( Window window, string def ) {
			Rect r = window.RestoreBounds;
			if( r.IsEmpty )
				return def;
			int max = ( WindowState.Maximized == window.WindowState ) ? 1 : 0;
			return string.Format( CultureInfo.InvariantCulture, "{0:F0},{1:F0},{2:F0},{3:F0},{4}", r.Left, r.Top, r.Width, r.Height, max );
		}

		/// <summary>
		/// Moves the window to the text of GetWindowPosition; size also restores its size, and
		/// state its maximized state. Empty or bad text leaves the window as it is.
		/// </summary>
		public static void SetWindowPosition( string pos, Window window, bool size, bool state ) {
			string[] s = ( pos ?? string.Empty ).Split( ',' );
			double[] v = new double[5];
			if( v.Length != s.Length )
				return;
			for( int i = 0; i < v.Length; i++ ) {
				if( !double.TryParse( s[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i] ) )
					return;
			}
			window.Left = v[0];
			window.Top = v[1];
			if( size ) {
				window.Width = v[2];
				window.Height = v[3];
			}
			if( state && 1 == v[4] )
				window.WindowState = WindowState.Maximized;
		}

		/// <summary>
		/// Where Windows would open its own system menu (a click on the window icon, a right click
		/// on the title bar), calls show instead and marks the message handled.
		/// </summary>
		public static void SystemMenu( Action show, int msg, IntPtr wParam, ref bool handled ) {
			if( ( WM_SYSCOMMAND == msg && SC_MOUSEMENU == ( wParam.ToInt32() & 0xFFF0 ) )
				|| ( WM_NCRBUTTONUP == msg && HTCAPTION == wParam.ToInt32() ) ) {
				show();
				handled = true;
			}
		}
	}
}
