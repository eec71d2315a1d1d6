/*
 * Builds the item template for the holes-played choice list, in which each row is a grid with a
 * radio button in a fixed 50-unit column and the item's text filling the rest, and both tapping
 * the row and changing the radio button are routed to page handlers.
 */
namespace ZaldeTra.Forms
{
    using FFImageLoading.Forms;
    using ZaldeTra.Components;
    using ZaldeTra.Controls;
    using ZaldeTra.Models;
    using ZaldeTra.Resources;
    using Newtonsoft.Json;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class SetupScorePage : ContentPage
    {
        private DataTemplate CreateHolesPlayedItemTemplate()
        {
            // The factory runs once per generated row, so every row gets its own controls and its
            // own handler subscriptions.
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
                // Binding to "." passes the row's whole bound item as the command parameter, which
                // the tap handler can read from the event's parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                tapGestureRecognizer.Tapped += HolesPlayedGestureRecognizer_Tapped;
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                var divider = new BoxView
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // A dynamic resource keeps the divider's colour in step with later changes to that
                // resource, and EndAndExpand keeps the one-unit line at the bottom of the row.
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "BoxBorderColor");
                Grid.SetColumn(divider, 0);
                Grid.SetRow(divider, 0);
                Grid.SetColumnSpan(divider, 2);
                grid.Children.Add(divider);

                var radioButton = new RadioButton
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                radioButton.SetBinding(RadioButton.IsCheckedProperty, "IsSelected");
                Grid.SetColumn(radioButton, 0);
                radioButton.SetDynamicResource(TemplatedView.ControlTemplateProperty, "RadioButtonListOption");
                // CheckedChanged fires whenever IsChecked changes, including changes pushed in
                // from the IsSelected binding.
                radioButton.CheckedChanged += HolesPlayedRadioButton_CheckedChanged;
                grid.Children.Add(radioButton);

                var label = new Label();
                label.SetBinding(Label.TextProperty, "Text");
                label.FontSize = 18;
                label.HorizontalTextAlignment = TextAlignment.Start;
                label.VerticalTextAlignment = TextAlignment.Center;
                Grid.SetColumn(label, 1);
                label.Padding = new Thickness(0, 10, 0, 15);
                // Long text stays on one line and is cut with an ellipsis at the end.
                label.LineBreakMode = LineBreakMode.TailTruncation;
                grid.Children.Add(label);

                return grid;
            });
        }
    }
}
