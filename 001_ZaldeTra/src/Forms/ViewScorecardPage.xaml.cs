/*
 * Shows a scored round as a scorecard with front and back tabs. InitializePage builds and binds a
 * ViewScorecardModel from a ScoreDetail and picks the starting tab, and the radio-button handler
 * switches tabs afterwards. Orientation is unlocked while the page is visible and set back to
 * portrait when it leaves, via "ScreenOrientationMode" messages.
 */
using ZaldeTra.Messages;
using ZaldeTra.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewScorecardPage : ContentPage
    {
        private ViewScorecardModel model;

        public ViewScorecardPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reset Orientation
            MessagingCenter.Send(new ScreenOrientationMessage() { RequestedOrientation = ScreenOrientationEnum.Unspecified }, "ScreenOrientationMode");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Reset Orientation
            MessagingCenter.Send(new ScreenOrientationMessage() { RequestedOrientation = ScreenOrientationEnum.Portrait }, "ScreenOrientationMode");
        }

        /// <summary>
        /// Defaults to the front tab, then hides whichever half the model disables; always returns
        /// true.
        /// </summary>
        public bool InitializePage(ScoreDetail score)
        {
            model = new ViewScorecardModel();
            model.PopulateFromScoreDetail(score);
            BindingContext = model;
            ContentViewScorecardFront.IsVisible = true;
            ContentViewScorecardBack.IsVisible = false;
            RadioButtonScorecardFront.IsChecked = true;
            // With the front nine disabled, the back view is shown and the front tab and its label
            // are hidden.
            if (!model.FrontNineEnabled)
            {
                ContentViewScorecardBack.IsVisible = true;
                ContentViewScorecardFront.IsVisible = false;
                RadioButtonScorecardBack.IsChecked = true;
                RadioButtonScorecardFront.IsVisible = false;
                LabelScorecardFront.Text = "";
            }
            
            // Runs after the front-nine check, so when both halves are disabled this block wins:
            // the front view is shown and the back tab is hidden.
            if (!model.BackNineEnabled)
            {
                ContentViewScorecardFront.IsVisible = true;
                ContentViewScorecardBack.IsVisible = false;
                RadioButtonScorecardFront.IsChecked = true;
                RadioButtonScorecardBack.IsChecked = false;
                RadioButtonScorecardBack.IsVisible = false;
                LabelScorecardBack.Text = "";
            }
           
            return true;
        }

        /// <summary>
        /// Shows only the view of the checked tab; if neither button is checked, visibility is left
        /// as it was.
        /// </summary>
        void RadioButtonTabs_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            if (RadioButtonScorecardFront.IsChecked)
            {
                ContentViewScorecardFront.IsVisible = true;
                ContentViewScorecardBack.IsVisible = false;
            }
            else if (RadioButtonScorecardBack.IsChecked)
            {
                ContentViewScorecardFront.IsVisible = false;
                ContentViewScorecardBack.IsVisible = true;
            }
        }
    }
}
