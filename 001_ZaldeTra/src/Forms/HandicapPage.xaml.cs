/*
 * Fetches a person's handicap for the stored session and shows it. Each time the page appears, the
 * saved session token and PersonId go to ApiClient, and the returned index, item list and mode
 * decide what the page shows.
 */
using ZaldeTra.Components;
using ZaldeTra.Models;
using System;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HandicapPage : ContentPage
    {
        public Guid PersonId { get; set; }

        /// <summary>
        /// Holds the last response, or null when no session token is stored.
        /// </summary>
        private WebApiHandicapResponse handicapInfo;

        public HandicapPage()
        {
            InitializeComponent();
            // The logo is an embedded resource in the assembly that holds this page.
            ImageIsGhin.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.ghinlogo.png", typeof(HandicapPage).GetTypeInfo().Assembly);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshing here reloads the data every time the page comes back into view.
            Refresh_Page();
        }

        private async void Refresh_Page()
        {
            // A missing preference comes back as the empty string, so a user with no saved session
            // takes the first branch.
            string sessionToken = Preferences.Get("session_token", "");
            if (string.IsNullOrEmpty(sessionToken))
            {
                handicapInfo = null;
                // Only the list is cleared; the index label keeps its previous text.
                handicapListView.ItemsSource = null;
            }
            else
            {
                // The stored token must be in Guid format, or the Guid constructor throws.
                handicapInfo = await ApiClient.GetHandicapAsync(new System.Guid(sessionToken), PersonId);
                if (handicapInfo != null)
                {
                    lblHandicapDiff.Text = Convert.ToString(handicapInfo.HandicapIndex);
                    handicapListView.ItemsSource = handicapInfo.HandicapItems;

                    // The mode picks which sections are shown; any mode other than OV, GF or GH
                    // leaves visibility as it was.
                    if ("OV".Equals(handicapInfo.HandicapMode))
                    {
                        ContentViewHandicapOverride.IsVisible = true;
                        ContentViewHandicapGhin.IsVisible = false;
                        ContentViewHandicapItems.IsVisible = false;
                    }
                    else if ("GF".Equals(handicapInfo.HandicapMode))
                    {
                        ContentViewHandicapOverride.IsVisible = false;
                        ContentViewHandicapGhin.IsVisible = false;
                        ContentViewHandicapItems.IsVisible = true;
                    }
                    else if ("GH".Equals(handicapInfo.HandicapMode))
                    {
                        ContentViewHandicapOverride.IsVisible = false;
                        ContentViewHandicapGhin.IsVisible = true;
                        ContentViewHandicapItems.IsVisible = true;
                    }
                }
            }
        }
    }
}
