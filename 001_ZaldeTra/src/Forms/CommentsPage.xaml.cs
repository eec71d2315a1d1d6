/*
 * Shows the comments of one round in a list and lets the user add one through a popup. Each time
 * the page appears, it reloads comments from the API using the stored session token and RoundId,
 * and records how many there are. A successful add sends the new count to news-feed listeners,
 * then reloads the list.
 */
using System;
using FFImageLoading.Forms;
using ZaldeTra.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;

using ZaldeTra.Components;
using ZaldeTra.Models;
using ZaldeTra.Messages;

namespace ZaldeTra.Forms
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class CommentsPage : ContentPage
	{
		/// <summary>
		/// Must be set before the page appears; while it is Guid.Empty, nothing is loaded or added.
		/// </summary>
		public Guid RoundId { get; set; }
		/// <summary>
		/// Keeps its previous value when the API returns null.
		/// </summary>
		public int CommentCount { get; set; }

		public CommentsPage ()
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			Refresh_Page();
		}

		private async void Refresh_Page()
		{
			var sessionToken = Preferences.Get("session_token", "");
			if (!string.IsNullOrEmpty(sessionToken))
			{
				if (!RoundId.Equals(Guid.Empty))
				{
					// new Guid throws if the stored token is not valid Guid text.
					var comments = await ApiClient.GetScoreCommentsAsync(new Guid(sessionToken), RoundId);
					commentsListView.ItemsSource = comments;
					if( comments != null)
                    {
						CommentCount = comments.Count;
                    }
				}
			}
		}

		private async void CommentsPage_CommentAdded(object sender, string e)
		{
			var session_token = Preferences.Get("session_token", "");
			if (!string.IsNullOrEmpty(session_token))
			{
				if(!RoundId.Equals(Guid.Empty))
				{
					if(!string.IsNullOrEmpty( e))
					{
						// The activity popup is popped after the call whether or not the add
						// succeeded.
						await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
						bool bAdded = await ApiClient.AddCommentAsync(new Guid(session_token), RoundId, e);
						if (bAdded)
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								// With 4 comments loaded, the message carries 5 before the reload
								// recounts.
								MessagingCenter.Send<NewsFeedCommentUpdateMessage>( new NewsFeedCommentUpdateMessage() { RoundID = RoundId, CommentCount = CommentCount + 1 }, "NewsFeedCommentUpdate");
								Refresh_Page();
							});
						}
						await PopupNavigation.Instance.PopAsync(true);
					}
				}
			}
		}

		private async void ButtonAddComment_Clicked(object sender, EventArgs e)
		{
			AddCommentModalPage newPage = new AddCommentModalPage();
			// Each click creates a new popup and subscribes this handler to it.
			newPage.CommentAdded += CommentsPage_CommentAdded;
			await PopupNavigation.Instance.PushAsync(newPage, true);
		}

    }

};
