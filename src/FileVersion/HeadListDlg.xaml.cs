using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ControlLibrary;

namespace FileVersion
{
    /// <summary>
    /// Chooses which columns show and in what order: the shown columns checked in their display
    /// order, then the hidden ones unchecked in definition order.
    /// </summary>
    public partial class HeadListDlg : Window
    {
        /// <summary>
        /// Item order here is the resulting column order; checked marks which columns stay shown.
        /// </summary>
        private ObservableCollection<CheckedListBoxItem> _items = new ObservableCollection<CheckedListBoxItem>();
        private ColorTheme _Theme = new ColorTheme();

        public string DlgPosition { get; private set; }

        /// <summary>
        /// position is the text of Win32API.GetWindowPosition; dark and system choose the theme as
        /// in ColorTheme.Setup.
        /// </summary>
        public HeadListDlg(Window owner, GridViewColumnCollection shown, GridViewColumn[] all, string position, bool dark, bool system)
        {
            InitializeComponent();
            Owner = owner;
            DlgPosition = position;
            foreach(GridViewColumn gc in shown){
                _items.Add(NewItem(gc, true));
            }
            foreach(GridViewColumn gc in all){
                // Columns already added as shown are skipped, so each column appears exactly once.
                if(!shown.Contains(gc)){
                    _items.Add(NewItem(gc, false));
                }
            }
            ListData.ItemsSource = _items;
            Loaded += (s, e) => _Theme.Setup(this, dark, system, false);
            // The caller reads DlgPosition after the dialog closes, so it must be captured before
            // the window goes away.
            Closing += (s, e) => DlgPosition = Win32API.GetWindowPosition(this, DlgPosition);
        }
        private static CheckedListBoxItem NewItem(GridViewColumn gc, bool check)
        {
            // Every header must be a GridViewColumnHeader; any other header makes gh null and
            // throws. Tag is the value that identifies the column.
            GridViewColumnHeader gh = gc.Header as GridViewColumnHeader;
            return new CheckedListBoxItem(){ IsChecked = check, DisplayMember = gh.Content as string, ValueMember = gh.Tag };
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Placed here because the window handle exists but the window is not yet shown.
            Win32API.SetWindowPosition(DlgPosition, this, true, false);
        }
        private void Up_Click(object sender, RoutedEventArgs e)
        {
            MoveItem(-1);
        }
        private void Down_Click(object sender, RoutedEventArgs e)
        {
            MoveItem(1);
        }
        private void MoveItem(int step)
        {
            int n = ListData.SelectedIndex;
            // SelectedIndex is -1 with nothing selected; moves past either end are ignored, so Up
            // on the first item and Down on the last do nothing.
            if(0 > n || 0 > n + step || _items.Count <= n + step){
                return;
            }
            _items.Move(n, n + step);
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // At least one column must stay checked; otherwise the dialog stays open.
            if(!_items.Any(x => x.IsChecked)){
                MsgBox.Show(this, Properties.Resources.W_HeadEmpty, Properties.Resources.M_Check, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            DialogResult = true;
        }
    }
}
