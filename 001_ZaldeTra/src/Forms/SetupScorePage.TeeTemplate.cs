/*
 * Builds the row template for the score setup page's tee list and looks up styling resources for
 * it. Each row is a two-column grid with a radio button bound to IsSelected on the left, a colored
 * font icon and a description on the right, and a separator line across the bottom. Tapping the
 * row and toggling the radio both go to the page's tee handlers.
 */
using ZaldeTra.Models;
using Microcharts;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
	public partial class SetupScorePage : ContentPage
	{
		private DataTemplate CreateTeeTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(50) },
						new ColumnDefinition { Width = GridLength.Star }
					}
				};

				var tapGesture = new TapGestureRecognizer();
				// Binding the parameter to "." passes the row's whole bound item to the tap
				// handler.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				tapGesture.Tapped += TeeGestureRecognizer_Tapped;
				grid.GestureRecognizers.Add(tapGesture);

				var separator = new BoxView
				{
					BackgroundColor = (Color)GetResource("BoxBorderColor"),
					HeightRequest = 1d,
					VerticalOptions = LayoutOptions.EndAndExpand
				};
				Grid.SetColumn(separator, 0);
				Grid.SetRow(separator, 0);
				// The separator spans both columns and uses EndAndExpand, so the line runs along
				// the bottom of the full row.
				Grid.SetColumnSpan(separator, 2);
				grid.Children.Add(separator);

				var radioButton = new RadioButton
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				radioButton.SetBinding(RadioButton.IsCheckedProperty, "IsSelected");
				Grid.SetColumn(radioButton, 0);
				radioButton.CheckedChanged += TeeRadioButton_CheckedChanged;
				// The cast throws if the key is missing or holds something other than a
				// ControlTemplate.
				radioButton.ControlTemplate = (ControlTemplate)GetResource("RadioButtonListOption");
				grid.Children.Add(radioButton);

				var stack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0d, 10d, 0d, 15d)
				};
				Grid.SetColumn(stack, 1);

				var teeImage = new Image { HorizontalOptions = LayoutOptions.Start };
				var teeIcon = new FontImageSource
				{
					FontFamily = "FA",
					Glyph = "\uF450",
					Size = 24d
				};
				// The icon color comes from each item's TeeColor, so every row shows its own tee
				// color.
				teeIcon.SetBinding(FontImageSource.ColorProperty, "TeeColor");
				teeImage.Source = teeIcon;
				stack.Children.Add(teeImage);

				var descriptionLabel = new Label();
				descriptionLabel.SetBinding(Label.TextProperty, "Description");
				descriptionLabel.FontSize = 18d;
				descriptionLabel.HorizontalTextAlignment = TextAlignment.Start;
				descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
				descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
				stack.Children.Add(descriptionLabel);

				grid.Children.Add(stack);
				return grid;
			});
		}

		private object GetResource(string key)
		{
			// Keys in the page's own resources win over the application's. If neither has the key,
			// the application indexer throws KeyNotFoundException.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
