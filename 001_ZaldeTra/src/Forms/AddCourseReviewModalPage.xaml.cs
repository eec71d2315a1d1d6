/*
 * Popup form that sends a course review of five ratings and a comment, showing an activity popup
 * during the call.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCourseReviewModalPage : PopupPage
    {
        /// <summary>
        /// Set before the button is pressed; it names the reviewed course.
        /// </summary>
        public Guid CourseId { get; set; }
        public AddCourseReviewModalPage()
        {
            InitializeComponent();
        }

        private async void ButtonAddReview_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

            // With no stored token, the empty-Guid default is parsed and sent.
            await Components.ApiClient.AddCourseReviewAsync(new Guid(Preferences.Get("session_token", Guid.Empty.ToString())),
                CourseId, RatingControlAmenities.Value, RatingControlPrice.Value, RatingControlPlayability.Value,
                RatingControlConditions.Value, RatingControlOverall.Value, EditorComments.Text);

            // Closes both the activity popup and this form.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
