/*
 * Checks whether a sufficiently recent Excel can be started through COM, and validates Excel-style
 * cell references such as "B2" or "B2:D5". Column letters become numbers through ToColumnNumber,
 * which GetCellArea uses to make sure a range runs top-left to bottom-right. The areaCheck
 * overloads split a range text and pass it to GetCellArea. All the methods are static and keep no
 * shared state.
 */
namespace Extraction
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;

    public static class ExcelUtil
    {
        /// <summary>
        /// Minimum Excel version accepted by Available.
        /// </summary>
        private const string EXCEL_VERSION = "14.0";

        /// <summary>
        /// Any failure reads as not available, and the Version text is compared as a version number.
        /// </summary>
        public static bool Available()
        {
            // Returns null when no COM class is registered under this ProgID, so no instance is
            // attempted.
            Type t = Type.GetTypeFromProgID("Excel.Application");
            if (t == null)
            {
                return false;
            }

            object Excel = null;
            try {
                Excel = Activator.CreateInstance(t);
                if (Excel == null)
                {
                    return false;
                }

                // Reads the Version property late-bound through reflection, so no Excel interop
                // assembly is needed.
                string sVersion = Excel.GetType().InvokeMember("Version", System.Reflection.BindingFlags.GetProperty, null, Excel, null).ToString();
                // For example, "12.0" compares below "14.0" and gives false, while "14.0" or
                // "16.0" passes.
                if (0 > new Version(sVersion).CompareTo(new Version(EXCEL_VERSION)))
                {
                    return false;
                }
            } catch(Exception){
                return false;
            } finally {
                if (Excel != null)
                {
                    // Runs on every exit path, including the early returns, so the started COM
                    // object is released even when the check fails.
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(Excel);
                }
            }

            return true;
        }

        /// <summary>
        /// Treats the letters as a base-26 number with A=1 rather than 0, read from the rightmost
        /// letter. For example, "AB" gives 2*1 + 1*26 = 28.
        /// </summary>
        public static int ToColumnNumber(string column)
        {
            column = column.ToUpper();

            double sum = 0;
            for (int i = 0; i < column.Length; i++)
            {
                var idx = column.Length - i - 1;
                // 'A' is code 65, so subtracting 64 maps A..Z to 1..26 after the upper-casing
                // above.
                int pow = Convert.ToChar(column[idx]) - 64;
                sum += pow * Math.Pow(26, i);
            }

            // The sum is kept in a double, so a very long column text can be compared against the
            // int limit before it is converted.
            if (sum > Int32.MaxValue)
            {
                throw new ArgumentOutOfRangeException("列の最大(FXSHRXW)を超えました");
            }

            return Convert.ToInt32(sum);
        }

        public static bool areaCheck(string area)
        {
            // Only the first ':' splits the text, so "A1:C3" becomes "A1" and "C3"; text without a
            // colon is checked as a single cell.
            var split = area.IndexOf(':');
            if (0 > split)
            {
                return areaCheck(area, "");
            }

            string cell1 = area.Substring(0, split);
            string cell2 = area.Substring( split+1);
            return areaCheck(cell1, cell2);
        }

        public static bool areaCheck(string cell1, string cell2)
        {
            string cellW, cellH;
            // The computed range strings are discarded; only the success flag is used.
            return GetCellArea(cell1, cell2, out cellW, out cellH);
        }

        #region Cell② (正規表現)
        public static bool GetCellArea(string cell1, string cell2, out string cellW, out string cellH)
        {
            cellW = "";
            cellH = "";
            try {
                Regex rg = new Regex(@"([a-zA-Z]+)(\d+)");
                Match m1 = rg.Match(cell1);
                string w1 = m1.Groups[1].Value;
                string h1 = m1.Groups[2].Value;
                int h1_v;
                // Row numbers start at 1, as in IsCellString.
                if (!int.TryParse(h1, out h1_v) || 1 > h1_v)
                {
                    return false;
                }

                // With an empty second cell only the first cell is validated, and cellW and cellH
                // stay empty.
                if ("" != cell2) { 
                    var m2 = rg.Match(cell2);
                    string w2 = m2.Groups[1].Value;
                    string h2 = m2.Groups[2].Value;
                    int h2_v;
                    if (!int.TryParse(h2, out h2_v))
                    {
                        return false;
                    }

                    var wn1 = ToColumnNumber(w1);
                    var wn2 = ToColumnNumber(w2);
                    // The second cell must be at or to the right of, and at or below, the first.
                    if (wn2 < wn1 || h2_v < h1_v)
                    {
                        return false;
                    }

                    // For "B2" and "D5", cellW is "B2:D2" (the top row) and cellH is "B2:B5" (the
                    // left column).
                    cellW = cell1+":"+w2+h1;
                    cellH = cell1+":"+w1+h2;
                }
            } catch{
                return false;
            }

            return true;
        }
        #endregion

        #region Cell (文字列パーズ)
        /// <summary>
        /// Cellの文字列の簡易的な check like '[a-zA-Z]+[0-9]+'
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        public static bool IsCellString(string cell)
        {
            try {
                Regex rg = new Regex(@"([a-zA-Z]+)(\d+)");
                Match m1 = rg.Match(cell);
                string w1 = m1.Groups[1].Value;
                string h1 = m1.Groups[2].Value;
                // The regex can match inside the text, so this requires the letters to begin it
                // and the digits to end it; "1A1" matches "A1" but fails here.
                if (!cell.StartsWith(w1) || !cell.EndsWith(h1))
                {
                    return false;
                }
                int h1_v;
                if (!int.TryParse(h1, out h1_v))
                {
                    return false;
                }
                return (0 < h1_v);
            } catch
            {
            }
            return false;
        }
        #endregion

        /// <summary>
        /// アルファベットのみの簡易chech
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsAlphabetString(string s)
        {
            if (String.IsNullOrEmpty(s)) { return false; }
            foreach (char c in s)
            {
                // Char.IsLetter accepts any Unicode letter, not only A–Z.
                if (false == Char.IsLetter(c)) { 
                    return false;
                }
            }
            return true;
        }
    }
}
