/*
 * String parsing helpers that return 0 when parsing fails, plus a nested XAML markup extension
 * that loads an image embedded in this assembly by its resource name.
 */
namespace ZaldeTra.Components
{
	using System;
	using System.Reflection;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public static class Extensions
	{
		public static double ToDouble(this string value)
		{
			double result = 0;
			// TryParse leaves result at 0 on failure, so "abc" or null gives 0; parsing follows
			// the current culture.
			double.TryParse(value, out result);
			return result;
		}

		public static int ToInt32(this string value)
		{
			int result = 0;
			int.TryParse(value, out result);
			return result;
		}

		/// <summary>
		/// A markup extension to access embedded resource files.
		/// </summary>
		[ContentProperty(nameof(Source))]
		public class ImageResourceExtension : IMarkupExtension
		{
			public string Source { get; set; }

			public object ProvideValue(IServiceProvider serviceProvider)
			{
				// A null Source yields null rather than an image.
				if (this.Source == null)
				{
					return null;
				}

				return ImageSource.FromResource(this.Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
			}
		}
	}
}
