using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ControlLibrary {
	/// <summary>
	/// The sort arrow at the top of a column header: up for ascending, down for descending.
	/// </summary>
	public class SortAdorner : Adorner {
		static readonly Geometry _up = Geometry.Parse( "M 0 4 L 4 0 L 8 4 Z" );
		static readonly Geometry _down = Geometry.Parse( "M 0 0 L 4 4 L 8 0 Z" );
		readonly ListSortDirection _direction;

		public SortAdorner( UIElement element, ListSortDirection direction ) : base( element ) {
			_direction = direction;
			IsHitTestVisible = false;
		}

		protected override void OnRender( DrawingContext dc ) {
			base.OnRender( dc );
			dc.PushTransform( new TranslateTransform( ( AdornedElement.RenderSize.Width - 8 ) / 2, 1 ) );
			dc.DrawGeometry( Brushes.Gray, null, ( ListSortDirection.Ascending == _direction ) ? _up : _down );
			dc.Pop();
		}
	}
}
