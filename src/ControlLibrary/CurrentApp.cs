using System.Threading;

namespace ControlLibrary {
	/// <summary>
	/// Holds a named mutex while the first instance runs, so another one can tell.
	/// </summary>
	public class CurrentApp {
		Mutex _mutex;
		bool _owned;

		/// <summary>
		/// False when another instance already holds key.
		/// </summary>
		public bool CheckCurrent( string key ) {
			_mutex = new Mutex( true, key, out _owned );
			return _owned;
		}
		public void Close() {
			if( _owned )
				_mutex.ReleaseMutex();
			_mutex?.Dispose();
			_owned = false;
		}
	}
}
