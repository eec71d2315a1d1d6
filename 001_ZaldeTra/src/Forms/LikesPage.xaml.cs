/*
 * Fills a list with the likes for one round when the page appears, fetched through ApiClient with
 * the stored session token, and keeps them so later appearances skip the call.
 */
using ZaldeTra.Components;
using ZaldeTra.Models;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LikesPage : ContentPage
    {
		/// <summary>
		/// A non-empty collection here stops further fetches.
		/// </summary>
		ObservableCollection<ScoreLike> scoreLikes;

		public Guid RoundId { get; set; }

		public LikesPage()
        {
            InitializeComponent();
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Refresh_Page();
		}

		async void Refresh_Page() {
			// An empty token clears the list; otherwise it is parsed as a Guid.
			string sToken = Preferences.Get("session_token", "");
			if(string.IsNullOrEmpty(sToken))
            {
				scoreLikes = null;
				likesListView.ItemsSource = null;
			} else if(!RoundId.Equals(Guid.Empty))
            {
				if((scoreLikes is null) || scoreLikes.Count == 0)
                {
					scoreLikes = await ApiClient.GetLikesAsync(new Guid(sToken), RoundId);

					// A null or empty result leaves the current ItemsSource in place.
					if (!(scoreLikes is null) && scoreLikes.Count > 0)
					{
						likesListView.ItemsSource = scoreLikes;					
					}
				}
            }
		}
    }
}
