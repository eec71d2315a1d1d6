/*
 * Rounds double ratings to one decimal place with midpoints away from zero and returns a decimal,
 * so 4.25 becomes 4.3. Convert rounds only values of at least 1.0 and ConvertBack any value above
 * zero; all other values pass through unchanged.
 */
using System;
using Xamarin.Forms;
using ZaldeTra.Components;
using System.Globalization;

namespace ZaldeTra.Components
{

	public class CourseRatingConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is double)
			{
				var rating = (double)value;
				if (rating >= 1.0)
					return Decimal.Round((decimal)rating, 1, MidpointRounding.AwayFromZero);
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is double)
			{
				var rating = (double)value;
				if (rating > 0.0)
					return Decimal.Round((decimal)rating, 1, MidpointRounding.AwayFromZero);
			}
			return value;
		}
	}
}
