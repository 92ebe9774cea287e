/*
 * Formats a numeric consumption value as text ending in " Km/L", truncating (not rounding) to the
 * number of decimal places given by the binding parameter; converting back returns the value
 * unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class ConsumoResumoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var consumo = System.Convert.ToDecimal(value);

            var parametro = System.Convert.ToInt16(parameter);

            // Parameter 2 gives 100: for 12.349, 1234.9 floors to 1234, and 1234 / 100 yields
            // "12.34 Km/L".
            var multiplicadorPorPotenciaDeCem = (decimal)Math.Pow(10, parametro);

            var potencializado = Math.Floor(consumo * multiplicadorPorPotenciaDeCem);

            return $"{(Math.Floor(Math.Round(potencializado, parametro)) / multiplicadorPorPotenciaDeCem)} Km/L";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
