/*
 * A five-star rating input built in code. Each button's handler sets Value to its own position,
 * and ShowStars redraws every star's text from Value, once in the constructor and again whenever
 * Value changes.
 */
using Xamarin.Forms;

namespace ZaldeTra.Controls
{
    /// <summary>
    /// Five star buttons; tapping the n-th sets Value to n, and the first Value stars show filled.
    /// </summary>
    public class RatingControl : ContentView
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(int), typeof(RatingControl), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((RatingControl)bindable).ShowStars());

        private readonly StackLayout stars = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public RatingControl()
        {
            for (int i = 1; i <= 5; i++)
            {
                // Copies the loop counter so that each handler keeps its own rating from 1 to 5.
                int rating = i;
                var star = new Button { BackgroundColor = Color.Transparent, TextColor = Color.Goldenrod, FontSize = 20, WidthRequest = 36, Padding = 0 };
                star.Clicked += (sender, e) => Value = rating;
                stars.Children.Add(star);
            }
            ShowStars();
            Content = stars;
        }

        public int Value { get => (int)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        private void ShowStars()
        {
            // A Value of 3 fills buttons 0 to 2; a value above 5 fills all of them and 0 or less
            // fills none.
            for (int i = 0; i < 5; i++)
            {
                ((Button)stars.Children[i]).Text = i < Value ? "\u2605" : "\u2606";
            }
        }
    }
}
