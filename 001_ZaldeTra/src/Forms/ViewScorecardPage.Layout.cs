/*
 * Builds the scorecard page in code, with two grouped radio-button tabs above the front and back
 * hole lists.
 */
using ZaldeTra.Resources;
using Xamarin.Forms;

namespace ZaldeTra.Forms
{
    public partial class ViewScorecardPage : ContentPage
    {
        private Label LabelScorecardFront, LabelScorecardBack;
        private RadioButton RadioButtonScorecardFront, RadioButtonScorecardBack;
        private FlexLayout StackLayoutScorecardFront, StackLayoutScorecardBack;
        private ContentView ContentViewScorecardFront, ContentViewScorecardBack;

        /// <summary>
        /// Both FlexLayouts share one row template, and the front tab starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            var scorecardListViewTemplate = new DataTemplate(CreateScorecardRow);
            var pageResources = new ResourceDictionary();
            pageResources.Add("ScorecardListViewTemplate", scorecardListViewTemplate);
            Resources = pageResources;

            BackgroundColor = (Color)Application.Current.Resources["ApplicationSafeAreaBackgroundColor"];
            SetBinding(TitleProperty, new Binding("Title"));
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var tabsGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*,*"),
                MinimumHeightRequest = 60,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = (Color)Application.Current.Resources["NavigationBarBackgroundColor"],
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            LabelScorecardFront = new Label
            {
                Text = Language.front,
                Padding = new Thickness(5, 10),
                TextColor = Color.White,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start
            };
            LabelScorecardFront.SetBinding(IsEnabledProperty, new Binding("FrontNineEnabled"));

            RadioButtonScorecardFront = new RadioButton
            {
                IsChecked = true,
                ControlTemplate = (ControlTemplate)Application.Current.Resources["RadioButtonTabHeader"],
                GroupName = "Tabs"
            };
            Grid.SetColumn(RadioButtonScorecardFront, 0);
            RadioButtonScorecardFront.CheckedChanged += RadioButtonTabs_CheckedChanged;
            RadioButtonScorecardFront.Content = LabelScorecardFront;
            tabsGrid.Children.Add(RadioButtonScorecardFront);

            LabelScorecardBack = new Label
            {
                Text = Language.back,
                Padding = new Thickness(5, 10),
                TextColor = Color.White,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start
            };
            LabelScorecardBack.SetBinding(IsEnabledProperty, new Binding("BackNineEnabled"));

            RadioButtonScorecardBack = new RadioButton
            {
                ControlTemplate = (ControlTemplate)Application.Current.Resources["RadioButtonTabHeader"],
                GroupName = "Tabs"
            };
            Grid.SetColumn(RadioButtonScorecardBack, 1);
            RadioButtonScorecardBack.CheckedChanged += RadioButtonTabs_CheckedChanged;
            RadioButtonScorecardBack.Content = LabelScorecardBack;
            tabsGrid.Children.Add(RadioButtonScorecardBack);

            var innerLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            innerLayout.Children.Add(tabsGrid);

            StackLayoutScorecardFront = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Wrap = FlexWrap.Wrap,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            BindableLayout.SetItemTemplate(StackLayoutScorecardFront, scorecardListViewTemplate);
            StackLayoutScorecardFront.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("FrontNine"));

            var frontScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Both,
                Padding = new Thickness(5, 0, 5, 5),
                HorizontalOptions = LayoutOptions.Center,
                Content = StackLayoutScorecardFront
            };

            ContentViewScorecardFront = new ContentView { Content = frontScrollView };
            innerLayout.Children.Add(ContentViewScorecardFront);

            StackLayoutScorecardBack = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Wrap = FlexWrap.Wrap,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            BindableLayout.SetItemTemplate(StackLayoutScorecardBack, scorecardListViewTemplate);
            StackLayoutScorecardBack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("BackNine"));

            var backScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Both,
                Padding = new Thickness(5, 0, 5, 5),
                Content = StackLayoutScorecardBack
            };

            ContentViewScorecardBack = new ContentView
            {
                HorizontalOptions = LayoutOptions.Center,
                Content = backScrollView
            };
            innerLayout.Children.Add(ContentViewScorecardBack);

            var outerLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            outerLayout.Children.Add(innerLayout);

            Content = outerLayout;
        }
    }
}
