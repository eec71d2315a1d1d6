/*
 * Alternates row colours in a ListView passed as the converter parameter. It finds the bound
 * item's position in ItemsSource by reference and returns white for even positions and blue for
 * odd ones.
 */
using System;
using System.Globalization;
using Xamarin.Forms;


namespace ZaldeTra.Components
{
	public class BackgroundConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int pos = 0;
			foreach (object item in (parameter as ListView).ItemsSource)
			{
				if (item != value)
				{
					pos++;
				}
				else
				{

					return (pos % 2 == 0) ? Color.White : Color.Blue;
				}
			}
			// Reached when the item is not found in ItemsSource.
			throw new InvalidOperationException("invalid parameters provided");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
