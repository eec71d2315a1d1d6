/*
 * Popup page that reports a problem with a course: on button click it shows an activity popup,
 * sends the stored session token, course name and editor text to the API, then closes every popup.
 */
using ZaldeTra.Components;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportProblemModalPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public string CourseName { get; set; }
        public Guid CourseId { get; set; }
        public ReportProblemModalPage()
        {
            InitializeComponent();
        }

        public async void ButtonReportProblem_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

            // With no stored token, the fallback is a Guid's own string form, so the Guid
            // constructor still parses it.
            var session_token = Preferences.Get("session_token", new Guid().ToString());
            await ApiClient.ReportProblemAsync(
                    new Guid(session_token),
                    CourseName,
                    EditorProblem.Text);

            // Closes the activity popup and this page together.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
