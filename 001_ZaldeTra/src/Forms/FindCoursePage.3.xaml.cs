using FFImageLoading.Forms;
using ZaldeTra.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindCoursePage : ContentPage
    {
        private DataTemplate CreateCourseItemTemplate()
        {
            // The factory runs once per cell the list creates, so every row gets its own grid and
            // labels; nothing here is shared between rows.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 5,
                    Padding = new Thickness(5)
                };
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

                // The negative top margin pulls the notice up against the location line. It stays
                // hidden unless the bound PermanentlyClosed value is true.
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
        /// Looks in the page's own resources first, then falls back to the application-wide
        /// dictionary. The fallback indexer throws KeyNotFoundException when the key is absent
        /// there too, and either cast throws if the entry is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
