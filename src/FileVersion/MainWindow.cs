/*
 * Shows a list of files with their version resource fields and lets the user add, refresh, remove,
 * copy and export entries. Columns are built once from a table of property paths into a master
 * array, `_vColmn`, whose positions are persisted. The visible `_gridColumns` collection is a
 * reordered subset of that array, restored from settings on load and saved on close together with
 * the sort state. Dropped or opened files become `FileData` items in `App.FileList`, and
 * `FileDataUpdate` tracks whether that list needs saving. CSV, Excel and JSON export all read cell
 * text through `columData`, using each header's `Tag` as a property path. Header clicks cycle
 * through three sort states and draw an arrow adorner, and `WndProc` and Alt+Space route to a WPF
 * system menu.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.CSharp.RuntimeBinder;
using ControlLibrary;
using System.Windows.Media.Converters;

namespace FileVersion
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Describes one column. `Bind` is the property path for the cell text, and it becomes the
        /// header `Tag` and the sort key. `Diff` is a path bound to the text colour, `DiffTip` is a
        /// path bound to the tooltip, `Content` is the header caption and `Width` is the starting
        /// width.
        /// </summary>
        public class HeadData{
            public int Width;
            public string Bind;
            public string Diff;
            public string DiffTip;
            public string Content;
        }

        /// <summary>
        /// One converter instance serves every cell background binding; each column tells it apart
        /// through its `Bind` path, passed as the converter parameter.
        /// </summary>
        private static ColmColor _ColmColor = new ColmColor();
        /// <summary>
        /// Set by every add, delete or update of list entries; the Closing handler writes
        /// `App.FileList` back only when it is true.
        /// </summary>
        private bool FileDataUpdate = false;
        /// <summary>
        /// `Orignal` means no sort description is applied, so rows appear in `App.FileList` order.
        /// </summary>
        private enum SortType{ Ascending, Descending, Orignal }
        /// <summary>
        /// The header last clicked for sorting. It can stay set while `_CurSortType` is `Orignal`,
        /// in which case it shows no arrow.
        /// </summary>
        private GridViewColumnHeader _CurSortCol = null;
        private SortAdorner _CurAdorner = null;
        /// <summary>
        /// Every column in `SetHeadData` order. It is never reordered, so an index into it is a
        /// stable column id that can be saved in `ColumnOrder`.
        /// </summary>
        private GridViewColumn[] _vColmn = null;

        /// <summary>
        /// The columns currently shown, in display order; each one is also an element of `_vColmn`.
        /// </summary>
        GridViewColumnCollection _gridColumns = null;
        private ColorTheme _Theme = new ColorTheme();
        private SortType _CurSortType = SortType.Orignal;

        /// <summary>
        /// Builds a new interop helper on every read; the handle is only non-zero once the window
        /// source exists, from `OnSourceInitialized` on.
        /// </summary>
        private IntPtr Handle{
            get{
                return new WindowInteropHelper(this).Handle;
            }
        }
        /// <summary>
        /// Null when the resource is missing or is not a `ContextMenu`; `ShowContextMenu` checks
        /// for that.
        /// </summary>
        private ContextMenu SystemMenu{
            get{
                return Resources["systemMenu"] as ContextMenu;
            }
        }
        public MainWindow()
        {
            // Columns are created here, but restoring their saved order and widths waits for
            // `Loaded`, because `SetListColumn` needs `_vColmn`, which `SetHeadData` fills.
            InitializeComponent();

            Loaded += MainWindow_Loaded;
            KeyDown += MainWindow_KeyDown;
            Title = Properties.Resources.Title;

            AllowDrop = true;
            DragOver += File_DragOver;
            Drop += File_Drop;

            GridView gv = listView.View as GridView;
            _gridColumns = gv.Columns;
            SetHeadData();

            listView.ItemsSource = App.FileList;
            // Saves placement, columns and sort. For visible columns FilePath, FileVersion, with
            // widths 150.4 and 40, ColumnOrder becomes "0,2" and ColumnWidth becomes "150,40".
            // ColumnSort is "Tag,n", with n = 0 ascending, 1 descending and 2 original, which is
            // the format `SetSortColumn` parses.
            Closing += ( s, e ) => {
                Properties.Settings.Default.MainWindow = Win32API.GetWindowPosition( this, "" );
                string nindexs = string.Empty;
                string nwidths = string.Empty;
                foreach(GridViewColumn gc in _gridColumns){
                    // Stores the position in the master array rather than in the display, so a
                    // reordered display can be rebuilt from `_vColmn`.
                    nindexs += string.Format("{0},",Array.IndexOf(_vColmn, gc));
                    // F0 rounds the width to a whole number; `SetListColumn` parses it back as a
                    // double.
                    nwidths += string.Format("{0:F0},",gc.ActualWidth);
                }
                Properties.Settings.Default.ColumnOrder = nindexs.TrimEnd(new char[]{','});
                Properties.Settings.Default.ColumnWidth = nwidths.TrimEnd(new char[]{','});

                // With no sort column the setting stays empty, which `SetSortColumn` treats as
                // nothing to restore.
                string sortheader = string.Empty;
                if(null != _CurSortCol){
                    sortheader = _CurSortCol.Tag as string;
                    sortheader += (SortType.Ascending == _CurSortType) ? ",0" : 
                        (SortType.Descending == _CurSortType ? ",1" : ",2");
                }
                Properties.Settings.Default.ColumnSort = sortheader;
                if(FileDataUpdate){
                    Properties.Settings.Default.SaveDataList(App.FileList);
                }
                Properties.Settings.Default.SaveSetting();
            };
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the colour theme; `WndProc` later asks the same `_Theme` whether a window
            // message changed it.
            _Theme.Setup(this, false, true, false);

            // The buttons' templates read these resources through the anonymous objects'
            // properties (`Gear`, `Icon`, `Grey`).
            add.DataContext = new{ Gear = this.FindResource("Plus") };

            del.DataContext = new{ Icon = this.FindResource("Minus"), Grey = this.FindResource("Minus2") };
            // Runs after load because restoring a sort adds an adorner to a header, and
            // `GetAdornerLayer` has to find a layer above that header in the visual tree.
            SetListColumn();
            SetSortColumn();
            // With nothing selected, `UpdateCtrl` starts the delete button disabled.
            listView.SelectedItem = null;
            UpdateCtrl();
            listView.SizeChanged += listView_SizeChanged;
            listView.PreviewMouseWheel += listView_PreviewMouseWheel;

            listView.ToolTip = Properties.Resources.T_Regist;
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The saved placement is applied before the window is first shown. The hook can be
            // added here because the HWND now exists.
            Win32API.SetWindowPosition(Properties.Settings.Default.MainWindow, this, true, false);
            HwndSource.FromHwnd(Handle).AddHook(WndProc);
        }
        
        // カラムヘッダーの生成
        public void SetHeadData()
        {
            // Master column table. Its order defines the indexes stored in ColumnOrder, so
            // inserting or moving an entry shifts the meaning of saved settings. It has 28
            // entries, and the Excel autofit range A:AB is exactly 28 columns wide. Only the first
            // three use `Diff` and `DiffTip`.
            HeadData[] hd = new HeadData[]{
                new HeadData(){ Width = 120, Bind = "FilePath", Content = Properties.Resources.H_FilePath, Diff = "FileExists", DiffTip="FilePathTip"},
                new HeadData(){ Width = 120, Bind = "FileName", Content = Properties.Resources.H_FileName, Diff = "FileExists", DiffTip="FileNameTip"},
                new HeadData(){ Width = 40, Bind = "FileVersion", Content = Properties.Resources.H_FileVersion, Diff = "DiffVersion", DiffTip="FileVersionTip"},
                new HeadData(){ Width = 40, Bind = "Info.FileMajorPart", Content = Properties.Resources.H_FileMajorPart},
                new HeadData(){ Width = 40, Bind = "Info.FileMinorPart", Content = Properties.Resources.H_FileMinorPart},
                new HeadData(){ Width = 40, Bind = "Info.FilePrivatePart", Content = Properties.Resources.H_FilePrivatePart},
                new HeadData(){ Width = 40, Bind = "Info.FileBuildPart", Content = Properties.Resources.H_FileBuildPart},
                new HeadData(){ Width = 40, Bind = "Info.PrivateBuild", Content = Properties.Resources.H_PrivateBuild},
                new HeadData(){ Width = 40, Bind = "Info.SpecialBuild", Content = Properties.Resources.H_SpecialBuild},
                new HeadData(){ Width = 40, Bind = "Info.FileDescription", Content = Properties.Resources.H_FileDescription},
                new HeadData(){ Width = 40, Bind = "Info.LegalCopyright", Content = Properties.Resources.H_LegalCopyright},
                new HeadData(){ Width = 40, Bind = "Info.CompanyName", Content = Properties.Resources.H_CompanyName},
                new HeadData(){ Width = 40, Bind = "Info.Comments", Content = Properties.Resources.H_Comments},
                new HeadData(){ Width = 40, Bind = "Info.InternalName", Content = Properties.Resources.H_InternalName},
                new HeadData(){ Width = 40, Bind = "Info.Language", Content = Properties.Resources.H_Language},
                new HeadData(){ Width = 40, Bind = "Info.LegalTrademarks", Content = Properties.Resources.H_LegalTrademarks},
                new HeadData(){ Width = 40, Bind = "Info.OriginalFilename", Content = Properties.Resources.H_OriginalFilename},
                new HeadData(){ Width = 40, Bind = "Info.ProductName", Content = Properties.Resources.H_ProductName},
                new HeadData(){ Width = 40, Bind = "Info.ProductVersion", Content = Properties.Resources.H_ProductVersion},
                new HeadData(){ Width = 40, Bind = "Info.ProductMajorPart", Content = Properties.Resources.H_ProductMajorPart},
                new HeadData(){ Width = 40, Bind = "Info.ProductMinorPart", Content = Properties.Resources.H_ProductMinorPart},
                new HeadData(){ Width = 40, Bind = "Info.ProductPrivatePart", Content = Properties.Resources.H_ProductPrivatePart},
                new HeadData(){ Width = 40, Bind = "Info.ProductBuildPart", Content = Properties.Resources.H_ProductBuildPart},
                new HeadData(){ Width = 40, Bind = "Info.IsDebug", Content = Properties.Resources.H_IsDebug},
                new HeadData(){ Width = 40, Bind = "Info.IsPatched", Content = Properties.Resources.H_IsPatched},
                new HeadData(){ Width = 40, Bind = "Info.IsPreRelease", Content = Properties.Resources.H_IsPreRelease},
                new HeadData(){ Width = 40, Bind = "Info.IsSpecialBuild", Content = Properties.Resources.H_IsSpecialBuild},
                new HeadData(){ Width = 40, Bind = "Info.IsPrivateBuild", Content = Properties.Resources.H_IsPrivateBuild},
            };
            // Rebuilds from scratch, then snapshots the result into `_vColmn` as the fixed master
            // order.
            _gridColumns.Clear();
            foreach(HeadData d in hd){
                GridViewColumn gvc = SetColumHead(d);
                _gridColumns.Add(gvc);
            }
            _vColmn = new GridViewColumn[_gridColumns.Count];
            _gridColumns.CopyTo(_vColmn, 0);
        }

        /// <summary>
        /// Restores visible columns from settings and returns false, leaving the default columns in
        /// place, when the order is empty, lists more entries than there are columns, has a
        /// different count than the widths, or contains an entry that does not parse. For example,
        /// order "2,0" with widths "40,150" shows FileVersion at 40 and then FilePath at 150, and
        /// hides every other column.
        /// </summary>
        private bool SetListColumn()
        {
            // リストカラムの復元
            int NumColm = _gridColumns.Count;
            int[] ArrayIndex = new int[NumColm];
            double[] ArrayDouble = new double[NumColm];
            char[] delimiterChars = { ',' };
            // `RemoveEmptyEntries` makes an empty setting give an empty array, which the length
            // check below rejects.
            string[] ColmOrder = Properties.Settings.Default.ColumnOrder.Split(delimiterChars,StringSplitOptions.RemoveEmptyEntries);
            string[] ColmWidth = Properties.Settings.Default.ColumnWidth.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            if (1 > ColmOrder.Length || NumColm < ColmOrder.Length || ColmOrder.Length != ColmWidth.Length){
                return false;
            }
            // Every entry is parsed before anything is cleared, so a bad value leaves the current
            // columns untouched.
            for (int i = 0; i < ColmOrder.Length; i++ ){
                if (!int.TryParse(ColmOrder[i], out ArrayIndex[i])
                    || !double.TryParse(ColmWidth[i], out ArrayDouble[i])){
                    return false;
                }
            }
            _gridColumns.Clear();
            for (int i = 0; i < ColmOrder.Length; i++ ){
                _gridColumns.Add(_vColmn[ArrayIndex[i]]);
                _gridColumns[i].Width = ArrayDouble[i];
            }
            return true;
        }
        /// <summary>
        /// Parses "Tag,n" from settings. An n of "2" only restores the `Orignal` state, with no
        /// column or arrow. Only visible headers are searched, so a saved sort on a hidden column
        /// is dropped and the method returns false.
        /// </summary>
        private bool SetSortColumn()
        {
            if(string.IsNullOrEmpty(Properties.Settings.Default.ColumnSort)){
                return false;
            }
            string[] strs = Properties.Settings.Default.ColumnSort.Split(new char[]{','});
            if (2 != strs.Length){
                return false;
            }
            string header = strs[0];
            if ("2" == strs[1]){
                _CurSortType = SortType.Orignal;
                return true;
            }
            // Any value other than "0" is treated as descending.
            ListSortDirection dir = ("0" == strs[1]) ? ListSortDirection.Ascending : ListSortDirection.Descending;
            GridViewColumnHeader target = null;
            foreach (GridViewColumn gc in _gridColumns){
                GridViewColumnHeader gch = gc.Header as GridViewColumnHeader;
                string s = gch?.Tag as string;
                if( header == s){
                    target = gch;
                    break;
                }
            }
            if(null == target){
                return false;
            }
            _CurSortType = dir == ListSortDirection.Ascending ? SortType.Ascending : SortType.Descending;
            _CurSortCol = target;
            // The arrow adorner and the sort description are set up together. The description
            // sorts by the `Tag` path, for example "Info.FileMajorPart", resolved against each
            // `FileData`.
            _CurAdorner = new SortAdorner(_CurSortCol, dir);
            AdornerLayer.GetAdornerLayer(_CurSortCol).Add(_CurAdorner);
            listView.Items.SortDescriptions.Add(new SortDescription(header, dir));
            return true;
        }
        /// <summary>
        /// The delete button follows the selection. Its `IsDisable` flag is always the inverse of
        /// `IsEnabled`.
        /// </summary>
        private void UpdateCtrl()
        {
            bool isCheck = ( 0 < listView.Items.Count);
            // リストを編集する場合
            bool isEdit = ( null != listView.SelectedItem);
            del.IsEnabled = isEdit;
            del.IsDisable = !isEdit;

            // リストがクリアされている場合
            if (!isCheck && null != _CurSortCol){
                AdornerLayer.GetAdornerLayer(_CurSortCol).Remove(_CurAdorner);
                listView.Items.SortDescriptions.Clear();
                _CurSortCol = null;
            }
        }

        /// <summary>
        /// Rebuilt on every opening with Select all, Update, Copy, Save and the settings item.
        /// `SettingItem` builds a new `MenuItem` on each read, so this menu and the header menu
        /// each get their own instance.
        /// </summary>
        private void ContextMenu_Opened( object sender, RoutedEventArgs e )
        {
            ContextMenu cm = sender as ContextMenu;
            if(null == cm){
                return;
            }
            cm.Items.Clear();
            MenuItem mi = new MenuItem();
            mi.Header = ControlLibrary.Properties.Resources.M_AllSel;
            mi.Click += new RoutedEventHandler(allSelect_Click);
            Image img = new Image();
            img.Source = this.FindResource("Allsel") as BitmapImage;
            img.Width = img.Height = 16;
            mi.Icon = img;
            cm.Items.Add(mi);
            mi = new MenuItem();
            mi.Header = ControlLibrary.Properties.Resources.M_Update;
            mi.Click += new RoutedEventHandler(Update_Click);
            img = new Image();
            img.Source = this.FindResource("Update") as BitmapImage;
            img.Width = img.Height = 16;
            mi.Icon = img;
            cm.Items.Add(mi);

            mi = new MenuItem();
            mi.Header = Properties.Resources.M_ClipCopy;
            mi.Click += new RoutedEventHandler(clipCopy_Click);
            img = new Image();
            img.Source = this.FindResource("Copy") as BitmapImage;
            img.Width = img.Height = 16;
            mi.Icon = img;
            cm.Items.Add(mi);
            mi = new MenuItem();
            mi.Header = Properties.Resources.M_DataSave;
            mi.Click += new RoutedEventHandler(fileSave_Click);
            img = new Image();
            img.Source = this.FindResource("Save") as BitmapImage;
            img.Width = img.Height = 16;
            mi.Icon = img;
            cm.Items.Add(mi);
            cm.Items.Add(this.SettingItem);
            listView.ContextMenu = cm;
        }

        /// <summary>
        /// `SelectionChanged` is detached while items are added one by one, so its handler does not
        /// run per item; `UpdateCtrl` then sets the buttons once.
        /// </summary>
        private void allSelect_Click(object sender, RoutedEventArgs e)
        {
            if(0 == listView.Items.Count){
                return;
            }
            listView.SelectionChanged -= listView_SelectionChanged;
            listView.SelectedItems.Clear();
            foreach (FileData fd in listView.Items){
                listView.SelectedItems.Add(fd);
            }
            listView.SelectionChanged += listView_SelectionChanged;
            UpdateCtrl();
        }
        /// <summary>
        /// Concatenates each selected item's `ToString()` in selection order and adds no separator
        /// of its own. The capacity is only an estimate of 128 characters per item.
        /// </summary>
        private void clipCopy_Click( object sender, RoutedEventArgs e )
        {
            if(0 >= listView.SelectedItems.Count){
                return;
            }
            StringBuilder strb = new StringBuilder(128 * listView.SelectedItems.Count);
            foreach (FileData fd in listView.SelectedItems){
                strb.Append(fd.ToString());
            }
            Clipboard.SetText(strb.ToString());
        }
        /// <summary>
        /// The extension picks the format: ".json" and ".xlsx" by exact match, and anything else,
        /// including ".JSON", is written as CSV. Any exception from the dialog or a writer is shown
        /// in a message box.
        /// </summary>
        private void fileSave_Click( object sender, RoutedEventArgs e )
        {
            try{
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = Properties.Resources.M_SaveEXT;
                sfd.Title = Properties.Resources.M_FileSave;
                if( false == sfd.ShowDialog()){
                    return;
                }
                switch(System.IO.Path.GetExtension(sfd.FileName)){
                    case ".json":
                        jsonConvert(sfd.FileName);
                        break;
                    case ".xlsx":
                        // Excel export needs Excel to be installed; the check happens before any
                        // COM object is created.
                        if(false == Extraction.ExcelUtil.Available()){
                            MsgBox.Show(this, Properties.Resources.E_Excel, this.Title);
                            return;
                        }
                        excelConvert( sfd.FileName );
                        break;
                    default:
                        csvConvert(sfd.FileName);
                        break;
                }
            }
            catch(Exception ex){
                MsgBox.Show(this, ex.Message, this.Title);
            }
        }
        /// <summary>
        /// Writes the visible columns in display order: a header row of captions, then one row per
        /// item from its `Tag` paths. Selected items are written when there are any, otherwise all
        /// items. Each field is followed by a comma, so every line ends in one. `Encoding.UTF8`
        /// makes the file start with a byte order mark.
        /// </summary>
        private void csvConvert(string file)
        {
            using (StreamWriter sw = new StreamWriter(file, false, Encoding.UTF8)) {
                string writeText = string.Empty;
                foreach( GridViewColumn gc in _gridColumns ){
                    GridViewColumnHeader gh = gc.Header as GridViewColumnHeader;
                    string v = gh.Content as string;
                    // A caption is quoted only when it contains a comma; quotes inside it are not
                    // doubled.
                    if (0 <= v.IndexOf(',')){
                        writeText += "\"" + v + "\",";
                    } else {
                        writeText += v + ",";

                    }
                }
                sw.WriteLine(writeText);
                IList source = (0 < listView.SelectedItems.Count) ? listView.SelectedItems : listView.Items;
                foreach( FileData fd in source ){
                    writeText = string.Empty;
                    foreach( GridViewColumn gc in _gridColumns ){
                        GridViewColumnHeader gh = gc.Header as GridViewColumnHeader;
                        string v = gh.Tag as string;
                        string t = columData(v, fd);
                        // A value is quoted when it contains a comma or a newline, and its quotes
                        // are then doubled: a,"b" becomes "a,""b""". A value with quotes but no
                        // comma or newline is written as it is.
                        if (0 <= t.IndexOf(',') || 0 <= t.IndexOf('\n')) {
                            writeText += "\"" + t.Replace("\"", "\"\"") + "\",";
                        } else {
                            writeText += t + ",";

                        }
                    }
                    sw.WriteLine(writeText);
                }
            }
        }
        /// <summary>
        /// Fills a new workbook in a hidden Excel instance, with captions in row 1 and one item per
        /// row from row 2, each value written as a string. Every COM wrapper taken, including each
        /// cell's `Range`, is released explicitly so no reference to the Excel process is left
        /// behind.
        /// </summary>
        private void excelConvert(string file)
        {
            Microsoft.Office.Interop.Excel.Application excelApp = null;
            Microsoft.Office.Interop.Excel.Workbooks books = null;
            Microsoft.Office.Interop.Excel.Workbook book = null;
            Microsoft.Office.Interop.Excel.Sheets sheets = null;
            Microsoft.Office.Interop.Excel.Worksheet sheet = null;

            try {
                // Creates the application from its class id and casts it to the Excel interop
                // interface.
                excelApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                books = excelApp.Workbooks;
                book = books.Add(Type.Missing);
                sheets = book.Sheets;
                sheet = sheets[1];
                sheet.Select(Type.Missing);
                excelApp.DisplayAlerts = false;	//ブック削除時のメッセージを非表示
                excelApp.Visible = false;

                int row = 1;
                int col = 1;
                foreach( GridViewColumn gc in _gridColumns ){
                    GridViewColumnHeader gh = gc.Header as GridViewColumnHeader;
                    string v = gh.Content as string;
                    Microsoft.Office.Interop.Excel.Range range = sheet.Cells;
                    // Each cell access makes two COM wrappers, the `Cells` range and the cell
                    // itself; both are released right after the write, even if the write throws.
                    dynamic r = range[row, col];
                    try{
                        r.Value2 = v;
                    } finally{
                        Marshal.ReleaseComObject( range );
                        Marshal.ReleaseComObject( r );
                        range = null;
                        r = null;
                    }
                    col++;
                }
                row++;
                // Same source rule as CSV: the selected items, or all items when nothing is
                // selected.
                IList source = (0 < listView.SelectedItems.Count) ? listView.SelectedItems : listView.Items;
                foreach( FileData fd in source ){
                    col = 1;
                    foreach( GridViewColumn gc in _gridColumns ){
                        GridViewColumnHeader gh = gc.Header as GridViewColumnHeader;
                        string h = gh.Tag as string;
                        string t = columData(h, fd);
                        Microsoft.Office.Interop.Excel.Range range = sheet.Cells;
                        dynamic r = range[row, col];
                        try{
                            r.Value2 = t;
                        } finally{
                            Marshal.ReleaseComObject( range );
                            Marshal.ReleaseComObject( r );
                            range = null;
                            r = null;
                        }
                        col++;
                    }
                    row++;
                }
                // After the loop `row` is one past the last data row. For 3 items that is rows 2–4
                // and then `row` = 5, giving A1:AB5.
                sheets[1].Range(string.Format("A1:AB{0}",row)).Columns.AutoFit();	//列幅を自動調整
                // Saves to the chosen path with every optional argument left at Excel's default.
                book.SaveAs(
                    file
                    , Type.Missing
                    , Type.Missing
                    , Type.Missing
                    , Type.Missing
                    , Type.Missing
                    , Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange
                    , Type.Missing
                    , Type.Missing
                    , Type.Missing
                    , Type.Missing
                    , Type.Missing);
                // Closes without saving again, since `SaveAs` already wrote the file, and then
                // ends the Excel process.
                book.Close(false, Type.Missing, Type.Missing);
                excelApp.Quit();
            } catch {
                // A failed export still closes the book and quits the hidden Excel.
                book?.Close(false, Type.Missing, Type.Missing);
                excelApp?.Quit();
                throw;
            } finally {
                // Released in the reverse order of acquisition. `GC.Collect` then lets any
                // wrappers that were not released explicitly be finalized.
                if(null != sheet){ Marshal.ReleaseComObject(sheet); }
                if(null != sheets){ Marshal.ReleaseComObject(sheets); }
                if(null != book){ Marshal.ReleaseComObject(book); }
                if(null != books){ Marshal.ReleaseComObject(books); }
                if(null != excelApp){ Marshal.ReleaseComObject(excelApp); }
                sheet = null;
                sheets = null;
                book = null;
                books = null;
                excelApp = null;
                GC.Collect();
            }
        }
        /// <summary>
        /// Builds the JSON text by hand as {"fileversion":[{...},...]}, with every value a string
        /// escaped by `Libs.cleanForJSON`. Keys are the `Tag` without its "Info." prefix, in lower
        /// case, so "Info.ProductVersion" becomes "productversion". The text is then parsed and
        /// rewritten through the indenting JSON writer, which produces tab-indented output and
        /// throws on malformed text; `fileSave_Click` catches that.
        /// </summary>
        private void jsonConvert(string file)
        {
            IList source = (0 < listView.SelectedItems.Count) ? listView.SelectedItems : listView.Items;
            // The capacity is a guess of 256 characters per item. With no items, the output
            // becomes {"fileversion":[]}.
            StringBuilder jsonXml = new StringBuilder("{\"fileversion\":[",(source.Count+1)*256);
            foreach( FileData fd in source ){
                string strj = "{";
                foreach( GridViewColumn gc in _gridColumns ){
                    GridViewColumnHeader gh = gc.Header as GridViewColumnHeader;
                    string tag = gh.Tag as string;
                    string t = columData(tag, fd);
                    string v = (tag.StartsWith("Info.") ? tag.Substring(5) : tag).ToLower();
                    strj += "\"" + v + "\":\"" + Libs.cleanForJSON(t) + "\"," ;
                }
                // The trailing comma after the last field, and later after the last object, is
                // trimmed so the text parses.
                jsonXml.Append(strj.TrimEnd(new char[]{','}) + "},");
            }
            byte[] buffer = Encoding.UTF8.GetBytes(jsonXml.ToString().TrimEnd(new char[]{','}) + "]}");
            using (var ms = new System.IO.MemoryStream()) {
                // Arguments: target stream, encoding, the writer owns the stream, indent on, tab
                // as the indent.
                using (var writer = System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonWriter(ms, Encoding.UTF8, true, true, "\t")) {
                    using (var reader = System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonReader(buffer, System.Xml.XmlDictionaryReaderQuotas.Max)) {
                        writer.WriteNode(reader, true);
                        writer.Flush();
                        using (StreamWriter sw = new StreamWriter(file, false, Encoding.UTF8)) {
                            sw.WriteLine(Encoding.UTF8.GetString(ms.ToArray()));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads a cell value through reflection on public getter names. "FileName" calls
        /// `get_FileName` on the item. "Info.FileMajorPart" calls `get_Info` and then
        /// `get_FileMajorPart` on the runtime type of `item.Info`. An empty string is returned when
        /// a getter is missing, when `Info` is null, or when the first segment is anything but
        /// Info. Only one dot level works: "Info.a.b" looks for `get_a.b` and finds nothing.
        /// `string.Format` turns a null value into "" and a bool into "True" or "False".
        /// </summary>
        private string columData(string tag, FileData item)
        {
            Type t = item.GetType();
            int ix = tag.IndexOf('.');
            string name = (ix < 0) ? "get_" + tag : ("get_"+tag.Substring(0, ix));
            MethodInfo m = t.GetMethod(name);
            if(null == m){
                return string.Empty;
            }
            if(ix < 0){
                return string.Format("{0}", m.Invoke(item, null));
            } else {
                if("get_Info" != name || null == item.Info){
                    return string.Empty;
                }
                m = item.Info.GetType().GetMethod("get_" + tag.Substring(ix + 1));
                if (null == m){
                    return string.Empty;
                }
                return string.Format("{0}", m.Invoke(item.Info, null));
            }  
        }
        /// <summary>
        /// A new item on every read, so each menu that adds it has its own instance.
        /// </summary>
        private MenuItem SettingItem{
            get{
                MenuItem mii = new MenuItem();
                mii.Header = ControlLibrary.Properties.Resources.M_Config;
                mii.Click += Setting_Click;
                Image img = new Image();
                img.Source = this.FindResource("Confg") as BitmapImage;
                img.Width = img.Height = 16;
                mii.Icon = img;
                return mii;
            }
        }

        /// <summary>
        /// Finds the header under the mouse by hit-testing and walking up the visual tree. Its
        /// `Tag` is stored in the static `FileData.ColumKey`, which `SelectHead_Click` uses as the
        /// place to insert columns. The menu lists visible columns checked, in display order,
        /// followed by hidden columns unchecked, in master order. If no header is found, `ColumKey`
        /// is set empty and the menu is left as it was.
        /// </summary>
        private void ContextHead_Opened( object sender, RoutedEventArgs e )
        {
            ContextMenu temp = sender as ContextMenu;
            if(null == temp){
                return;
            }
            Point point = Mouse.GetPosition(this);
            HitTestResult result = VisualTreeHelper.HitTest(this, point);
            GridViewColumnHeader gcHead = GetVisualParent<GridViewColumnHeader>(result.VisualHit);
            FileData.ColumKey = (null != gcHead) ? gcHead.Tag as string : string.Empty;
            if(null == gcHead){
                return;
            }

            temp.Items.Clear();
            List<GridViewColumn> rest = new List<GridViewColumn>(_vColmn);
            foreach(GridViewColumn gc in _gridColumns){
                GridViewColumnHeader gch = gc.Header as GridViewColumnHeader;
                MenuItem mii = new MenuItem();
                mii.Header = gch.Content;
                mii.Tag = gch.Tag;
                mii.IsCheckable = true;
                mii.IsChecked = true;
                mii.Click += SelectHead_Click;
                temp.Items.Add(mii);
                // `Tag` is typed object here, so == compares references. It matches because both
                // sides are the `Tag` of the same header object, shared by `_vColmn` and
                // `_gridColumns`.
                rest.RemoveAll(x => ((GridViewColumnHeader)x.Header).Tag == gch.Tag);
            }
            foreach (GridViewColumn gc in rest){
                GridViewColumnHeader gch = gc.Header as GridViewColumnHeader;
                MenuItem mii = new MenuItem();
                mii.Header = gch.Content;
                mii.Tag = gch.Tag;
                mii.IsCheckable = true;
                mii.IsChecked = false;
                mii.Click += SelectHead_Click;
                temp.Items.Add(mii);
            }

            temp.Items.Add(this.SettingItem);
            gcHead.ContextMenu = temp;
        }
        /// <summary>
        /// WPF flips a checkable item's `IsChecked` before `Click`, so true means a hidden column
        /// was just checked. That column is inserted directly right of the header the menu was
        /// opened on: with FilePath, FileName visible, checking FileVersion from FilePath's menu
        /// gives FilePath, FileVersion, FileName. If `ColumKey` is not among the visible columns,
        /// nothing is inserted.
        /// </summary>
        private void SelectHead_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mii = sender as MenuItem;
            if(null == mii){
                return;
            }
            if(true == mii.IsChecked){
                int n = 0;
                foreach (GridViewColumn gc in _gridColumns){
                    GridViewColumnHeader gch = gc.Header as GridViewColumnHeader;
                    if (FileData.ColumKey == (string)gch.Tag){
                        foreach (GridViewColumn g in _vColmn){
                            gch = g.Header as GridViewColumnHeader;
                            if((string)mii.Tag == (string)gch.Tag){
                                _gridColumns.Insert(n+1, g);
                            }
                        }
                        return;
                    }
                    n++;
                }
            }else if(1 < _gridColumns.Count){
                // The last visible column stays, as in HeadListDlg. Hiding the sorted column
                // clears the sort and its arrow while the header still has its adorner layer.
                foreach (GridViewColumn gc in _gridColumns){
                    GridViewColumnHeader gch = gc.Header as GridViewColumnHeader;
                    if ((string)mii.Tag == (string)gch.Tag){
                        if(gch == _CurSortCol){
                            AdornerLayer.GetAdornerLayer(_CurSortCol).Remove(_CurAdorner);
                            listView.Items.SortDescriptions.Clear();
                            _CurSortCol = null;
                        }
                        _gridColumns.Remove(gc);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first ancestor of type T, or the object itself when it already is a T.
        /// Returns null when the walk reaches the root, or when the argument is not a
        /// `DependencyObject`.
        /// </summary>
        public static T GetVisualParent<T>(object childObject) where T : Visual
        {
            DependencyObject child = childObject as DependencyObject;
            while((child != null) && !(child is T)){
                child = VisualTreeHelper.GetParent(child);
            }
            return child as T;
        }

        /// <summary>
        /// The system-command messages let Windows carry out restore, move, size, minimize and
        /// maximize, just as the native system menu would.
        /// </summary>
        private void Restores_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, new IntPtr(Win32API.SC_RESTORE), IntPtr.Zero);
        }
        private void Move_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, new IntPtr(Win32API.SC_MOVE), IntPtr.Zero);
        }
        private void Size_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, new IntPtr(Win32API.SC_SIZE), IntPtr.Zero);
        }
        private void Minimum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, new IntPtr(Win32API.SC_MINIMIZE), IntPtr.Zero);
        }
        private void Maximum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, new IntPtr(Win32API.SC_MAXIMIZE), IntPtr.Zero);
        }
        /// <summary>
        /// Passes the negation of the item's check state as it stands inside `Click`.
        /// `ShowContextMenu` resets that check from whether `App.StartupFile` exists each time the
        /// menu opens.
        /// </summary>
        private void Startup_Click(object sender, RoutedEventArgs e)
        {
            MenuItem temp = sender as MenuItem;
            if (null != temp){
                App.StartupShortcut( !temp.IsChecked );
            }
        }
        /// <summary>
        /// The dialog's position is stored whether it is confirmed or cancelled. On OK the visible
        /// columns are rebuilt from the checked entries, in the dialog's order, matching `_vColmn`
        /// by `Tag`. If the sorted column is not among them, or no column was sorted, the sort
        /// description and `_CurSortCol` are cleared.
        /// </summary>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            HeadListDlg dlg = new HeadListDlg( this, _gridColumns, _vColmn, Properties.Settings.Default.HeadListDlg,false,true );
            if( false == dlg.ShowDialog()){
                Properties.Settings.Default.HeadListDlg = dlg.DlgPosition;
                return;
            }
            Properties.Settings.Default.HeadListDlg = dlg.DlgPosition;
            _gridColumns.Clear();
            bool b = true;
            string sortheader = _CurSortCol?.Tag as string;
            foreach (CheckedListBoxItem item in dlg.ListData.Items) {
                if(item.IsChecked){
                    string tag = item.ValueMember as string;
                    GridViewColumn col = Array.Find(_vColmn, x => (string)((GridViewColumnHeader)x.Header).Tag == tag);
                    _gridColumns.Add(col);
                    if(sortheader == tag){
                        b = false;
                    }
                }
            }
            if(b){
                listView.Items.SortDescriptions.Clear();
                _CurSortCol = null;
            }
        }
        private void Version_Click(object sender, RoutedEventArgs e)
        {
            App.AboutDlg(Handle);
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Returns one placement at the target's top-left corner, using the vertical axis; the
        /// popup and target sizes and the offset are not used.
        /// </summary>
        public CustomPopupPlacement[] placePopup( Size popupSize, Size targetSize, Point offset )
        {
            CustomPopupPlacement placement1 =
                new CustomPopupPlacement(new Point(0,0),
                    PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { placement1 };
        }
        /// <summary>
        /// Items are addressed by position. Item 0 is enabled only when maximized; items 1, 2 and 4
        /// only when not maximized; item 6 shows a check when the startup file exists. Items 3 and
        /// 5 are left untouched, and the menu opens with the window as its target.
        /// </summary>
        private void ShowContextMenu()
        {
            if(null == SystemMenu){
                return;
            }
            SystemMenu.PlacementTarget = this;
            bool isMaximum = (WindowState.Maximized == WindowState);
            MenuItem mi = SystemMenu.Items[0] as MenuItem;
            mi.IsEnabled = isMaximum;
            mi = SystemMenu.Items[1] as MenuItem;
            mi.IsEnabled = !isMaximum;
            mi = SystemMenu.Items[2] as MenuItem;
            mi.IsEnabled = !isMaximum;
            mi = SystemMenu.Items[4] as MenuItem;
            mi.IsEnabled = !isMaximum;
            mi = SystemMenu.Items[6] as MenuItem;
            if(null != mi){
                mi.IsCheckable = true;
                mi.IsChecked = File.Exists(App.StartupFile);
            }
            SystemMenu.IsOpen = true;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Alt+Space arrives as a system key, so `e.SystemKey` is checked rather than `e.Key`,
            // and the key is marked handled before the default handling runs.
            if (ModifierKeys.Alt == Keyboard.Modifiers && Key.Space == e.SystemKey)
            {
                ShowContextMenu();
                e.Handled = true;
            }else{
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Single-letter shortcuts. Ctrl+A selects all, and A with any other modifier state opens
        /// the add dialog. C acts only with Ctrl. S, D, U and V act whatever modifiers are held. B
        /// and T are left unhandled.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            switch(e.Key){
            case Key.A:
                if(ModifierKeys.Control == Keyboard.Modifiers){
                    allSelect_Click(null,null);
                }else{
                    btnAdd_Click(null,null);
                }
                e.Handled = true;
                return;
            case Key.C:
                if (ModifierKeys.Control == Keyboard.Modifiers){
                    clipCopy_Click(null,null);
                    e.Handled = true;
                }
                return;
            case Key.S:
                fileSave_Click(null,null);
                e.Handled = true;
                return;
            case Key.D:
                btnDel_Click(null,null);
                e.Handled = true;
                return;
            case Key.U:
                Update_Click(null,null);
                e.Handled = true;
                return;
            case Key.V:
                App.AboutDlg(Handle);
                e.Handled = true;
                return;
            case Key.B:
            case Key.T:
                break;
            }
        }

        /// <summary>
        /// Every message goes to `Win32API.SystemMenu` together with `ShowContextMenu` as a
        /// callback. When `_Theme` reports a theme change, the items are refreshed so the
        /// converter-bound cell colours are evaluated again. The return value is always zero.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Win32API.SystemMenu( ShowContextMenu, msg, wParam, ref handled);

            if( _Theme.CheckTheme( this, msg, lParam, false )){
                listView.Items.Refresh();
                handled = true;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// A .lnk entry is resolved to its target. A shortcut that cannot be read is reported and
        /// skipped, while a shortcut whose target is missing is reported but still added. Other
        /// paths are added without an existence check. Selection handling is paused during the
        /// adds, and one warning lists all reported paths.
        /// </summary>
        private void File_Drop( object sender, DragEventArgs e )
        {
            // D&D されたファイル一覧を取得
            string[] s = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (null == s){
                return;
            }
            string nonfile = string.Empty;
            listView.SelectionChanged -= listView_SelectionChanged;
            foreach( string filepath in s ){
                if(Path.GetExtension(filepath).ToLower().Equals(".lnk")){
                    ShortCut.Param prm = ShortCut.GetParameter(filepath);
                    if(null == prm){
                        nonfile += filepath+"\n";
                        continue;
                    }
                    if(!File.Exists(prm.targetPath)){
                        nonfile += prm.targetPath+"\n";
                    }
                    AddData(new FileData(prm.targetPath));
                } else {
                    AddData(new FileData( filepath ));
                }
            }
            listView.SelectionChanged += listView_SelectionChanged;
            Refresh();
            if(!string.IsNullOrEmpty(nonfile)){
                MsgBox.Show( this, nonfile + Properties.Resources.E_NotFound, Title, MessageBoxButton.OK, MessageBoxImage.Warning );
            }
        }

        /// <summary>
        /// Only file drops show the copy cursor; any other data is refused.
        /// </summary>
        private void File_DragOver(object sender, DragEventArgs e)
        {
            if(e.Data.GetDataPresent(DataFormats.FileDrop)){
                e.Effects = DragDropEffects.Copy;
            }else{
                e.Effects  = DragDropEffects.None;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Only enables deleting. Disabling happens in `UpdateCtrl`, so a selection that is not a
        /// `FileData`, or that was cleared, changes nothing here.
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(false == (listView.SelectedItem is FileData)){
                return;
            }
            del.IsEnabled = true;
            del.IsDisable = false;
        }
        private void listView_PreviewMouseWheel( object sender, MouseWheelEventArgs e )
        {
            // The wheel event is consumed only when `Libs.LVWheel` reports that it handled it.
            if(Libs.LVWheel(sender as ListView, e)){
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stretches the last visible column to fill the rest of the list width, minus 6, with a
        /// minimum of 140. With a list 800 wide and other columns of 120 + 120 + 40, the last
        /// column gets 800 − 280 − 6 = 514.
        /// </summary>
        private void listView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(null == _gridColumns){
                return;
            }
            double all = listView.ActualWidth;
            int n = 0;
            for(n = 0; n < _gridColumns.Count-1; n++){
                all -= _gridColumns[n].ActualWidth;
            }
            all -= 6;
            if(140 > all){
                all = 140;
            }
            _gridColumns[n].Width = all;
        }

        /// <summary>
        /// A new column starts ascending. Clicking the same column again goes ascending →
        /// descending → original → ascending, because `Orignal` falls through to the default.
        /// Original removes the arrow and the description but keeps `_CurSortCol`. Exceptions while
        /// sorting are swallowed, and the selection is scrolled back into view afterwards.
        /// </summary>
        private void listView_SortClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader gvc = e.OriginalSource as GridViewColumnHeader;
            // The filler header right of the last column has no Tag and so nothing to sort by.
            if( null == gvc || null == gvc.Tag ){
                return;
            }
            string header = gvc.Tag as string;
            try{
                // The previous arrow and description are removed first, even when the same column
                // is clicked, so at most one arrow and one sort description exist at a time.
                if(null != _CurSortCol){
                    if(null != _CurAdorner){
                        AdornerLayer.GetAdornerLayer(_CurSortCol).Remove(_CurAdorner);
                    }
                    listView.Items.SortDescriptions.Clear();
                }
                SortType nextSort = SortType.Ascending;
                if (gvc == _CurSortCol){
                    if (SortType.Ascending == _CurSortType){
                        nextSort = SortType.Descending;
                    }else if (SortType.Descending == _CurSortType){
                        nextSort = SortType.Orignal;
                    }
                }
                _CurSortCol = gvc;
                _CurSortType = nextSort;
                if (SortType.Orignal != nextSort){
                    ListSortDirection  dir = (SortType.Ascending == nextSort) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    _CurAdorner = new SortAdorner(_CurSortCol, dir);
                    AdornerLayer.GetAdornerLayer(_CurSortCol).Add(_CurAdorner);
                    listView.Items.SortDescriptions.Add( new SortDescription(header, dir));
                }
                listView.Items.Refresh();
            }catch{}
            if(null != listView.SelectedItem){
                listView.ScrollIntoView(listView.SelectedItem);
            }
        }
        /// <summary>
        /// True only when `key` equals the current sort column's `Tag` and the state is ascending
        /// or descending.
        /// </summary>
        public bool SortColumn(string key)
        {
            if(null == _CurSortCol){
                return false;
            }
            if(key != (string)_CurSortCol.Tag){
                return false;
            }
            if(SortType.Orignal == _CurSortType){
                return false;
            }
            return true;
        }
        /// <summary>
        /// Each chosen file goes through `AddData`, so a duplicate refreshes the existing entry.
        /// Exceptions from the dialog or the adds are swallowed without a message.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            try{
                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
                ofd.Filter = Properties.Resources.M_FileEXT;
                ofd.Title = Properties.Resources.M_FileRead;
                ofd.Multiselect = true;
                if(false == ofd.ShowDialog()){
                    return;
                }
                listView.SelectionChanged -= listView_SelectionChanged;
                foreach(String fname in ofd.FileNames ){
                    AddData(new FileData(fname));
                }
                listView.SelectionChanged += listView_SelectionChanged;
                Refresh();
            }catch(Exception){
            }
        }
        /// <summary>
        /// Paths are compared case-insensitively. On a match the existing entry is refreshed with
        /// `Update("")` and selected, and the new `FileData` is dropped. Both paths mark the list
        /// as changed for saving on close.
        /// </summary>
        private void AddData(FileData data)
        {
            foreach(FileData d in App.FileList){
                if (d.FilePathName.Equals(data.FilePathName, StringComparison.OrdinalIgnoreCase)) {
                    d.Update("");
                    listView.SelectedItem = d;
                    FileDataUpdate = true;
                    return;
                }
            }
            App.FileList.Add(data);
            listView.SelectedItem = data;
            FileDataUpdate = true;
        }
        /// <summary>
        /// Updates the buttons, scrolls to the last selected item and redraws the rows, in that
        /// order.
        /// </summary>
        private void Refresh()
        {
            UpdateCtrl();
            listView.ScrollIntoView(listView.SelectedItem);
            listView.Items.Refresh();
        }
        /// <summary>
        /// The selection is copied into an array first, because removing items from `App.FileList`
        /// changes `SelectedItems` while it is being enumerated.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            if(null == listView.SelectedItem){
                return;
            }
            FileData[] ff = new FileData[listView.SelectedItems.Count];
            listView.SelectedItems.CopyTo(ff, 0);
            foreach(FileData d in ff){
                if(null != d){
                    int n = App.FileList.IndexOf(d);
                    if (0 <= n){
                        App.FileList.RemoveAt(n);
                        FileDataUpdate = true;
                    } 
                }
            }
            UpdateCtrl();

        }
        /// <summary>
        /// Refreshes each selected `FileData` in place, redraws the rows, then reselects the same
        /// objects with the selection handler detached, so the selection survives `Items.Refresh`.
        /// </summary>
        private void Update_Click(object sender, RoutedEventArgs e)
        {
            if(null == listView.SelectedItem){
                return;
            }
            List<object> a = new List<object>();
            foreach(object o in listView.SelectedItems){
                FileData d = o as FileData;
                if(null != d){
                    int n = App.FileList.IndexOf(d);
                    if (0 <= n){
                        App.FileList[n].Update( "" );
                        FileDataUpdate = true;
                    } 
                }
                a.Add(o);
            }
            listView.Items.Refresh();
            listView.SelectionChanged -= listView_SelectionChanged;
            listView.SelectedItems.Clear();
            foreach(object o in a){
                listView.SelectedItems.Add(o);
            }
            listView.SelectionChanged += listView_SelectionChanged;
        }
        /// <summary>
        /// Closing raises the `Closing` handler, which saves the settings.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Builds a column from one `HeadData`. The header carries the `Bind` path as its `Tag`,
        /// the shared "popHead" menu and a default height of 26. The cell template is a Grid with a
        /// `TextBlock` inside it.
        /// </summary>
        private GridViewColumn SetColumHead(HeadData data, int height = 26)
        {
            GridViewColumn gc = new GridViewColumn();
            gc.Width = data.Width;
            GridViewColumnHeader gh = new GridViewColumnHeader();
            gh.Tag = data.Bind;
            gh.Content = data.Content;
            gh.Height = height;
            gh.ContextMenu = this.FindResource("popHead") as ContextMenu;
            // A `Binding` without a path binds to the row's `FileData` itself, which `_ColmColor`
            // turns into a background using the `Bind` path as its parameter.
            Binding binColor = new Binding();
            binColor.Converter = _ColmColor;
            binColor.ConverterParameter = data.Bind;

            FrameworkElementFactory feFactory = new FrameworkElementFactory(typeof(Grid));
            feFactory.SetBinding(Panel.BackgroundProperty, binColor);

            // The negative margin extends the grid beyond the cell's own bounds, so its background
            // fills the cell.
            feFactory.SetValue(Panel.MarginProperty, new Thickness(-3, -13, -8, -12));

            FrameworkElementFactory feTextBlk = new FrameworkElementFactory(typeof(TextBlock));
            Binding t = new Binding(data.Bind);
            // The tooltip shows the `DiffTip` property when one is given; otherwise it repeats the
            // cell text.
            if(!string.IsNullOrEmpty(data.DiffTip)){
                Binding tip = new Binding(data.DiffTip);
                feTextBlk.SetBinding(FrameworkElement.ToolTipProperty, tip);
            } else {
                feTextBlk.SetBinding(FrameworkElement.ToolTipProperty, t);
            }
            feTextBlk.SetBinding(TextBlock.TextProperty, t);
            // Only columns with a `Diff` path bind the text colour; the others keep the default
            // foreground.
            if(!string.IsNullOrEmpty(data.Diff)){
                Binding b = new Binding(data.Diff);
                feTextBlk.SetBinding(TextBlock.ForegroundProperty, b);
            }
            feTextBlk.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            feTextBlk.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            feTextBlk.SetValue(MarginProperty, new Thickness(6, 0, 7, 0));

            feFactory.AppendChild(feTextBlk);

            DataTemplate cT = new DataTemplate();
            cT.VisualTree = feFactory;

            gc.CellTemplate = cT;

            gc.Header = gh;
            return gc;
        }
    }
}
