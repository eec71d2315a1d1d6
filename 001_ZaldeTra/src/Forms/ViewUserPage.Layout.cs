/*
 * Builds the profile page's whole view tree in code: a header, follower counts with a follow
 * button, a handicap row, a private-account notice, and a scrolling statistics area with charts,
 * fairway counts and a career list. Nearly every shown value comes from bindings on the
 * ViewUserModel set as BindingContext, so the path strings must match that model's properties.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZaldeTra.Models;
using ZaldeTra.Components;
using Microcharts;
using Microcharts.Forms;
using FFImageLoading.Forms;
using ZaldeTra.Resources;

namespace ZaldeTra.Forms
{
    public partial class ViewUserPage : ContentPage
    {
        Button ButtonToggleFollowUser;
        ChartView chartView;
        ChartView chartViewPutting;
        Image ImageDriveLeft;
        Image ImageDriveHit;
        Image ImageDriveRight;

        private void InitializeComponent()
        {
            Title = Language.profile;
            BindingContext = new ViewUserModel();

            var portrait = new CachedImage { WidthRequest = 50, HeightRequest = 50 };
            portrait.SetBinding(CachedImage.SourceProperty, "PersonPortraitUri");

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var privateIcon = new Image
            {
                Source = new FontImageSource { FontFamily = "FA", Glyph = "\uF023", Size = 16 }
            };
            privateIcon.SetBinding(VisualElement.IsVisibleProperty, "UserInfo.Private");

            var locationLabel = new Label { FontSize = 14 };
            locationLabel.SetBinding(Label.TextProperty, "Location");

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    portrait,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children = { nameLabel, privateIcon }
                            },
                            locationLabel
                        }
                    }
                }
            };

            var followersColumn = CreateCountColumn(Language.followers, "Followers");
            Grid.SetColumn(followersColumn, 0);

            var followingColumn = CreateCountColumn(Language.following, "Following");
            Grid.SetColumn(followingColumn, 1);

            ButtonToggleFollowUser = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                Style = Resource<Style>("ActionButtonStyle")
            };
            ButtonToggleFollowUser.SetBinding(Button.TextProperty, "ToggleFollowingLabel");
            ButtonToggleFollowUser.Clicked += ButtonToggleFollowUser_Clicked;
            Grid.SetColumn(ButtonToggleFollowUser, 3);

            var followGrid = new Grid
            {
                MinimumHeightRequest = 50,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 80 },
                    new ColumnDefinition { Width = 80 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 120 }
                },
                Children = { followersColumn, followingColumn, ButtonToggleFollowUser }
            };

            var handicapValue = new Label
            {
                FontSize = 20,
                TextColor = Resource<Color>("HyperlinkTextColor"),
                Padding = 5,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold
            };
            handicapValue.SetBinding(Label.TextProperty, "HandicapDisplay");

            var handicapRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                Padding = 5,
                Children =
                {
                    new Label
                    {
                        Text = Language.handicap,
                        TextColor = Resource<Color>("HyperlinkTextColor"),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    },
                    handicapValue,
                    new Image
                    {
                        HorizontalOptions = LayoutOptions.End,
                        Source = new FontImageSource
                        {
                            FontFamily = "FA",
                            Glyph = "\uF531",
                            Size = 20,
                            Color = Resource<Color>("HyperlinkTextColor")
                        }
                    }
                }
            };
            handicapRow.SetBinding(VisualElement.IsVisibleProperty, "IsProfileVisible");
            var handicapTap = new TapGestureRecognizer();
            handicapTap.Tapped += TapGestureRecognizer_Tapped;
            handicapRow.GestureRecognizers.Add(handicapTap);

            var privateNotice = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Resource<Color>("WarningMessageBackgroundColor"),
                Padding = 10,
                Children =
                {
                    new Image
                    {
                        HorizontalOptions = LayoutOptions.End,
                        Source = new FontImageSource
                        {
                            FontFamily = "FA",
                            Glyph = "\uF023",
                            Size = 48,
                            Color = Resource<Color>("WarningMessageTextColor")
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Padding = new Thickness(10, 0, 0, 0),
                        Children =
                        {
                            new Label
                            {
                                Text = Language.this_account_is_private,
                                TextColor = Resource<Color>("WarningMessageTextColor"),
                                FontAttributes = FontAttributes.Bold
                            },
                            new Label
                            {
                                Text = Language.follow_account_message,
                                TextColor = Resource<Color>("WarningMessageTextColor"),
                                HorizontalOptions = LayoutOptions.StartAndExpand
                            }
                        }
                    }
                }
            };
            privateNotice.SetBinding(VisualElement.IsVisibleProperty, "IsProfileHidden");

            chartView = new ChartView { HeightRequest = 220 };
            chartView.SetBinding(ChartView.ChartProperty, "CareerStatisticsChart");

            chartViewPutting = new ChartView { HeightRequest = 180 };
            chartViewPutting.SetBinding(ChartView.ChartProperty, "PuttingStatisticsChart");

            var puttingSection = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    CreateSeparator(),
                    new Label
                    {
                        Text = Language.putting,
                        FontSize = 20,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        Padding = new Thickness(10, 0, 10, 0)
                    },
                    chartViewPutting
                }
            };
            puttingSection.SetBinding(VisualElement.IsVisibleProperty, "ShowStatPutts");

            ImageDriveLeft = new Image();
            ImageDriveHit = new Image();
            ImageDriveRight = new Image();

            var fairwaysGrid = new Grid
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
            fairwaysGrid.Children.Add(ImageDriveLeft, 0, 1, 0, 4);
            fairwaysGrid.Children.Add(ImageDriveHit, 1, 2, 0, 4);
            fairwaysGrid.Children.Add(ImageDriveRight, 2, 3, 0, 4);
            fairwaysGrid.Children.Add(CreateFairwayCount("FairwaysLeft", Color.Red), 0, 1);
            fairwaysGrid.Children.Add(CreateFairwayCount("FairwaysHit", Color.Green), 1, 1);
            fairwaysGrid.Children.Add(CreateFairwayCount("FairwaysRight", Color.Red), 2, 1);
            fairwaysGrid.Children.Add(new Label { Text = Language.left, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Red }, 0, 2);
            fairwaysGrid.Children.Add(new Label { Text = Language.hit, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Green }, 1, 2);
            fairwaysGrid.Children.Add(new Label { Text = Language.right, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Red }, 2, 2);

            var notSpecifiedCount = new Span();
            notSpecifiedCount.SetBinding(Span.TextProperty, "FairwaysNotSpecified");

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
                        notSpecifiedCount
                    }
                }
            };

            var drivingSection = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    CreateSeparator(),
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Padding = new Thickness(10, 0, 10, 0),
                        Children =
                        {
                            new Label
                            {
                                Text = Language.driving,
                                FontSize = 20,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start
                            },
                            fairwaysGrid,
                            notSpecifiedLabel
                        }
                    }
                }
            };
            drivingSection.SetBinding(VisualElement.IsVisibleProperty, "ShowStatFairways");

            var careerHeader = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 120 }
                }
            };
            careerHeader.Children.Add(new Label { Text = Language.title, HorizontalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold }, 0, 0);
            careerHeader.Children.Add(new Label { Text = Language.career, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold }, 1, 0);

            var careerList = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            careerList.SetBinding(BindableLayout.ItemsSourceProperty, "CareerStatistics");
            BindableLayout.SetItemTemplate(careerList, new DataTemplate(new CareerStatisticsTemplate { root = this }.LoadDataTemplate));

            var statistics = new ScrollView
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new Label
                        {
                            Text = Language.career_statistics,
                            HorizontalOptions = LayoutOptions.Fill,
                            FontSize = 20,
                            Padding = 5,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            BackgroundColor = Resource<Color>("NavigationBarBackgroundColor"),
                            TextColor = Resource<Color>("NavigationBarTextColor")
                        },
                        new Label
                        {
                            Text = Language.scoring_breakdown,
                            FontSize = 20,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Padding = new Thickness(10, 0, 10, 0)
                        },
                        chartView,
                        puttingSection,
                        drivingSection,
                        CreateSeparator(),
                        new StackLayout
                        {
                            Orientation = StackOrientation.Vertical,
                            Padding = new Thickness(10, 0, 10, 0),
                            Children = { careerHeader, careerList }
                        }
                    }
                }
            };
            statistics.SetBinding(VisualElement.IsVisibleProperty, "IsProfileVisible");

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 5,
                Children =
                {
                    header,
                    CreateSeparator(),
                    followGrid,
                    CreateSeparator(),
                    handicapRow,
                    privateNotice,
                    statistics
                }
            };
        }

        /// <summary>
        /// A missing key, or a value of another type, throws instead of giving a default.
        /// </summary>
        static T Resource<T>(string key) => (T)Application.Current.Resources[key];

        static BoxView CreateSeparator()
        {
            return new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Resource<Color>("BoxBorderColor"),
                Margin = new Thickness(0, 5)
            };
        }

        /// <summary>
        /// The caption is cut at its tail so it fits the 80-unit grid columns.
        /// </summary>
        static StackLayout CreateCountColumn(string caption, string countPath)
        {
            var count = new Label
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 20
            };
            count.SetBinding(Label.TextProperty, countPath);

            return new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label
                    {
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = caption,
                        FontSize = 14,
                        LineBreakMode = LineBreakMode.TailTruncation
                    },
                    count
                }
            };
        }

        /// <summary>
        /// These counts go in grid row 1, drawn over the drive images that span all four rows.
        /// </summary>
        static Label CreateFairwayCount(string path, Color color)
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
