/*
 * Builds the row layouts for a course list, in two variants that each return a ViewCell whose grid
 * holds a 48-unit portrait column and a details stack of name, location and a red closed notice.
 * The second variant adds a right-hand distance column. Every visible value comes from a binding
 * by property name against the row's binding context, so the data object must expose those
 * property names. Label styles are resolved through FindStyle, which looks in the page's resources
 * before the application's.
 */
using FFImageLoading.Forms;
using ZaldeTra.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    public partial class FindCoursePage : ContentPage
    {
        private DataTemplate CreateCourseItemTemplate()
        {
            // The factory runs once for each cell the list creates, so every row gets its own grid
            // and labels and nothing is shared between rows.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 5,
                    Padding = new Thickness(5)
                };
                // The fixed 48 column matches the 48x48 image, and the star column takes the rest:
                // on a 360-wide row, 360 - 10 padding - 48 - 5 spacing leaves 297 for details.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(48) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var portrait = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 48,
                    HeightRequest = 48,
                    DownsampleToViewSize = true
                };
                // Bindings resolve against the row's data item, and a missing property leaves the
                // target at its default without throwing.
                portrait.SetBinding(CachedImage.SourceProperty, "CoursePortraitUri");
                Grid.SetColumn(portrait, 0);
                grid.Children.Add(portrait);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(details, 1);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "CourseName");
                nameLabel.Style = FindStyle("ListViewTitle");
                details.Children.Add(nameLabel);

                var locationLabel = new Label();
                locationLabel.SetBinding(Label.TextProperty, "CourseLocation");
                locationLabel.Style = FindStyle("ListViewSubtitle");
                details.Children.Add(locationLabel);

                // The notice is always in the stack, and its IsVisible binding hides it for open
                // courses; the -4 top margin pulls it up toward the location line.
                var closedLabel = new Label
                {
                    Text = Language.permanently_closed,
                    TextColor = Color.Red,
                    FontSize = 16,
                    Margin = new Thickness(0, -4, 0, 0)
                };
                closedLabel.SetBinding(VisualElement.IsVisibleProperty, "PermanentlyClosed");
                details.Children.Add(closedLabel);

                grid.Children.Add(details);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Page resources win over application resources with the same key, and a null page
        /// dictionary falls straight through to the application.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            // A missing key has no further fallback, and a value that is not a Style fails the
            // cast.
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Each read of this property wraps the CreateCourseCell method in a new template, and that
        /// method then runs once per created cell.
        /// </summary>
        internal DataTemplate CourseItemTemplate => new DataTemplate(CreateCourseCell);

        private object CreateCourseCell()
        {
            // The 72 column reserves room for the distance: on a 360-wide row, 350 - 48 - 72 - 10
            // spacing leaves 220 for details.
            var grid = new Grid
            {
                ColumnSpacing = 5,
                Padding = new Thickness(5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(48) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(72) }
                }
            };

            var portraitImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 48,
                HeightRequest = 48,
                DownsampleToViewSize = true
            };
            portraitImage.SetBinding(CachedImage.SourceProperty, "CoursePortraitUri");
            Grid.SetColumn(portraitImage, 0);
            grid.Children.Add(portraitImage);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(detailsLayout, 1);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "CourseName");
            nameLabel.Style = FindStyle("ListViewTitle");
            detailsLayout.Children.Add(nameLabel);

            var locationLabel = new Label();
            locationLabel.SetBinding(Label.TextProperty, "CourseLocation");
            locationLabel.Style = FindStyle("ListViewSubtitle");
            detailsLayout.Children.Add(locationLabel);

            // Unlike the other variant, this notice has no negative margin, so it sits at the
            // stack's normal spacing.
            var closedLabel = new Label
            {
                Text = ZaldeTra.Resources.Language.permanently_closed,
                TextColor = Color.Red,
                FontSize = 16
            };
            closedLabel.SetBinding(VisualElement.IsVisibleProperty, "PermanentlyClosed");
            detailsLayout.Children.Add(closedLabel);

            grid.Children.Add(detailsLayout);

            var distanceLabel = new Label
            {
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.End
            };
            // DistanceDisplay is shown as given, so any formatting or units must already be in the
            // bound string; end alignment keeps it flush right in its column.
            distanceLabel.SetBinding(Label.TextProperty, "DistanceDisplay");
            Grid.SetColumn(distanceLabel, 2);
            grid.Children.Add(distanceLabel);

            return new ViewCell { View = grid };
        }
    }
}
