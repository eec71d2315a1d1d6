/*
 * Builds in code the row view for one club in a list: a four-column grid with a drive radio
 * option, a 48-unit club image, a description and manufacturer text stack, and an approach radio
 * option, with a thin separator underneath. Every displayed value comes from a binding on the
 * row's binding context, and styles and templates are resolved through FindResource.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace ZaldeTra.Forms {
    public partial class EditScoreHolePage : ContentPage {
        /// <summary>
        /// Returns a new grid on each call, so each row gets its own controls. The fixed 60, 50 and
        /// 60 widths leave the star column to absorb the remaining width for the text.
        /// </summary>
        private View LoadClubTemplate() {
            var grid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = 60 },
                    new ColumnDefinition { Width = 50 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 60 }
                },
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 5 }
                },
                ColumnSpacing = 5,
                RowSpacing = 3
            };

            var separator = new BoxView {
                BackgroundColor = (Color)FindResource("BoxBorderColor"),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End
            };
            // The separator sits alone in the 5-unit second row and spans all four columns; End
            // alignment pins the 1-unit line to the bottom of that row.
            Grid.SetColumn(separator, 0);
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 4);
            grid.Children.Add(separator);

            // The two options use different group names, so choosing drive and choosing approach
            // are separate groups.
            var driveOption = new RadioButton {
                HorizontalOptions = LayoutOptions.Center,
                GroupName = "Drive",
                ControlTemplate = (ControlTemplate)FindResource("RadioButtonListOption")
            };
            driveOption.SetBinding(VisualElement.IsVisibleProperty, "ShowDriveClub");
            driveOption.SetBinding(RadioButton.IsCheckedProperty, "IsDrive");
            Grid.SetColumn(driveOption, 0);
            grid.Children.Add(driveOption);

            // DownsampleToViewSize decodes the image at the 48 by 48 requested size rather than at
            // its full source size.
            var clubImage = new CachedImage {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 48,
                HeightRequest = 48,
                DownsampleToViewSize = true
            };
            clubImage.SetBinding(CachedImage.SourceProperty, "ImageUri");
            Grid.SetColumn(clubImage, 1);
            grid.Children.Add(clubImage);

            var textStack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The stack takes row 0 by default, and it is added to the grid only after both labels
            // are filled in.
            Grid.SetColumn(textStack, 2);

            var descriptionLabel = new Label {
                Style = (Style)FindResource("ListViewTitle")
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            textStack.Children.Add(descriptionLabel);

            var manufacturerLabel = new Label {
                Style = (Style)FindResource("ListViewSubtitle")
            };
            manufacturerLabel.SetBinding(Label.TextProperty, "Manufacturer");
            textStack.Children.Add(manufacturerLabel);

            grid.Children.Add(textStack);

            var approachOption = new RadioButton {
                HorizontalOptions = LayoutOptions.Center,
                GroupName = "Approach",
                ControlTemplate = (ControlTemplate)FindResource("RadioButtonListOption")
            };
            approachOption.SetBinding(VisualElement.IsVisibleProperty, "ShowApproachClub");
            approachOption.SetBinding(RadioButton.IsCheckedProperty, "IsApproach");
            Grid.SetColumn(approachOption, 3);
            grid.Children.Add(approachOption);

            return grid;
        }

        private object FindResource(string key) {
            // Page-level resources are checked first, so a key defined on the page overrides the
            // application's entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }

            // If neither dictionary holds the key, this indexer throws instead of returning null.
            return Application.Current.Resources[key];
        }
    }
}
