/*
 * Builds the score page in code: toolbar items and one scrolling stack of labels, photo, like and
 * comment buttons, charts and fairway counts, each bound by path to the binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Microcharts;
using SkiaSharp;
using ZaldeTra.Controls;
using ZaldeTra.Resources;

namespace ZaldeTra.Forms
{
    public partial class ViewScorePage : ContentPage
    {
        private ToolbarItem ToolbarItemEditScore, ToolbarItemScorecard;
        private FFImageLoading.Forms.CachedImage CachedImageView;
        private Button btnLikeScore, btnComments;
        private Microcharts.Forms.ChartView roundScoringChart, roundPuttingChart;
        /// <summary>
        /// Each drive image spans all four rows of its column and is added before the count and
        /// caption labels, so those labels draw on top of it.
        /// </summary>
        private Image ImageDriveLeft, ImageDriveHit, ImageDriveRight;

        private void InitializeComponent()
        {
            T GetResource<T>(string key) => (T)Application.Current.Resources[key];

            Grid CreateDetailsGrid() => new Grid
            {
                Padding = new Thickness(10, 0),
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = 160 } }
            };

            Label CreateValueLabel(string path, string stringFormat = null)
            {
                var label = new Label { FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
                label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
                return label;
            }

            Grid CreatePlayerGrid(int player)
            {
                var grid = CreateDetailsGrid();
                grid.SetBinding(VisualElement.IsVisibleProperty, $"ScoreDetail.ScoreInfo.Player{player}Visible");
                var nameLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
                nameLabel.SetBinding(Label.TextProperty, $"ScoreDetail.ScoreInfo.Player{player}Name");
                grid.Children.Add(nameLabel, 0, 0);
                grid.Children.Add(CreateValueLabel($"ScoreDetail.ScoreInfo.Player{player}Score"), 1, 0);
                return grid;
            }

            Label CreateSectionLabel(string text) => new Label
            {
                Text = text,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(10, 0, 10, 0)
            };

            BoxView CreateSeparator() => new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = GetResource<Color>("BoxBorderColor"),
                Margin = new Thickness(0, 5)
            };

            Label CreateFairwayCountLabel(string path, Color color)
            {
                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 28,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = color
                };
                label.SetBinding(Label.TextProperty, path, BindingMode.TwoWay);
                return label;
            }

            Title = Language.score;

            ToolbarItemEditScore = new ToolbarItem
            {
                Text = Language.edit,
                Order = ToolbarItemOrder.Primary,
                Priority = 2
            };
            ToolbarItemEditScore.Clicked += ToolbarItemEditScore_Clicked;
            ToolbarItems.Add(ToolbarItemEditScore);

            ToolbarItemScorecard = new ToolbarItem
            {
                Text = Language.scorecard,
                Order = ToolbarItemOrder.Primary,
                Priority = 1
            };
            ToolbarItemScorecard.Clicked += ToolbarItemScorecard_Clicked;
            ToolbarItems.Add(ToolbarItemScorecard);

            var content = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0 };

            var scoreResult = new ScoreResultControl();
            scoreResult.SetBinding(ScoreResultControl.PortraitUriProperty, "ScoreDetail.ScoreInfo.CoursePortraitUri");
            scoreResult.SetBinding(ScoreResultControl.CourseNameProperty, "ScoreDetail.ScoreInfo.CourseName");
            scoreResult.SetBinding(ScoreResultControl.CourseLocationProperty, "ScoreDetail.ScoreInfo.CourseLocation");
            scoreResult.SetBinding(ScoreResultControl.ScoreProperty, "ScoreDetail.ScoreInfo.TotalScore");
            scoreResult.SetBinding(ScoreResultControl.ScoreBackgroundColorProperty, "ScoreDetail.ScoreInfo.BackgroundColor");
            scoreResult.SetBinding(ScoreResultControl.ScoreTextColorProperty, "ScoreDetail.ScoreInfo.TextColor");
            scoreResult.SetBinding(ScoreResultControl.IsGhinScoreProperty, "ScoreDetail.ScoreInfo.IsGhinScore");
            content.Children.Add(scoreResult);

            CachedImageView = new FFImageLoading.Forms.CachedImage { Aspect = Aspect.AspectFill, HeightRequest = 200 };
            CachedImageView.SetBinding(VisualElement.IsVisibleProperty, "HasBackgroundPhoto");
            CachedImageView.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "BackgroundPhotoUri");
            var imageTap = new TapGestureRecognizer();
            imageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            imageTap.Tapped += CachedImageView_Tapped;
            CachedImageView.GestureRecognizers.Add(imageTap);
            content.Children.Add(CachedImageView);

            var notesLabel = new Label { Padding = new Thickness(10), FontSize = 16 };
            notesLabel.SetBinding(VisualElement.IsVisibleProperty, "HasNotes");
            notesLabel.SetBinding(Label.TextProperty, "ScoreDetail.ScoreInfo.Notes");
            content.Children.Add(notesLabel);

            var detailsGrid = CreateDetailsGrid();
            detailsGrid.Children.Add(new Label { Text = Language.date }, 0, 0);
            detailsGrid.Children.Add(CreateValueLabel("ScoreDetail.ScoreInfo.RoundDate", "{0:dd MMM yyyy}"), 1, 0);
            detailsGrid.Children.Add(new Label { Text = Language.holes_played }, 0, 1);
            detailsGrid.Children.Add(CreateValueLabel("HoleTypeDisplay"), 1, 1);
            detailsGrid.Children.Add(new Label { Text = Language.type_of_play }, 0, 2);
            detailsGrid.Children.Add(CreateValueLabel("PlayTypeDisplay"), 1, 2);
            detailsGrid.Children.Add(new Label { Text = Language.tee_name }, 0, 3);
            detailsGrid.Children.Add(CreateValueLabel("ScoreDetail.ScoreInfo.TeeName"), 1, 3);
            detailsGrid.Children.Add(new Label { Text = Language.course_rating }, 0, 4);
            detailsGrid.Children.Add(CreateValueLabel("ScoreDetail.ScoreInfo.CourseRating"), 1, 4);
            detailsGrid.Children.Add(new Label { Text = Language.slope }, 0, 5);
            detailsGrid.Children.Add(CreateValueLabel("ScoreDetail.ScoreInfo.Slope"), 1, 5);
            detailsGrid.Children.Add(new Label { Text = Language.handicap_differential, LineBreakMode = LineBreakMode.TailTruncation }, 0, 6);
            detailsGrid.Children.Add(CreateValueLabel("ScoreDetail.ScoreInfo.HandicapDifferential"), 1, 6);
            content.Children.Add(detailsGrid);

            content.Children.Add(CreatePlayerGrid(2));
            content.Children.Add(CreatePlayerGrid(3));
            content.Children.Add(CreatePlayerGrid(4));

            var toolbarGrid = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = GetResource<Style>("ToolbarBackgroundStyleGrid"),
                MinimumHeightRequest = 40,
                Margin = new Thickness(0, 10, 0, 0),
                RowDefinitions = { new RowDefinition() },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };

            btnLikeScore = new Button
            {
                Style = GetResource<Style>("ToolbarButtonStyle"),
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 10)
            };
            btnLikeScore.Clicked += btnLikeScore_Clicked;
            btnLikeScore.SetBinding(Button.TextColorProperty, "LikeColor");
            btnLikeScore.SetBinding(Button.TextProperty, "LikeCount");
            var likeIcon = new FontImageSource { FontFamily = "FA", Glyph = "\uF164", Size = 20 };
            likeIcon.SetBinding(FontImageSource.ColorProperty, "LikeColor");
            btnLikeScore.ImageSource = likeIcon;
            toolbarGrid.Children.Add(btnLikeScore, 1, 0);

            btnComments = new Button
            {
                Style = GetResource<Style>("ToolbarButtonStyle"),
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Right, 10)
            };
            btnComments.Clicked += btnViewComments_Clicked;
            btnComments.SetBinding(Button.TextProperty, "CommentCount");
            var commentsIcon = new FontImageSource { FontFamily = "FA", Glyph = "\uF075", Size = 20 };
            commentsIcon.SetAppThemeColor(FontImageSource.ColorProperty, GetResource<Color>("ToolbarTextColor"), GetResource<Color>("ToolbarTextColorDark"));
            btnComments.ImageSource = commentsIcon;
            toolbarGrid.Children.Add(btnComments, 3, 0);
            content.Children.Add(toolbarGrid);

            content.Children.Add(new Label
            {
                Text = Language.score_statistics,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 20,
                Padding = new Thickness(5),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                BackgroundColor = GetResource<Color>("NavigationBarBackgroundColor"),
                TextColor = GetResource<Color>("NavigationBarTextColor")
            });

            content.Children.Add(CreateSectionLabel(Language.scoring_breakdown));

            roundScoringChart = new Microcharts.Forms.ChartView { HeightRequest = 220 };
            roundScoringChart.SetBinding(Microcharts.Forms.ChartView.ChartProperty, "RoundScoringChart");
            content.Children.Add(roundScoringChart);

            var puttingLayout = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            puttingLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowStatPutts");
            puttingLayout.Children.Add(CreateSeparator());
            puttingLayout.Children.Add(CreateSectionLabel(Language.putting));
            roundPuttingChart = new Microcharts.Forms.ChartView { HeightRequest = 180 };
            roundPuttingChart.SetBinding(Microcharts.Forms.ChartView.ChartProperty, "RoundPuttingChart");
            puttingLayout.Children.Add(roundPuttingChart);
            content.Children.Add(puttingLayout);

            var fairwaysLayout = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            fairwaysLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowStatFairways");
            fairwaysLayout.Children.Add(CreateSeparator());

            var drivingLayout = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 0, 10, 0) };
            drivingLayout.Children.Add(new Label
            {
                Text = Language.driving,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            });

            var fairwaysGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() },
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = 25 },
                    new RowDefinition { Height = 30 }
                }
            };
            ImageDriveLeft = new Image();
            fairwaysGrid.Children.Add(ImageDriveLeft, 0, 1, 0, 4);
            ImageDriveHit = new Image();
            fairwaysGrid.Children.Add(ImageDriveHit, 1, 2, 0, 4);
            ImageDriveRight = new Image();
            fairwaysGrid.Children.Add(ImageDriveRight, 2, 3, 0, 4);
            fairwaysGrid.Children.Add(CreateFairwayCountLabel("FairwaysLeft", Color.Red), 0, 1);
            fairwaysGrid.Children.Add(CreateFairwayCountLabel("FairwaysHit", Color.Green), 1, 1);
            fairwaysGrid.Children.Add(CreateFairwayCountLabel("FairwaysRight", Color.Red), 2, 1);
            fairwaysGrid.Children.Add(new Label { Text = Language.left, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Red }, 0, 2);
            fairwaysGrid.Children.Add(new Label { Text = Language.hit, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Green }, 1, 2);
            fairwaysGrid.Children.Add(new Label { Text = Language.right, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Red }, 2, 2);
            drivingLayout.Children.Add(fairwaysGrid);

            var notSpecifiedCount = new Span();
            notSpecifiedCount.SetBinding(Span.TextProperty, "FairwaysNotSpecified", BindingMode.TwoWay);
            drivingLayout.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Language.missed_fairway_direction_not_specified },
                        new Span { Text = " " },
                        notSpecifiedCount
                    }
                }
            });
            fairwaysLayout.Children.Add(drivingLayout);
            content.Children.Add(fairwaysLayout);

            var statisticsLayout = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(5) };
            var statisticsHeader = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = 100 }, new ColumnDefinition { Width = 100 } }
            };
            statisticsHeader.Children.Add(new Label { Text = Language.title, HorizontalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold }, 0, 0);
            statisticsHeader.Children.Add(new Label { Text = Language.round, HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold }, 1, 0);
            statisticsHeader.Children.Add(new Label { Text = Language.career, HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold }, 2, 0);
            statisticsLayout.Children.Add(statisticsHeader);

            var statisticsList = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.StartAndExpand };
            statisticsList.SetBinding(BindableLayout.ItemsSourceProperty, "RoundStatistics");
            BindableLayout.SetItemTemplate(statisticsList, CreateStatRowTemplate());
            statisticsLayout.Children.Add(statisticsList);
            content.Children.Add(statisticsLayout);

            var scrollView = new ScrollView { VerticalOptions = LayoutOptions.StartAndExpand, Content = content };

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { scrollView }
            };
        }
    }
}
