/*
 * A bounded integer stepper built in code. The constructor binds the centre label to Value,
 * FontSize and TextColor. It creates both buttons, whose click handlers clamp Value plus or minus
 * one to MinimumValue..MaximumValue, and lets Arrange order the children; Arrange runs again
 * whenever Direction changes. ValueChanged fires only when a button press actually changes Value,
 * not when Value is set through a binding.
 */
using System;
using Xamarin.Forms;

namespace ZaldeTra.Controls
{
    /// <summary>
    /// A whole number shown between a - and a + button (+ on top when Direction is Vertical). Each
    /// press moves Value by one within MinimumValue and MaximumValue and then raises ValueChanged.
    /// </summary>
    public class NumberPickerControl : ContentView
    {
        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue), typeof(int), typeof(NumberPickerControl), 0);
        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue), typeof(int), typeof(NumberPickerControl), 99);
        /// <summary>
        /// TwoWay by default, so a press writes back to the bound model property.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(int), typeof(NumberPickerControl), 0, BindingMode.TwoWay);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(NumberPickerControl), 16.0);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(NumberPickerControl), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(NumberPickerControl), Color.Default);
        public static readonly BindableProperty ButtonTextColourProperty = BindableProperty.Create(nameof(ButtonTextColour), typeof(Color), typeof(NumberPickerControl), Color.Default);
        /// <summary>
        /// Rebuilds the children when the orientation changes; the initial Horizontal default
        /// raises no change, so the constructor calls Arrange itself.
        /// </summary>
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(StackOrientation), typeof(NumberPickerControl), StackOrientation.Horizontal,
            propertyChanged: (bindable, oldValue, newValue) => ((NumberPickerControl)bindable).Arrange());

        public event EventHandler ValueChanged;

        /// <summary>
        /// One layout serves the control's whole lifetime; Arrange only reorders its children.
        /// </summary>
        private readonly StackLayout layout = new StackLayout { Spacing = 5 };
        private readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        private readonly Button minus, plus;

        public NumberPickerControl()
        {
            // Value is an int, and the binding turns it into the label's text.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Value), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            minus = CreateButton("-", -1);
            plus = CreateButton("+", 1);
            // Called only after both buttons exist, since Arrange adds minus and plus to the
            // layout.
            Arrange();
            Content = layout;
        }

        public int MinimumValue { get => (int)GetValue(MinimumValueProperty); set => SetValue(MinimumValueProperty, value); }
        public int MaximumValue { get => (int)GetValue(MaximumValueProperty); set => SetValue(MaximumValueProperty, value); }
        public int Value { get => (int)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color ButtonTextColour { get => (Color)GetValue(ButtonTextColourProperty); set => SetValue(ButtonTextColourProperty, value); }
        public StackOrientation Direction { get => (StackOrientation)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }

        private Button CreateButton(string text, int step)
        {
            var button = new Button { Text = text, WidthRequest = 40, HeightRequest = 40, CornerRadius = 20, BorderWidth = 1, BackgroundColor = Color.Transparent };
            button.SetBinding(Button.BorderColorProperty, new Binding(nameof(Color), source: this));
            button.SetBinding(Button.TextColorProperty, new Binding(nameof(ButtonTextColour), source: this));
            button.Clicked += (sender, e) =>
            {
                // Clamps to the bounds. With MinimumValue 0 and Value 0, pressing - gives max(0,
                // min(99, -1)) = 0, which equals Value, so nothing changes and no event fires. A
                // Value already above MaximumValue, such as 120 with maximum 99, is pulled back to
                // 99 by a + press.
                int value = Math.Max(MinimumValue, Math.Min(MaximumValue, Value + step));
                if (value != Value)
                {
                    Value = value;
                    // Raised after Value is set, so handlers read the new value.
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            };
            return button;
        }

        private void Arrange()
        {
            layout.Orientation = Direction;
            // Clearing first keeps the layout at exactly these three views, however often
            // Direction changes.
            layout.Children.Clear();
            // Vertical stacks +, value and - from the top; horizontal puts - on the left.
            foreach (var view in Direction == StackOrientation.Vertical ? new View[] { plus, label, minus } : new View[] { minus, label, plus })
            {
                layout.Children.Add(view);
            }
        }
    }
}
