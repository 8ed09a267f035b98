using System.Globalization;
using System.Threading;

namespace ControlLibrary {
	public static class Lang {
		/// <summary>
		/// Makes the culture named, or the system's when name is empty, the current UI culture and
		/// this library's resource culture, and returns it.
		/// </summary>
		public static CultureInfo SetCultureInfo( string name ) {
			CultureInfo c = string.IsNullOrEmpty( name ) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo( name );
			Thread.CurrentThread.CurrentUICulture = c;
			CultureInfo.DefaultThreadCurrentUICulture = c;
			Properties.Resources.Culture = c;
			return c;
		}
	}
}
