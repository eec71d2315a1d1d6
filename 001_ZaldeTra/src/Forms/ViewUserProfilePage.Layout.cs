/*
 * Builds the user profile page's view tree in code: a header with portrait, name, follower counts
 * and an edit button, then a scrolling column of handicap, analysis, license, chart, driving and
 * career rows. Shown values come from bindings by property name to the binding context, and taps
 * go to handlers declared elsewhere in the partial class.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MonkeyCache;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using FFImageLoading.Forms;
using System.Timers;
using ZaldeTra.Resources;

namespace ZaldeTra.Forms
{
    public partial class ViewUserProfilePage : ContentPage
    {
        private Button btnEditProfile;
        private ChartView chartViewScoring, chartViewPutting;
        /// <summary>
        /// Each image spans all four rows of its driving grid column, so the count label and
        /// caption sit over it; none gets a source here.
        /// </summary>
        private Image ImageDriveLeft, ImageDriveHit, ImageDriveRight;

        private void InitializeComponent()
        {
            var navigationBarTextColor = FindStaticResource<Color>("NavigationBarTextColor");
            var navigationBarBackgroundColor = FindStaticResource<Color>("NavigationBarBackgroundColor");
            var hyperlinkTextColor = FindStaticResource<Color>("HyperlinkTextColor");
            var boxBorderColor = FindStaticResource<Color>("BoxBorderColor");

            // Toolbar
            var findFriendsItem = new ToolbarItem
            {
                Text = Language.find_friends,
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                IconImageSource = new FontImageSource
                {
                    FontFamily = "FA",
                    Glyph = "\uF500",
                    Size = 24,
                    Color = navigationBarTextColor
                }
            };
            findFriendsItem.Clicked += ToolbarItemFindFriends_Clicked;
            ToolbarItems.Add(findFriendsItem);

            // Header: portrait and name
            var portraitImage = new CachedImage
            {
                WidthRequest = 50,
                HeightRequest = 50
            };
            portraitImage.SetBinding(CachedImage.SourceProperty, "PersonPortraitUri");
            var portraitTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            portraitTap.Tapped += EditPortraitGestureRecognizer_Tapped;
            portraitImage.GestureRecognizers.Add(portraitTap);

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var portraitLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { portraitImage, nameLabel }
            };

            // Followers / following / edit profile
            var followersCaption = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Language.followers,
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            var followersCount = new Label
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = hyperlinkTextColor,
                FontSize = 20
            };
            followersCount.SetBinding(Label.TextProperty, "Followers");
            var followersLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Children = { followersCaption, followersCount }
            };
            var followersTap = new TapGestureRecognizer();
            followersTap.Tapped += FollowersGestureRecognizer_Tapped;
            followersLayout.GestureRecognizers.Add(followersTap);

            var followingCaption = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Language.following,
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            var followingCount = new Label
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = hyperlinkTextColor,
                FontSize = 20
            };
            followingCount.SetBinding(Label.TextProperty, "Following");
            var followingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Children = { followingCaption, followingCount }
            };
            var followingTap = new TapGestureRecognizer();
            followingTap.Tapped += FollowingGestureRecognizer_Tapped;
            followingLayout.GestureRecognizers.Add(followingTap);

            btnEditProfile = new Button
            {
                Text = Language.edit_profile,
                Style = FindStaticResource<Style>("ActionButtonStyle")
            };
            btnEditProfile.Clicked += btnEditProfile_Clicked;

            var associationsGrid = new Grid
            {
                MinimumHeightRequest = 50,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 80 },
                    new ColumnDefinition { Width = 80 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 120 }
                }
            };
            associationsGrid.Children.Add(followersLayout, 0, 0);
            associationsGrid.Children.Add(followingLayout, 1, 0);
            associationsGrid.Children.Add(btnEditProfile, 3, 0);

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5),
                Children =
                {
                    portraitLayout,
                    CreateSeparator(boxBorderColor),
                    associationsGrid
                }
            };

            // Handicap row
            var handicapCaption = new Label
            {
                Text = Language.handicap,
                FontSize = 20,
                TextColor = hyperlinkTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var handicapValue = new Label
            {
                FontSize = 20,
                TextColor = hyperlinkTextColor,
                Padding = new Thickness(5),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold
            };
            handicapValue.SetBinding(Label.TextProperty, "HandicapDisplay");
            var handicapLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                Padding = new Thickness(5),
                Children = { handicapCaption, handicapValue, CreateChevron(hyperlinkTextColor) }
            };
            var handicapTap = new TapGestureRecognizer();
            handicapTap.Tapped += ViewHandicapGestureRecognizer_Tapped;
            handicapLayout.GestureRecognizers.Add(handicapTap);

            // Game analysis row
            var gameAnalysisCaption = new Label
            {
                Text = Language.game_analysis,
                FontSize = 20,
                TextColor = hyperlinkTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var gameAnalysisLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                Padding = new Thickness(5),
                Children = { gameAnalysisCaption, CreateChevron(hyperlinkTextColor) }
            };
            var gameAnalysisTap = new TapGestureRecognizer();
            gameAnalysisTap.Tapped += ViewGameAnalysisGestureRecognizer_Tapped;
            gameAnalysisLayout.GestureRecognizers.Add(gameAnalysisTap);

            // License row
            var licenseCaption = new Label
            {
                Text = Language.license_tier,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var licenseValue = new Label
            {
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold
            };
            licenseValue.SetBinding(Label.TextProperty, "LicenseLevel");
            var licenseLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                Padding = new Thickness(5),
                Children = { licenseCaption, licenseValue }
            };

            // Career statistics
            var careerStatisticsHeader = new Label
            {
                Text = Language.career_statistics,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 20,
                Padding = new Thickness(5),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                BackgroundColor = navigationBarBackgroundColor,
                TextColor = navigationBarTextColor
            };

            var scoringBreakdownLabel = new Label
            {
                Text = Language.scoring_breakdown,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(10, 0, 10, 0)
            };

            chartViewScoring = new ChartView { HeightRequest = 220 };
            chartViewScoring.SetBinding(ChartView.ChartProperty, "CareerStatisticsChart");

            // Putting
            var puttingLabel = new Label
            {
                Text = Language.putting,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(10, 0, 10, 0)
            };

            chartViewPutting = new ChartView { HeightRequest = 180 };
            chartViewPutting.SetBinding(ChartView.ChartProperty, "PuttingStatisticsChart");

            var puttingLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { CreateSeparator(boxBorderColor), puttingLabel, chartViewPutting }
            };
            puttingLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowStatPutts");

            // Driving / fairways
            var drivingLabel = new Label
            {
                Text = Language.driving,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };

            ImageDriveLeft = new Image();
            ImageDriveHit = new Image();
            ImageDriveRight = new Image();

            var fairwaysLeftLabel = CreateFairwayCountLabel("FairwaysLeft", Color.Red);
            var fairwaysHitLabel = CreateFairwayCountLabel("FairwaysHit", Color.Green);
            var fairwaysRightLabel = CreateFairwayCountLabel("FairwaysRight", Color.Red);

            var leftCaption = new Label { Text = Language.left, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Red };
            var hitCaption = new Label { Text = Language.hit, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Green };
            var rightCaption = new Label { Text = Language.right, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Red };

            var drivingGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 50 },
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = 25 },
                    new RowDefinition { Height = 30 }
                }
            };
            drivingGrid.Children.Add(ImageDriveLeft, 0, 1, 0, 4);
            drivingGrid.Children.Add(ImageDriveHit, 1, 2, 0, 4);
            drivingGrid.Children.Add(ImageDriveRight, 2, 3, 0, 4);
            drivingGrid.Children.Add(fairwaysLeftLabel, 0, 1);
            drivingGrid.Children.Add(fairwaysHitLabel, 1, 1);
            drivingGrid.Children.Add(fairwaysRightLabel, 2, 1);
            drivingGrid.Children.Add(leftCaption, 0, 2);
            drivingGrid.Children.Add(hitCaption, 1, 2);
            drivingGrid.Children.Add(rightCaption, 2, 2);

            var notSpecifiedSpan = new Span();
            notSpecifiedSpan.SetBinding(Span.TextProperty, "FairwaysNotSpecified");
            var notSpecifiedLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = Language.missed_fairway_direction_not_specified },
                        new Span { Text = " " },
                        notSpecifiedSpan
                    }
                }
            };

            var drivingLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 0, 10, 0),
                Children = { drivingLabel, drivingGrid, notSpecifiedLabel }
            };

            var fairwaysLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { CreateSeparator(boxBorderColor), drivingLayout }
            };
            fairwaysLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowStatFairways");

            // Titles
            var titleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 120 }
                }
            };
            titleGrid.Children.Add(new Label
            {
                Text = Language.title,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold
            }, 0, 0);
            titleGrid.Children.Add(new Label
            {
                Text = Language.career,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.Bold
            }, 1, 0);

            var careerStatisticsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            careerStatisticsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "CareerStatistics");
            var careerStatisticsTemplate = new CareerStatisticsTemplate { root = this };
            BindableLayout.SetItemTemplate(careerStatisticsLayout, new DataTemplate(careerStatisticsTemplate.LoadDataTemplate));

            var titlesLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 0, 10, 0),
                Children = { titleGrid, careerStatisticsLayout }
            };

            var statisticsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    handicapLayout,
                    CreateSeparator(boxBorderColor),
                    gameAnalysisLayout,
                    CreateSeparator(boxBorderColor),
                    licenseLayout,
                    careerStatisticsHeader,
                    scoringBreakdownLabel,
                    chartViewScoring,
                    puttingLayout,
                    fairwaysLayout,
                    CreateSeparator(boxBorderColor),
                    titlesLayout
                }
            };

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    headerLayout,
                    CreateSeparator(boxBorderColor),
                    new ScrollView { Content = statisticsLayout }
                }
            };
        }

        private static T FindStaticResource<T>(string key)
        {
            // The indexer throws for a missing key, so every key read above must exist in the
            // application's resources.
            return (T)Application.Current.Resources[key];
        }

        private static BoxView CreateSeparator(Color color)
        {
            return new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = color,
                Margin = new Thickness(0, 5)
            };
        }

        private static Image CreateChevron(Color color)
        {
            return new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = new FontImageSource
                {
                    FontFamily = "FA",
                    Glyph = "\uF531",
                    Size = 20,
                    Color = color
                }
            };
        }

        private static Label CreateFairwayCountLabel(string path, Color color)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 28,
                FontAttributes = FontAttributes.Bold,
                TextColor = color
            };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
