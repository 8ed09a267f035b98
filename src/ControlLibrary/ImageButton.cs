using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ControlLibrary {
	/// <summary>
	/// A button showing the image that its DataContext gives as Gear or Icon, and Grey instead
	/// while IsDisable is true.
	/// </summary>
	public class ImageButton : Button {
		public static readonly DependencyProperty IsDisableProperty = DependencyProperty.Register( nameof( IsDisable ), typeof( bool ), typeof( ImageButton ), new PropertyMetadata( false, ( d, e ) => ( (ImageButton)d ).SetImage() ) );
		readonly Image _image = new Image() { Width = 16, Height = 16 };

		public ImageButton() {
			Content = _image;
			DataContextChanged += ( s, e ) => SetImage();
		}
		public bool IsDisable {
			get => (bool)GetValue( IsDisableProperty );
			set => SetValue( IsDisableProperty, value );
		}

		void SetImage() {
			_image.Source = ( IsDisable ? GetImage( "Grey" ) : null ) ?? GetImage( "Gear" ) ?? GetImage( "Icon" );
		}
		ImageSource GetImage( string name ) => DataContext?.GetType().GetProperty( name )?.GetValue( DataContext ) as ImageSource;
	}
}
