/*
 * Passes image sources through unchanged on Android. On other platforms it rewraps a URI image
 * source as a stream source that downloads the bytes with WebClient. Any exception, such as a
 * source that has no URI, makes Convert return null.
 */
using System;
using System.IO;
using System.Net;
using System.Globalization;
using Xamarin.Forms;

namespace ZaldeTra.Components
{
	class Converters
	{
		public Converters()
		{



		}
	}

	public class SourceConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				if (Device.RuntimePlatform == "Android")
				{
					return value;
				}
				if (value != null)
				{
					var newImageSource = (ImageSource)value;
					Console.WriteLine("Uri is " + newImageSource.GetValue(UriImageSource.UriProperty).ToString());

					return ImageSource.FromStream(() =>
					{

						// The download runs when the image loader invokes this factory, not during
						// Convert.
						return new MemoryStream(new WebClient().DownloadData(newImageSource.GetValue(UriImageSource.UriProperty).ToString()));
					});
				}
			}
			catch
			{

			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
