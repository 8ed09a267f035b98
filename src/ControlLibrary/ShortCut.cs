using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace ControlLibrary {
	/// <summary>
	/// Windows shell links (.lnk) through the shell's IShellLinkW and IPersistFile.
	/// </summary>
	public static class ShortCut {
		public class Param {
			public string targetPath = string.Empty;
			public string arguments = string.Empty;
			public string description = string.Empty;
			public string iconpath = string.Empty;
			// The show command, SW_SHOWNORMAL (1) unless set.
			public int style = 1;
		}

		/// <summary>
		/// CLSID of the shell's link object; new on this ComImport class creates the COM instance
		/// that both interfaces below are queried from.
		/// </summary>
		[ComImport, Guid( "00021401-0000-0000-C000-000000000046" )]
		class ShellLink {
		}

		/// <summary>
		/// Methods must stay in the interface's vtable order, unused ones included; removing or
		/// reordering one makes every later call land in the wrong slot.
		/// </summary>
		[ComImport, Guid( "000214F9-0000-0000-C000-000000000046" ), InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
		interface IShellLinkW {
			void GetPath( [Out, MarshalAs( UnmanagedType.LPWStr )] StringBuilder pszFile, int cch, IntPtr pfd, int fFlags );
			void GetIDList( out IntPtr ppidl );
			void SetIDList( IntPtr pidl );
			void GetDescription( [Out, MarshalAs( UnmanagedType.LPWStr )] StringBuilder pszName, int cch );
			void SetDescription( [MarshalAs( UnmanagedType.LPWStr )] string pszName );
			void GetWorkingDirectory( [Out, MarshalAs( UnmanagedType.LPWStr )] StringBuilder pszDir, int cch );
			void SetWorkingDirectory( [MarshalAs( UnmanagedType.LPWStr )] string pszDir );
			void GetArguments( [Out, MarshalAs( UnmanagedType.LPWStr )] StringBuilder pszArgs, int cch );
			void SetArguments( [MarshalAs( UnmanagedType.LPWStr )] string pszArgs );
			void GetHotkey( out short pwHotkey );
			void SetHotkey( short wHotkey );
			void GetShowCmd( out int piShowCmd );
			void SetShowCmd( int iShowCmd );
			void GetIconLocation( [Out, MarshalAs( UnmanagedType.LPWStr )] StringBuilder pszIconPath, int cch, out int piIcon );
			void SetIconLocation( [MarshalAs( UnmanagedType.LPWStr )] string pszIconPath, int iIcon );
			void SetRelativePath( [MarshalAs( UnmanagedType.LPWStr )] string pszPathRel, int dwReserved );
			void Resolve( IntPtr hwnd, int fFlags );
			void SetPath( [MarshalAs( UnmanagedType.LPWStr )] string pszFile );
		}

		/// <summary>
		/// Writes the shortcut at path; false when it can't.
		/// </summary>
		public static bool Create( string path, Param p ) {
			IShellLinkW link = (IShellLinkW)new ShellLink();
			try {
				link.SetPath( p.targetPath );
				link.SetArguments( p.arguments );
				link.SetDescription( p.description );
				link.SetShowCmd( p.style );
				if( !string.IsNullOrEmpty( p.iconpath ) )
					link.SetIconLocation( p.iconpath, 0 );
				( (IPersistFile)link ).Save( path, true );
				return true;
			} catch( Exception ) {
				// Any COM failure, such as an unwritable path or a bad target, ends as false
				// instead of an exception.
				return false;
			} finally {
				// Released in finally so the COM object is freed on success and on failure alike.
				Marshal.ReleaseComObject( link );
			}
		}

		/// <summary>
		/// The shortcut's parameters, or null when it can't be read.
		/// </summary>
		public static Param GetParameter( string path ) {
			IShellLinkW link = (IShellLinkW)new ShellLink();
			try {
				( (IPersistFile)link ).Load( path, 0 );
				Param p = new Param();
				// One buffer serves every getter; each call overwrites it, and passing Capacity as
				// cch keeps the shell from writing past 1024 characters.
				StringBuilder sb = new StringBuilder( 1024 );
				link.GetPath( sb, sb.Capacity, IntPtr.Zero, 0 );
				p.targetPath = sb.ToString();
				link.GetArguments( sb, sb.Capacity );
				p.arguments = sb.ToString();
				link.GetDescription( sb, sb.Capacity );
				p.description = sb.ToString();
				// The icon index is discarded; Create always writes index 0.
				link.GetIconLocation( sb, sb.Capacity, out int _ );
				p.iconpath = sb.ToString();
				link.GetShowCmd( out p.style );
				return p;
			} catch( Exception ) {
				// A missing file or one that is not a shell link gives null.
				return null;
			} finally {
				Marshal.ReleaseComObject( link );
			}
		}
	}
}
