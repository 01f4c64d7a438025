using System;
using System.Windows;
using System.Windows.Data;

namespace DilGui.View
{
    // bool value converter that invert. For the command button it will help with the run 
    // and cancel button so that we do not need to write another command button just for 
    // the cancel button.
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InvertBoolConverter : IValueConverter
    {
        /// <summary>
        /// Unboxes without checking. A null value throws NullReferenceException and a non-bool
        /// throws InvalidCastException. Both directions invert, so a two-way binding round-trips.
        /// </summary>
        public object Convert(object value, Type targetType,
            object paramter, System.Globalization.CultureInfo culture)
        {
            bool boolValue = (bool)value;
            return !boolValue;
        }

        public object ConvertBack(object value, Type targetType,
            object paramter, System.Globalization.CultureInfo culture)
        {
            bool boolValue = (bool)value;
            return !boolValue;
        }
    }
}
