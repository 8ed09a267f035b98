// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel), which the package
// registry does not serve. It holds only the types and members that MainWindow.excelConvert calls,
// so the program builds; it does not talk to Excel. Excel is a host program and is not rebuilt here:
// on Windows with Office, reference Excel's own interop assembly in its place.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3,
    }

    public interface Application
    {
        Workbooks Workbooks { get; }
        bool DisplayAlerts { get; set; }
        bool Visible { get; set; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Add(object Template);
    }

    public interface Workbook
    {
        Sheets Sheets { get; }
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout,
            object Local);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Sheets
    {
        Worksheet this[object Index] { get; }
    }

    public interface Worksheet
    {
        Range Cells { get; }
        void Select(object Replace);
        Range Range(object Cell1);
    }

    public interface Range
    {
        object this[object RowIndex, object ColumnIndex] { get; }
        Range Columns { get; }
        object AutoFit();
    }
}
