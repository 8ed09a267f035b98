using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ControlLibrary {
	/// <summary>
	/// Base of the classes that views bind to: raises PropertyChanged by the caller's name.
	/// </summary>
	public class ViewModelBase : INotifyPropertyChanged {
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged( [CallerMemberName] string name = null ) => PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( name ) );
	}
}
