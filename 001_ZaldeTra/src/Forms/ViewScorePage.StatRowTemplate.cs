/*
 * Builds the template for a row in a three-column stat list on the score page, binding each row
 * item's Name, RoundValue and CareerValue to labels side by side.
 */
using Xamarin.Forms;

namespace ZaldeTra.Forms
{
    public partial class ViewScorePage : ContentPage
    {
        DataTemplate CreateStatRowTemplate()
        {
            // The factory lambda runs for each row the list creates, so no grid or label is shared
            // between rows.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // The name column takes the width left after the two fixed 100-unit value columns;
                // on a 320-wide row it gets 120.
                grid.ColumnDefinitions = new ColumnDefinitionCollection { 
                    new ColumnDefinition { Width = GridLength.Star }, 
                    new ColumnDefinition { Width = new GridLength(100) }, 
                    new ColumnDefinition { Width = new GridLength(100) } };

                // Long names end in an ellipsis instead of wrapping, so every row stays one line
                // high.
                var lblName = new Label { FontSize = 18, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
                lblName.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(lblName, 0, 0);

                var lblRound = new Label { FontSize = 18, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
                lblRound.SetBinding(Label.TextProperty, "RoundValue");
                grid.Children.Add(lblRound, 1, 0);

                var lblCareer = new Label { FontSize = 18, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
                lblCareer.SetBinding(Label.TextProperty, "CareerValue");
                grid.Children.Add(lblCareer, 2, 0);

                return grid;
            });
        }
    }
}
