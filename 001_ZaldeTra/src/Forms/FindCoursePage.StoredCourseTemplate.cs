/*
 * Builds the cell template for a list view: each cell is a three-column grid holding a 48-unit
 * image bound to CoursePortraitUri, a stack of labels bound to CourseName, CourseLocation and
 * LastModifyDate, and a red font icon shown when NeedsUpdate is true. Label styles are looked up
 * by key through GetStaticResource, which checks page resources before application resources.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace ZaldeTra.Forms
{
    public partial class FindCoursePage : ContentPage
    {
        public object LoadDataTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own controls,
            // and bindings resolve against that row's item.
            return new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    Padding = new Thickness { Top = 5, Left = 5, Right = 5, Bottom = 5 },
                    ColumnSpacing = 5,
                    ColumnDefinitions = { new ColumnDefinition { Width = 48 }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = 24 } }
                };
                CachedImage imageCourse = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 48,
                    HeightRequest = 48,
                    DownsampleToViewSize = true
                };
                imageCourse.SetBinding(CachedImage.SourceProperty, new Binding("CoursePortraitUri"));
                grid.Children.Add(imageCourse, 0, 0);
                StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
                // A missing key makes GetStaticResource return null, and the cast then leaves the
                // label with the default style.
                var label = new Label { Style = (Style)GetStaticResource("ListViewTitle") };
                label.SetBinding(Label.TextProperty, new Binding("CourseName"));
                stackLayout.Children.Add(label);
                label = new Label { Style = (Style)GetStaticResource("ListViewSubtitle") };
                label.SetBinding(Label.TextProperty, new Binding("CourseLocation"));
                stackLayout.Children.Add(label);
                // The negative top margin pulls the date up 4 units toward the subtitle.
                label = new Label { FontSize = 12, Margin = new Thickness(0, -4, 0, 0) };
                // The format gives a two-digit day, an abbreviated month name and a four-digit
                // year, formatted by the current culture.
                label.SetBinding(Label.TextProperty, new Binding("LastModifyDate", stringFormat: "{0:dd MMM yyyy}"));
                stackLayout.Children.Add(label);
                grid.Children.Add(stackLayout, 1, 0);
                Image image = new Image();
                // The third column is a fixed 24 wide, so its space stays reserved even while the
                // icon is hidden.
                image.SetBinding(Image.IsVisibleProperty, new Binding("NeedsUpdate"));
                image.Source = new FontImageSource { FontFamily = "FA", Glyph = "\uF071", Size = 24, Color = Color.Red };
                grid.Children.Add(image, 2, 0);
                return new ViewCell { View = grid };
            });
        }

        private object GetStaticResource(string key)
        {
            // Page-level entries win over application-level ones with the same key.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            // Reached when neither dictionary has the key or there is no current application.
            return null;
        }
    }
}
