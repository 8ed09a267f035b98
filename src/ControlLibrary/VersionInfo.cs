using System;
using System.Reflection;
using System.Windows.Media;

namespace ControlLibrary {
	/// <summary>
	/// The assembly's version, and what the about dialog shows.
	/// </summary>
	public class VersionInfo {
		public VersionInfo( Assembly assembly ) {
			Version v = assembly.GetName().Version;
			VersionStr = v.ToString( 3 );
			// 1.2.3 gives 10203.
			VersionNum = v.Major * 10000 + v.Minor * 100 + v.Build;
		}
		public string VersionStr { get; }
		public int VersionNum { get; }
		public string Title { get; set; }
		public string VectorUrl { get; set; }
		public string Copyright { get; set; }
		public ImageSource IconImage { get; set; }
	}
}
