/*
 * Builds the row template for a list of play-type choices, where each row is a two-column grid.
 * The grid holds a radio button bound to the item's IsSelected, a label bound to its Text, and a
 * bottom separator line. A tap anywhere on the row goes to TypeOfPlayGestureRecognizer_Tapped with
 * the row's item. Styling comes from named resources, looked up on the page first and then on the
 * application.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    public partial class SetupScorePage : ContentPage
    {
        private DataTemplate CreateTypeOfPlayItemTemplate()
        {
            // The factory runs once for each row that is created, so every row gets its own grid,
            // recognizer and controls.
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

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The "." path binds the parameter to the row's whole item, so the handler
                // receives the item itself rather than one of its properties.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                tapGestureRecognizer.Tapped += TypeOfPlayGestureRecognizer_Tapped;
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                var separator = new BoxView
                {
                    BackgroundColor = (Color)FindStaticResource("BoxBorderColor"),
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetColumn(separator, 0);
                Grid.SetRow(separator, 0);
                // Spanning both columns draws the line under the full row, and EndAndExpand pins
                // it to the bottom edge.
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                var radioButton = new RadioButton
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                radioButton.SetBinding(RadioButton.IsCheckedProperty, "IsSelected");
                Grid.SetColumn(radioButton, 0);
                radioButton.ControlTemplate = (ControlTemplate)FindStaticResource("RadioButtonListOption");
                grid.Children.Add(radioButton);

                var label = new Label
                {
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(0, 10, 0, 15),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                label.SetBinding(Label.TextProperty, "Text");
                // Column 1 is the star column, so the label takes whatever width is left after the
                // 50-unit radio column, and long text is cut off at the tail.
                Grid.SetColumn(label, 1);
                grid.Children.Add(label);

                return grid;
            });
        }

        /// <summary>
        /// A key defined on the page wins over the same key on the application; null comes back
        /// when neither has it.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
