/*
 * Returns true when the enum value differs from the converter parameter; converting false back
 * yields that parameter, and any other input leaves the source unchanged.
 */
using System;
using System.Windows.Data;

namespace CalroVex.VelroLio.Converters
{
 class EnumToBooleanFalseConverter : IValueConverter
 {
  public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
   return ((Enum)value).CompareTo((Enum)parameter) != 0;
  }

  public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
  {
   return value.Equals(false) ? parameter : Binding.DoNothing;
  }
 }
}
