/*
 * A label control that turns a nullable stroke count into dot or circle marks. The count is kept
 * in a two-way bindable property, and each change to it rewrites the inner LabelStrokes element's
 * text and visibility.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScorecardStrokeControl : Label
    {
        /// <summary>
        /// The default is null, and both null and zero hide the marks further down.
        /// </summary>
        public static readonly BindableProperty StrokesProperty =
            BindableProperty.Create(nameof(Strokes), typeof(int?), typeof(ScorecardStrokeControl), null, BindingMode.TwoWay);

        public int? Strokes
        {
            set { SetValue(StrokesProperty, value); }
            get { return (int?)GetValue(StrokesProperty); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only Strokes changes are handled here; every other property change goes to the base
            // class alone.
            if (propertyName == StrokesProperty.PropertyName)
            {
                if (Strokes != null && Strokes != 0)
                {
                    LabelStrokes.IsVisible = true;

                    // For example, Strokes 3 gives "•••" and Strokes -2 gives "○○".
                    if (Strokes == 1)
                        LabelStrokes.Text = "•";
                    else if (Strokes == 2)
                        LabelStrokes.Text = "••";
                    else if (Strokes == 3)
                        LabelStrokes.Text = "•••";
                    else if (Strokes == 4)
                        LabelStrokes.Text = "••••";
                    else if (Strokes == -1)
                        LabelStrokes.Text = "○";
                    else if (Strokes == -2)
                        LabelStrokes.Text = "○○";
                }
                else
                {
                    // This branch runs for null or zero.
                    LabelStrokes.IsVisible = false;
                }
            }
        }

        public ScorecardStrokeControl()
        {
            InitializeComponent();
        }
    }
}
