/*
 * Builds the data template for the feature list. Each time the template is used, it creates a
 * ViewCell holding a one-row, four-column Grid with an icon and three labels. Their content is
 * bound by property name to the row's binding context. The icon is also registered by name in a
 * NameScope attached to the cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZaldeTra.Forms
{
    public partial class GpsPage : ContentPage
    {
        #region Templates

        // row layout of the feature list: icon, reach distance, description, carry distance
        private static DataTemplate CreateFeatureItemTemplate()
        {
            // The factory lambda runs once per created cell, so no two rows share view instances.
            return new DataTemplate(() =>
            {
                var imgFeatureIcon = new Image
                {
                    StyleId = "imgFeatureIcon",
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 32d,
                    HeightRequest = 32d
                };
                imgFeatureIcon.SetBinding(Image.SourceProperty, "FeatureImage");
                Grid.SetColumn(imgFeatureIcon, 0);

                // Thickness(0, -8) gives a -8 top and bottom margin, pulling the large bold number
                // into the row so it does not inflate the Auto row height.
                var lblReach = new Label
                {
                    FontSize = 34d,
                    VerticalOptions = LayoutOptions.End,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0d, -8d),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                lblReach.SetBinding(Label.TextProperty, "ReachDisplay");
                Grid.SetColumn(lblReach, 1);

                var lblDescription = new Label
                {
                    FontSize = 24d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // The description sits in the star column, so tail truncation shortens long text
                // instead of pushing the carry column off screen.
                lblDescription.SetBinding(Label.TextProperty, "Description");
                Grid.SetColumn(lblDescription, 2);

                var lblCarry = new Label
                {
                    FontSize = 34d,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0d, -8d),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                lblCarry.SetBinding(Label.TextProperty, "CarryDisplay");
                Grid.SetColumn(lblCarry, 3);

                // Worked example for a 360-wide row: padding leaves 350, three spacings use 9, and
                // fixed columns take 40+92+92=224, so the description gets 117.
                var grid = new Grid
                {
                    Padding = new Thickness(5d),
                    ColumnSpacing = 3d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(40d) },
                        new ColumnDefinition { Width = new GridLength(92d) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(92d) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                grid.Children.Add(imgFeatureIcon);
                grid.Children.Add(lblReach);
                grid.Children.Add(lblDescription);
                grid.Children.Add(lblCarry);

                // List rows must be Cells, so the grid is wrapped in a ViewCell.
                var cell = new ViewCell { View = grid };

                // Registering the icon under its StyleId lets it be found by name on this cell. It
                // is the only view registered.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("imgFeatureIcon", imgFeatureIcon);

                return cell;
            });
        }

        #endregion
    }
}
