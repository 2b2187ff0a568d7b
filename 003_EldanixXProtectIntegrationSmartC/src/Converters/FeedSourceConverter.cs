using System;
using System.Globalization;
using System.Windows.Data;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.Converters
{
    internal class FeedSourceConverter : IMultiValueConverter
    {
        /// <summary>
        ///     Converts source values to a value for the binding target in order to preview the pictures.
        /// </summary>
        /// <returns>
        ///     A converted value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object originalSource = values[0];
            object previewSource = values[1];
            var useOriginalSource = (bool)values[2];

            if (!useOriginalSource)
            {
                return previewSource;
            }

            return originalSource;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
