using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ControlLibrary {
	public static class Libs {
		/// <summary>
		/// True when exe runs from an installed store package named package, whose folder is
		/// "name_version_architecture_resource_publisherId"; pkgName is then the package family
		/// name "name_publisherId", else empty.
		/// </summary>
		public static bool GetStoreLocal( string exe, string package, out string pkgName ) {
			pkgName = string.Empty;
			string[] dirs = exe.Split( '\\', '/' );
			// The last part is the file itself.
			for( int i = 0; i < dirs.Length - 1; i++ ) {
				if( dirs[i].StartsWith( package + "_", StringComparison.OrdinalIgnoreCase ) ) {
					pkgName = package + "_" + dirs[i].Substring( dirs[i].LastIndexOf( '_' ) + 1 );
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The arguments, where one that starts with url (a start through the protocol, such as
		/// "fileversion-list:/ja") gives way to the words after url; urlArgs gets those words.
		/// </summary>
		public static string[] ArgumentSplit( string[] args, string url, out string urlArgs ) {
			urlArgs = string.Empty;
			List<string> list = new List<string>();
			foreach( string a in args ) {
				if( a.StartsWith( url, StringComparison.OrdinalIgnoreCase ) ) {
					urlArgs = Uri.UnescapeDataString( a.Substring( url.Length ) );
					list.AddRange( urlArgs.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) );
				} else
					list.Add( a );
			}
			return list.ToArray();
		}

		/// <summary>
		/// Writes the resource at packUri to file; when it can't, file is left as it was.
		/// </summary>
		public static void CopyModuleIcon( string file, string packUri ) {
			try {
				using( Stream src = Application.GetResourceStream( new Uri( packUri ) ).Stream )
				using( FileStream dst = File.Create( file ) )
					src.CopyTo( dst );
			} catch( Exception ) {
				// The shortcut then shows no icon of its own.
			}
		}

		public static int CheckValue( string value, int def ) => int.TryParse( value, out int v ) ? v : def;

		public static string CheckValue( string value, string def ) => string.IsNullOrEmpty( value ) ? def : value;

		/// <summary>
		/// The text escaped to stand between the quotes of a JSON string.
		/// </summary>
		public static string cleanForJSON( string s ) {
			StringBuilder sb = new StringBuilder( s.Length + 16 );
			foreach( char c in s ) {
				if( '"' == c || '\\' == c )
					sb.Append( '\\' ).Append( c );
				else if( ' ' > c )
					sb.AppendFormat( "\\u{0:x4}", (int)c );
				else
					sb.Append( c );
			}
			return sb.ToString();
		}

		/// <summary>
		/// Shift with the wheel scrolls the list sideways; true when it did.
		/// </summary>
		public static bool LVWheel( ListView lv, MouseWheelEventArgs e ) {
			ScrollViewer sv = ( null != lv && ModifierKeys.Shift == Keyboard.Modifiers ) ? FindScrollViewer( lv ) : null;
			if( null == sv )
				return false;
			if( 0 < e.Delta )
				sv.LineLeft();
			else
				sv.LineRight();
			return true;
		}

		static ScrollViewer FindScrollViewer( DependencyObject o ) {
			if( o is ScrollViewer sv )
				return sv;
			for( int i = 0; i < VisualTreeHelper.GetChildrenCount( o ); i++ ) {
				sv = FindScrollViewer( VisualTreeHelper.GetChild( o, i ) );
				if( null != sv )
					return sv;
			}
			return null;
		}
	}
}
