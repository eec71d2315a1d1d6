/*
 * A titled text entry built in code. The constructor creates a label and an entry and binds their
 * properties to this view's own bindable properties, with the view as the binding source. Setting
 * Title, Text, Keyboard or IsTextPredictionEnabled on the control therefore reaches the inner
 * views.
 */
using Xamarin.Forms;

namespace ZaldeTra.Controls
{
    /// <summary>
    /// An entry with its Title in a small label above it; Text is the entry's text.
    /// </summary>
    public class FloatEntryControl : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FloatEntryControl));
        /// <summary>
        /// TwoWay by default, so a page that binds Text receives what the user types without asking
        /// for TwoWay itself.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(FloatEntryControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(FloatEntryControl), Keyboard.Default);
        public static readonly BindableProperty IsTextPredictionEnabledProperty = BindableProperty.Create(nameof(IsTextPredictionEnabled), typeof(bool), typeof(FloatEntryControl), true);

        public FloatEntryControl()
        {
            var title = new Label { FontSize = 12 };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            var entry = new Entry();
            // TwoWay so typing flows back into Text and, through Text's default mode, on to the
            // page's binding.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
            entry.SetBinding(Entry.IsTextPredictionEnabledProperty, new Binding(nameof(IsTextPredictionEnabled), source: this));
            // Zero spacing keeps the title directly above the entry.
            Content = new StackLayout { Spacing = 0, Children = { title, entry } };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
    }
}
