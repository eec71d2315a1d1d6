/*
 * Builds the gear-view page in code: a Save toolbar item, a three-column row of radio buttons
 * acting as tab headers, a header bound to the gear's image, description and business name, then
 * the edit form and the driving and approach statistics views stacked in one vertical layout.
 * Every binding is by property-name string, so the views fill in only once the page's binding
 * context exposes those names. The edit view starts visible and both statistics views start
 * hidden. Every tab button raises the same RadioButtonTabs_CheckedChanged handler.
 */
using FFImageLoading.Forms;
using ZaldeTra.Controls;
using Microcharts.Forms;
using System;
using Xamarin.Forms;
using Language = ZaldeTra.Resources.Language;

namespace ZaldeTra.Forms
{
	public partial class ViewGearPage : ContentPage
	{
		/// <summary>
		/// These fields are assigned only inside InitializeComponent, so they stay null until it
		/// has run.
		/// </summary>
		private Grid GridRadioButtons;
		private Label LabelDrivingStats, LabelApproachStats;
		private RadioButton RadioButtonDriveStatistics, RadioButtonApproachStatistics, RadioButtonEditGear;
		private ContentView ContentViewEditGear, ContentViewDriveStatistics, ContentViewApproachStatistics;
		private Image ImageDriveLeft, ImageDriveHit, ImageDriveRight;
		private ChartView driveScoringChart, approachScoringChart, approachPuttingChart;

		private void InitializeComponent()
		{
			Title = Language.view_gear;

			var saveItem = new ToolbarItem
			{
				Order = ToolbarItemOrder.Primary,
				Priority = 1,
				Text = Language.save
			};
			saveItem.Clicked += btnSaveGear_Clicked;
			ToolbarItems.Add(saveItem);

			var rootLayout = new StackLayout { Orientation = StackOrientation.Vertical };

			// Tab header row
			GridRadioButtons = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				},
				MinimumHeightRequest = 60,
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = (Color)GetStaticResource("NavigationBarBackgroundColor"),
				Padding = new Thickness(0),
				Margin = new Thickness(0)
			};

			LabelDrivingStats = CreateTabLabel(Language.driving);
			RadioButtonDriveStatistics = CreateTabRadioButton(0, LabelDrivingStats);
			RadioButtonDriveStatistics.SetBinding(VisualElement.IsVisibleProperty, "HasDriveStats");
			GridRadioButtons.Children.Add(RadioButtonDriveStatistics);

			LabelApproachStats = CreateTabLabel(Language.approach);
			RadioButtonApproachStatistics = CreateTabRadioButton(1, LabelApproachStats);
			RadioButtonApproachStatistics.SetBinding(VisualElement.IsVisibleProperty, "HasApproachStats");
			GridRadioButtons.Children.Add(RadioButtonApproachStatistics);

			RadioButtonEditGear = CreateTabRadioButton(2, CreateTabLabel(Language.edit));
			GridRadioButtons.Children.Add(RadioButtonEditGear);

			rootLayout.Children.Add(GridRadioButtons);

