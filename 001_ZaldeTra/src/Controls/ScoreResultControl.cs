/*
 * A round summary view built in code, with the portrait, the name and location stack and the score
 * badge in a three-column grid. Most properties reach their views through bindings that use this
 * control as source. The two colour properties arrive as hex strings instead and are turned into
 * Colors in their property-changed callbacks, which write straight to the badge frame and the
 * score label. The GHIN label's visibility follows IsGhinScore.
 */
using Xamarin.Forms;
using ZaldeTra.Resources;

namespace ZaldeTra.Controls
{
    /// <summary>
    /// Round header: course portrait, name and location, and the score in a badge whose colours
    /// are hex strings; a GHIN mark shows under the score when IsGhinScore is set.
    /// </summary>
    public class ScoreResultControl : ContentView
    {
        public static readonly BindableProperty PortraitUriProperty = BindableProperty.Create(nameof(PortraitUri), typeof(ImageSource), typeof(ScoreResultControl));
        public static readonly BindableProperty CourseNameProperty = BindableProperty.Create(nameof(CourseName), typeof(string), typeof(ScoreResultControl));
        public static readonly BindableProperty CourseLocationProperty = BindableProperty.Create(nameof(CourseLocation), typeof(string), typeof(ScoreResultControl));
        public static readonly BindableProperty ScoreProperty = BindableProperty.Create(nameof(Score), typeof(string), typeof(ScoreResultControl));
        /// <summary>
        /// The callback runs only on a change, so until a value is set the badge keeps the frame's
        /// default background.
        /// </summary>
        public static readonly BindableProperty ScoreBackgroundColorProperty = BindableProperty.Create(nameof(ScoreBackgroundColor), typeof(string), typeof(ScoreResultControl),
            propertyChanged: (bindable, oldValue, newValue) => ((ScoreResultControl)bindable).badge.BackgroundColor = FromHex(newValue));
        public static readonly BindableProperty ScoreTextColorProperty = BindableProperty.Create(nameof(ScoreTextColor), typeof(string), typeof(ScoreResultControl),
            propertyChanged: (bindable, oldValue, newValue) => ((ScoreResultControl)bindable).scoreLabel.TextColor = FromHex(newValue));
        public static readonly BindableProperty IsGhinScoreProperty = BindableProperty.Create(nameof(IsGhinScore), typeof(bool), typeof(ScoreResultControl), false);

        /// <summary>
        /// With its fixed width of 60, the Auto column that holds the badge keeps the same size
        /// whatever the score text.
        /// </summary>
        private readonly Frame badge = new Frame { Padding = 5, CornerRadius = 8, HasShadow = false, WidthRequest = 60, VerticalOptions = LayoutOptions.Center };
        private readonly Label scoreLabel;

        public ScoreResultControl()
        {
            var portrait = new Image { WidthRequest = 48, HeightRequest = 48, VerticalOptions = LayoutOptions.Start };
            portrait.SetBinding(Image.SourceProperty, new Binding(nameof(PortraitUri), source: this));
            // Assigned in the constructor rather than at declaration because CreateLabel is an
            // instance method that binds to this control.
            scoreLabel = CreateLabel(nameof(Score), 28);
            scoreLabel.HorizontalTextAlignment = TextAlignment.Center;
            var ghin = new Label { Text = Language.ghin, FontSize = 10, HorizontalTextAlignment = TextAlignment.Center };
            // IsGhinScore defaults to false, so the mark stays hidden until it is set.
            ghin.SetBinding(IsVisibleProperty, new Binding(nameof(IsGhinScore), source: this));
            badge.Content = new StackLayout { Spacing = 0, Children = { scoreLabel, ghin } };
            // The first column gives 48 units to the portrait, the star column gives the text the
            // remaining width, and the Auto column sizes to the badge.
            var grid = new Grid { Padding = 10, ColumnSpacing = 10, ColumnDefinitions = { new ColumnDefinition { Width = 48 }, new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } } };
            grid.Children.Add(portrait, 0, 0);
            grid.Children.Add(new StackLayout { Spacing = 0, Children = { CreateLabel(nameof(CourseName), 18), CreateLabel(nameof(CourseLocation), 14) } }, 1, 0);
            grid.Children.Add(badge, 2, 0);
            Content = grid;
        }

        public ImageSource PortraitUri { get => (ImageSource)GetValue(PortraitUriProperty); set => SetValue(PortraitUriProperty, value); }
        public string CourseName { get => (string)GetValue(CourseNameProperty); set => SetValue(CourseNameProperty, value); }
        public string CourseLocation { get => (string)GetValue(CourseLocationProperty); set => SetValue(CourseLocationProperty, value); }
        public string Score { get => (string)GetValue(ScoreProperty); set => SetValue(ScoreProperty, value); }
        public string ScoreBackgroundColor { get => (string)GetValue(ScoreBackgroundColorProperty); set => SetValue(ScoreBackgroundColorProperty, value); }
        public string ScoreTextColor { get => (string)GetValue(ScoreTextColorProperty); set => SetValue(ScoreTextColorProperty, value); }
        public bool IsGhinScore { get => (bool)GetValue(IsGhinScoreProperty); set => SetValue(IsGhinScoreProperty, value); }

        private Label CreateLabel(string property, double fontSize)
        {
            var label = new Label { FontSize = fontSize };
            label.SetBinding(Label.TextProperty, new Binding(property, source: this));
            return label;
        }

        /// <summary>
        /// Null maps to Color.Default, so clearing the property resets the colour; any other value
        /// goes through Color.FromHex, e.g. "#FF0000" gives red.
        /// </summary>
        private static Color FromHex(object hex)
        {
            return hex == null ? Color.Default : Color.FromHex((string)hex);
        }
    }
}
