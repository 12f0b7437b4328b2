using System;
using System.Globalization;
using System.Windows.Data;

namespace Zenvavan.Meltaria.Tools.Busbar.View
{
    /// <summary>
    /// Checks a radio button when the bound enum holds the member given as the parameter, and
    /// sets that member when the button is checked.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? parameter : Binding.DoNothing;
        }
    }
}
