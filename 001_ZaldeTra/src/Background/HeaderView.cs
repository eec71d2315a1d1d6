using Xamarin.Forms;

namespace ZaldeTra.Background
{
    /// <summary>
    /// Band of Color behind a page's top bar, darkened when IsDark is set.
    /// </summary>
    public class HeaderView : ContentView
    {
        public static readonly BindableProperty IsDarkProperty = BindableProperty.Create(nameof(IsDark), typeof(bool), typeof(HeaderView), false,
            propertyChanged: (bindable, oldValue, newValue) => ((HeaderView)bindable).Paint());
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(HeaderView), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((HeaderView)bindable).Paint());

        public bool IsDark { get => (bool)GetValue(IsDarkProperty); set => SetValue(IsDarkProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        private void Paint()
        {
            BackgroundColor = IsDark ? Color.AddLuminosity(-0.2) : Color;
        }
    }

    /// <summary>
    /// The same band behind a page's bottom bar.
    /// </summary>
    public class FooterView : HeaderView
    {
    }
}
