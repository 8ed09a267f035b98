using System;
using System.IO;
using System.Reflection;

namespace ControlLibrary {
	public static class AssemblyData {
		/// <summary>
		/// The work folder: the assembly's own folder, or for a store package (pkgName its family
		/// name) the package's LocalState data folder.
		/// </summary>
		public static string GetFilePath( Assembly assembly, string pkgName ) {
			if( string.IsNullOrEmpty( pkgName ) )
				return Path.GetDirectoryName( assembly.Location );
			return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "Packages", pkgName, "LocalState" );
		}
	}
}