			// Gear header with image, description and business name
			var headerGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(48) },
					new ColumnDefinition { Width = GridLength.Star }
				},
				ColumnSpacing = 5,
				Padding = new Thickness(5)
			};

			var gearImage = new CachedImage
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = 48,
				HeightRequest = 48,
				DownsampleToViewSize = true
			};
			gearImage.SetBinding(CachedImage.SourceProperty, "ImageUri");
			Grid.SetColumn(gearImage, 0);
			headerGrid.Children.Add(gearImage);

			var headerTextLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetColumn(headerTextLayout, 1);

			var descriptionLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				Style = (Style)GetStaticResource("ListViewTitle")
			};
			descriptionLabel.SetBinding(Label.TextProperty, "Description");
			headerTextLayout.Children.Add(descriptionLabel);

			var businessNameLabel = new Label { Style = (Style)GetStaticResource("ListViewSubtitle") };
			businessNameLabel.SetBinding(Label.TextProperty, "BusinessName");
			headerTextLayout.Children.Add(businessNameLabel);

			headerGrid.Children.Add(headerTextLayout);
			rootLayout.Children.Add(headerGrid);

			// Edit tab
			var editLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(10)
			};

			var descriptionEntry = new FloatEntryControl();
			descriptionEntry.SetValue(FloatEntryControl.TitleProperty, Language.description);
			descriptionEntry.SetBinding(FloatEntryControl.TextProperty, "EquipmentSubType");
			editLayout.Children.Add(descriptionEntry);

			var distanceEntry = new FloatEntryControl();
			distanceEntry.SetValue(FloatEntryControl.TitleProperty, Language.distance);
			distanceEntry.SetBinding(FloatEntryControl.TextProperty, "Distance");
			distanceEntry.SetValue(FloatEntryControl.KeyboardProperty, Keyboard.Numeric);
			editLayout.Children.Add(distanceEntry);

			var retiredGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(60) }
				},
				Padding = new Thickness(0, 20, 0, 0)
			};

			var retiredLabel = new Label
			{
				FontSize = 18,
				Text = Language.retired,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(retiredLabel, 0);
			Grid.SetColumn(retiredLabel, 0);
			retiredGrid.Children.Add(retiredLabel);

			var retiredSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
			retiredSwitch.SetBinding(Switch.IsToggledProperty, "Deleted");
			Grid.SetRow(retiredSwitch, 0);
			Grid.SetColumn(retiredSwitch, 1);
			retiredGrid.Children.Add(retiredSwitch);

			editLayout.Children.Add(retiredGrid);

			ContentViewEditGear = new ContentView { Content = editLayout };
			rootLayout.Children.Add(ContentViewEditGear);

			// Driving statistics tab
			var driveLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(5)
			};

			driveLayout.Children.Add(CreateSectionLabel(Language.driving, default(Thickness)));

			var fairwayGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(50) },
					new RowDefinition { Height = new GridLength(30) },
					new RowDefinition { Height = new GridLength(25) },
					new RowDefinition { Height = new GridLength(30) }
				}
			};

			ImageDriveLeft = CreateFairwayImage(0);
			fairwayGrid.Children.Add(ImageDriveLeft);
			ImageDriveHit = CreateFairwayImage(1);
			fairwayGrid.Children.Add(ImageDriveHit);
			ImageDriveRight = CreateFairwayImage(2);
			fairwayGrid.Children.Add(ImageDriveRight);

			fairwayGrid.Children.Add(CreateFairwayValueLabel(0, "FairwaysLeftDisplay", Color.Red));
			fairwayGrid.Children.Add(CreateFairwayValueLabel(1, "FairwaysHitDisplay", Color.Green));
			fairwayGrid.Children.Add(CreateFairwayValueLabel(2, "FairwaysRightDisplay", Color.Red));

			fairwayGrid.Children.Add(CreateFairwayCaptionLabel(0, Language.left, Color.Red));
			fairwayGrid.Children.Add(CreateFairwayCaptionLabel(1, Language.hit, Color.Green));
			fairwayGrid.Children.Add(CreateFairwayCaptionLabel(2, Language.right, Color.Red));

			driveLayout.Children.Add(fairwayGrid);

			var notSpecifiedValueSpan = new Span();
			notSpecifiedValueSpan.SetBinding(Span.TextProperty, "FairwaysNotSpecifiedDisplay");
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
						notSpecifiedValueSpan
					}
				}
			};
			driveLayout.Children.Add(notSpecifiedLabel);

			driveLayout.Children.Add(CreateSeparator());
			driveLayout.Children.Add(CreateSectionLabel(Language.scoring_breakdown, new Thickness(10, 0, 10, 0)));

			driveScoringChart = new ChartView { HeightRequest = 220 };
			driveScoringChart.SetBinding(ChartView.ChartProperty, "DriveScoringChart");
			driveLayout.Children.Add(driveScoringChart);

			ContentViewDriveStatistics = new ContentView
			{
				IsVisible = false,
				Content = new ScrollView
				{
					VerticalOptions = LayoutOptions.StartAndExpand,
					Content = driveLayout
				}
			};
			rootLayout.Children.Add(ContentViewDriveStatistics);

			// Approach statistics tab
			var approachLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(5)
			};

			approachLayout.Children.Add(CreateSectionLabel(Language.approach, new Thickness(10, 0, 10, 0)));

			var statGrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Star }
				},
				ColumnSpacing = 5,
				Padding = new Thickness(5),
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			statGrid.Children.Add(CreateStatFrame(0, Color.FromHex("#AAD4EDDA"), Color.FromHex("#155724"), "GIRPercentDisplay", "GIR %"));
			statGrid.Children.Add(CreateStatFrame(1, Color.FromHex("#AAD6D8DB"), Color.FromHex("#383D41"), "Avg1stPuttDistanceDisplay", "Avg Putt Distance/GIR"));
			statGrid.Children.Add(CreateStatFrame(2, Color.FromHex("#AAD6D8DB"), Color.FromHex("#383D41"), "PuttsPerGIRDisplay", "Avg # Putts/GIR"));

			approachLayout.Children.Add(statGrid);
			approachLayout.Children.Add(CreateSectionLabel(Language.scoring_breakdown, new Thickness(10, 0, 10, 0)));

			approachScoringChart = new ChartView { HeightRequest = 220 };
			approachScoringChart.SetBinding(ChartView.ChartProperty, "ApproachScoringChart");
			approachLayout.Children.Add(approachScoringChart);

			var puttingLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			puttingLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowStatPutts");
			puttingLayout.Children.Add(CreateSeparator());
			puttingLayout.Children.Add(CreateSectionLabel(Language.putting, new Thickness(10, 0, 10, 0)));

			approachPuttingChart = new ChartView { HeightRequest = 180 };
			approachPuttingChart.SetBinding(ChartView.ChartProperty, "ApproachPuttingChart");
			puttingLayout.Children.Add(approachPuttingChart);

			approachLayout.Children.Add(puttingLayout);

			ContentViewApproachStatistics = new ContentView
			{
				IsVisible = false,
				Content = new ScrollView
				{
					VerticalOptions = LayoutOptions.StartAndExpand,
					Content = approachLayout
				}
			};
			rootLayout.Children.Add(ContentViewApproachStatistics);

			Content = rootLayout;
		}

		/// <summary>
		/// Looks in the page's own dictionary first, then falls back to the application's, whose
		/// indexer throws if the key is missing there too. Callers cast the result, so a value of
		/// the wrong type also throws.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		private Label CreateTabLabel(string text)
		{
			return new Label
			{
				Text = text,
				Padding = new Thickness(5, 10),
				TextColor = Color.White,
				FontSize = 14,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Start
			};
		}

		private RadioButton CreateTabRadioButton(int column, Label content)
		{
			var radioButton = new RadioButton
			{
				ControlTemplate = (ControlTemplate)GetStaticResource("RadioButtonTabHeader"),
				GroupName = "Tabs",
				Content = content
			};
			Grid.SetColumn(radioButton, column);
			radioButton.CheckedChanged += RadioButtonTabs_CheckedChanged;
			return radioButton;
		}

		private static Label CreateSectionLabel(string text, Thickness padding)
		{
			return new Label
			{
				Text = text,
				FontSize = 20,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				Padding = padding
			};
		}

		/// <summary>
		/// The image spans all four rows, so the value label (row 1) and caption label (row 2)
		/// added later are drawn on top of it. No source is set here.
		/// </summary>
		private static Image CreateFairwayImage(int column)
		{
			var image = new Image();
			Grid.SetRow(image, 0);
			Grid.SetColumn(image, column);
			Grid.SetRowSpan(image, 4);
			return image;
		}

		private static Label CreateFairwayValueLabel(int column, string bindingPath, Color color)
		{
			var label = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 28,
				FontAttributes = FontAttributes.Bold,
				TextColor = color
			};
			label.SetBinding(Label.TextProperty, bindingPath);
			Grid.SetRow(label, 1);
			Grid.SetColumn(label, column);
			return label;
		}

		private static Label CreateFairwayCaptionLabel(int column, string text, Color color)
		{
			var label = new Label
			{
				Text = text,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = color
			};
			Grid.SetRow(label, 2);
			Grid.SetColumn(label, column);
			return label;
		}

		private BoxView CreateSeparator()
		{
			return new BoxView
			{
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Color = (Color)GetStaticResource("BoxBorderColor"),
				Margin = new Thickness(0, 5)
			};
		}

		/// <summary>
		/// The border colour doubles as the text colour of both labels, so each frame needs only
		/// one accent. The negative horizontal margins let the text widen past the frame's padding.
		/// </summary>
		private static Frame CreateStatFrame(int column, Color background, Color border, string bindingPath, string caption)
		{
			var valueLabel = new Label
			{
				FontSize = 32,
				FontAttributes = FontAttributes.Bold,
				Margin = new Thickness(-15, -10),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = border,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			valueLabel.SetBinding(Label.TextProperty, bindingPath);

			var captionLabel = new Label
			{
				Text = caption,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				Margin = new Thickness(-15, 0),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = border
			};

			var frame = new Frame
			{
				BackgroundColor = background,
				BorderColor = border,
				CornerRadius = 5,
				HasShadow = false,
				Content = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					Children = { valueLabel, captionLabel }
				}
			};
			Grid.SetColumn(frame, column);
			return frame;
		}
	}
}
