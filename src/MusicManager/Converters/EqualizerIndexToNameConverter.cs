/*
 * Maps an equalizer preset index to its name for display and maps a name back to its index. A
 * missing name list, null or DBNull gives an empty string. For ["Normal", "Pop", "Rock"], 2 shows
 * "Rock" and 3 shows "".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Kies.Plugin.MusicManager.Converters
{
    /// <summary>
    /// Shows an equalizer preset index as its name from EqualizerNameList; an index outside the
    /// list gives an empty string.
    /// </summary>
    public class EqualizerIndexToNameConverter : IValueConverter
    {
        public List<string> EqualizerNameList { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DBNull.Value || EqualizerNameList == null)
            {
                return string.Empty;
            }
            // ToInt32 accepts any convertible value, so the string "2" or the double 2.0 both give
            // index 2.
            int index = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            if (index < 0 || index >= EqualizerNameList.Count)
            {
                return string.Empty;
            }
            return EqualizerNameList[index];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A name not in the list, or a missing list, converts back to -1.
            return EqualizerNameList == null ? -1 : EqualizerNameList.IndexOf(value as string);
        }
    }
}
