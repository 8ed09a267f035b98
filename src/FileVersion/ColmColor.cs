/*
 * Turns a column name, given as the converter parameter, into a background brush: translucent
 * light gray when the main window's SortColumn returns true, otherwise transparent.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace FileVersion
{
    public class ColmColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string StrCol = (string)parameter;

            // Alpha 111 of 255 is roughly 44% opacity. The main window must be a MainWindow, or
            // the cast yields null and this throws.
            Color col = ((Application.Current.MainWindow as MainWindow).SortColumn(StrCol)) ? Color.FromArgb(111, 224, 224, 224) : Colors.Transparent;

            return new SolidColorBrush(col);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter only.
            throw new NotSupportedException();
        }
    }
}
