/*
 * Builds the template for one target row in a list. Each time the template is instantiated, the
 * factory lambda creates a new ViewCell holding a one-row, three-column grid: a cached image, a
 * stack of description and statistic labels, and a large bold remaining value. Every piece of
 * content comes from bindings to property names given as strings. Those names resolve against the
 * cell's BindingContext, so the bound item must expose them.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using Microcharts;
using SkiaSharp;

using ZaldeTra.Components;
using Microcharts.Forms;
using ZaldeTra.Resources;
using FFImageLoading.Forms;

namespace ZaldeTra.Forms
{
    public partial class GpsPage : ContentPage
    {
        /// <summary>
        /// Static, so it reads nothing from the page instance and one template can serve any list.
        /// </summary>
        private static DataTemplate CreateTargetTemplate()
        {
            // The lambda runs for each cell the list creates, so no view object is shared between
            // rows.
            return new DataTemplate(() =>
            {
                // The 45 column fits the 44-unit image, and the star column gets what remains
                // after padding, spacing and the fixed 100 column. For example, a 220-wide cell
                // leaves 220 - 10 padding - 45 - 100 - 10 spacing = 55 for the details.
                var grid = new Grid
                {
                    Padding = new Thickness(5),
                    ColumnSpacing = 5,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(45) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(100) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                // DownsampleToViewSize decodes the image at the requested 44x44 size instead of at
                // full resolution.
                var image = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 44,
                    HeightRequest = 44,
                    DownsampleToViewSize = true
                };
                image.SetBinding(CachedImage.SourceProperty, "ImageUri");
                Grid.SetColumn(image, 0);
                grid.Children.Add(image);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(0)
                };
                // The column is set here, but the stack is added to the grid only after both stat
                // rows are filled in.
                Grid.SetColumn(details, 1);

                var description = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                description.SetBinding(Label.TextProperty, "Description");
                details.Children.Add(description);

                var scoreRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0)
                };
                // Both stat rows bind visibility to the same HasStats flag, so they show or hide
                // together while the description stays visible.
                scoreRow.SetBinding(VisualElement.IsVisibleProperty, "HasStats");

                var attempts = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End
                };
                attempts.SetBinding(Label.TextProperty, "AttemptsDisplay");
                scoreRow.Children.Add(attempts);

                // The empty expanding label acts as a spacer that pushes the average score to the
                // right edge.
                scoreRow.Children.Add(new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0)
                });

                var avgScore = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End
                };
                avgScore.SetBinding(Label.TextProperty, "AvgScoreDisplay");
                scoreRow.Children.Add(avgScore);

                details.Children.Add(scoreRow);

                var greenRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0)
                };
                greenRow.SetBinding(VisualElement.IsVisibleProperty, "HasStats");

                var greensHit = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                greensHit.SetBinding(Label.TextProperty, "GreensHitDisplay");
                greenRow.Children.Add(greensHit);

                // This spacer right-aligns the first-putt average under the score average.
                greenRow.Children.Add(new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0)
                });

                var avgFirstPutt = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start
                };
                avgFirstPutt.SetBinding(Label.TextProperty, "Avg1stPuttDisplay");
                greenRow.Children.Add(avgFirstPutt);

                details.Children.Add(greenRow);
                grid.Children.Add(details);

                // The negative top and bottom margins of 8 keep the 38-point text from adding that
                // much to the auto-height row. NoWrap holds the value on one line inside the
                // 100-wide column.
                var remaining = new Label
                {
                    FontSize = 38,
                    FontAttributes = FontAttributes.Bold,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0, -8, 10, -8),
                    HorizontalTextAlignment = TextAlignment.End,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                remaining.SetBinding(Label.TextProperty, "RemainingDisplay");
                Grid.SetColumn(remaining, 2);
                grid.Children.Add(remaining);

                // A list needs a Cell, so the grid is wrapped in a ViewCell.
                return new ViewCell { View = grid };
            });
        }
    }
}
