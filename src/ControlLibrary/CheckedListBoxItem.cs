namespace ControlLibrary {
	/// <summary>
	/// An item of a checked list: the text it shows, the value it stands for and its check.
	/// </summary>
	public class CheckedListBoxItem {
		public bool IsChecked { get; set; }
		public string DisplayMember { get; set; }
		public object ValueMember { get; set; }
	}
}
