/*
 * Shows two paged news feeds, following and personal, requested from the API with 0 and 1 as the
 * last argument and kept in infinite-scroll collections on one shared NewsFeedModel. That model
 * also holds the session token, the page numbers, the more-pages flags and the working flags. A
 * feed loads page 1 when its tab is shown while its page number is still 0. Scrolling then fetches
 * later pages until an empty page ends that feed, and pull-to-refresh starts again at page 1. The
 * chosen tab is saved in preferences and restored on construction, and a new-round message puts
 * the item at the top of both feeds and counts toward a rate-app prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using ZaldeTra.Messages;
using ZaldeTra.Models;
using ZaldeTra.Components;

namespace ZaldeTra.Forms
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsFeedPage : ContentPage
    {
        /// <summary>
        /// Holds the state that the collection lambdas, the message handler and the event handlers
        /// all share; it is created in the constructor before any of them is set up.
        /// </summary>
        private NewsFeedModel model { get; set; }

        public NewsFeedPage()
        {
            InitializeComponent();

            model = new NewsFeedModel();
            // The token is read once here, and new Guid throws if the stored text is not a valid
            // GUID. The like handler reads the token from preferences again instead of using this
            // copy.
            model.SessionToken = new Guid(Preferences.Get("session_token", Guid.Empty.ToString()));

            model.FollowingNewsItems = new InfiniteScrollCollection<NewsFeedItem>()
            {
                OnCanLoadMore = () =>
                {
                    // Once the feed has ended, this also clears the list's refreshing indicator so
                    // it does not stay on.
                    if (!model.FollowingLoadMore)
                    {
                        ListViewFollowing.IsRefreshing = false;
                    }

                    return model.FollowingLoadMore;
                },
                OnLoadMore = async () =>
                {
                    model.IsWorkingFollowing = true;
                    // A busy popup covers the request and is popped after it, before the items are
                    // returned.
                    await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
                    // The page number goes up before the request, so after a refresh to page 1 the
                    // first load-more asks for page 2.
                    model.FollowingPageNumber++;
                    // A null result is treated the same as an empty page.
                    List<NewsFeedItem> items = await ApiClient.GetNewsFeedAsync(model.SessionToken, model.FollowingPageNumber, 0) ?? new List<NewsFeedItem>();
                    // An empty page, or a failed request, ends the feed. It turns off further loads
                    // for this feed until a refresh, and the empty list is still returned so nothing
                    // is appended.
                    if (items.Count == 0)
                    {
                        model.FollowingLoadMore = false;
                    }

                    await PopupNavigation.Instance.PopAsync();
                    model.IsWorkingFollowing = false;
                    return items;
                }
            };

            model.PersonalNewsItems = new InfiniteScrollCollection<NewsFeedItem>()
            {
                OnCanLoadMore = () =>
                {
                    if (!model.PersonalLoadMore)
                    {
                        ListViewPersonal.IsRefreshing = false;
                    }

                    return model.PersonalLoadMore;
                },
                OnLoadMore = async () =>
                {
                    model.IsWorkingPersonal = true;
                    await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
                    model.PersonalPageNumber++;
                    // The personal feed repeats the following feed's steps with its own page
                    // number, flags and list, passing 1 instead of 0 as the last argument.
                    List<NewsFeedItem> items = await ApiClient.GetNewsFeedAsync(model.SessionToken, model.PersonalPageNumber, 1) ?? new List<NewsFeedItem>();
                    if (items.Count == 0)
                    {
                        model.PersonalLoadMore = false;
                    }

                    await PopupNavigation.Instance.PopAsync();
                    model.IsWorkingPersonal = false;
                    return items;
                }
            };

            // New round was created
            MessagingCenter.Subscribe<AddNewsFeedItemMessage>(this, "AddNewsFeedItem", message =>
            {
                // A message without an item is ignored.
                if (message.NewsItem != null)
                {
                    // The same item object goes at index 0 of both feeds, and each list scrolls to
                    // it without animation, so it is on screen whichever tab is open.
                    model.FollowingNewsItems.Insert(0, message.NewsItem);
                    ListViewFollowing.ScrollTo(message.NewsItem, ScrollToPosition.Start, false);
                    model.PersonalNewsItems.Insert(0, message.NewsItem);
                    ListViewPersonal.ScrollTo(message.NewsItem, ScrollToPosition.Start, false);
                    // Assumes the main page is a NavigationPage whose root is the TabbedPage
                    // holding this page, or the casts throw. Making this page current brings the
                    // news tab forward.
                    TabbedPage tabbedPage = (TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage;
                    tabbedPage.CurrentPage = this;
                    // Every new round counts once toward the rate-app prompt.
                    CheckShowRateAppDialog();
                }
            });

            // Set the newsItems that will be selected initially, following or personal
            int selectedIndex = Preferences.Get("newsfeed_selectedindex", 0);
            // A stored 0 shows the following feed and a 1 shows the personal feed; any other value
            // changes neither view nor button here. The analytics event records which feed was
            // opened.
            if (selectedIndex == 0)
            {
                ContentViewFollowing.IsVisible = true;
                ContentViewPersonal.IsVisible = false;
                RadioButtonFollowing.IsChecked = true;
                App.Analytics.LogEvent("view_news_following");
            }
            else if (selectedIndex == 1)
            {
                ContentViewFollowing.IsVisible = false;
                ContentViewPersonal.IsVisible = true;
                RadioButtonPersonal.IsChecked = true;
                App.Analytics.LogEvent("view_news_personal");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Reload the news feed items
            int selectedTabIndex = 0;
            // The checked radio button picks the feed to load; if neither is checked the index
            // stays 0.
            if (RadioButtonFollowing.IsChecked)
            {
                selectedTabIndex = 0;
            }
            else if (RadioButtonPersonal.IsChecked)
            {
                selectedTabIndex = 1;
            }
            // A feed that has already loaded is not fetched again, so coming back to the page
            // keeps the current list.
            Refresh_NewsFeed(selectedTabIndex);
        }

        private async void RefreshFollowingNewsAsync()
        {
            // Paging is reset before the request: page 1 is loaded here, and setting the flag to
            // true reopens a feed that an empty page had closed.
            model.FollowingPageNumber = 1;
            model.FollowingLoadMore = true;

            model.FollowingNewsItems.Clear();
            // Get the round list
            List<NewsFeedItem> newsFeedItems = await ApiClient.GetNewsFeedAsync(model.SessionToken, model.FollowingPageNumber, 0);
            // A failed request leaves the list empty, which shows the no-news grid below.
            if (newsFeedItems != null)
            {
                model.FollowingNewsItems.AddRange(newsFeedItems);
            }
            // ItemsSource is assigned on every refresh, which also attaches the collection to the
            // list the first time.
            ListViewFollowing.ItemsSource = model.FollowingNewsItems;
            // Stops the spinner that a pull-to-refresh started.
            ListViewFollowing.IsRefreshing = false;

            if (model.FollowingNewsItems.Count > 0)
            {
                GridNoNewsFollowing.IsVisible = false;
            }
            else
            {
                GridNoNewsFollowing.IsVisible = true;
            }
        }

        private async void RefreshPersonalNewsAsync()
        {
            // Here the list is cleared before the page number and flag are reset, the reverse of
            // the following refresh.
            model.PersonalNewsItems.Clear();
            model.PersonalPageNumber = 1;
            model.PersonalLoadMore = true;

            // Get the round list
            List<NewsFeedItem> newsFeedItems = await ApiClient.GetNewsFeedAsync(model.SessionToken, model.PersonalPageNumber, 1);
            if (newsFeedItems != null)
            {
                model.PersonalNewsItems.AddRange(newsFeedItems);
            }
            ListViewPersonal.ItemsSource = model.PersonalNewsItems;
            ListViewPersonal.IsRefreshing = false;

            if (model.PersonalNewsItems.Count > 0)
            {
                GridNoNewsPersonal.IsVisible = false;
            }
            else
            {
                GridNoNewsPersonal.IsVisible = true;
            }
        }

        private void Refresh_NewsFeed(int selectedTabIndex)
        {
            // -1 is treated as the following tab.
            if (selectedTabIndex == -1)
            {
                selectedTabIndex = 0;
            }

            // A feed loads only while its page number is 0, which means it has not been refreshed
            // yet; a refresh sets it to 1, so later calls for that tab do nothing. For example,
            // opening personal the first time loads it, while going back to following does not
            // reload.
            if (selectedTabIndex == 0 && model.FollowingPageNumber == 0)
            {
                RefreshFollowingNewsAsync();
            }
            else if (selectedTabIndex == 1 && model.PersonalPageNumber == 0)
            {
                RefreshPersonalNewsAsync();
            }
        }

        private async void Score_OnTapped(object sender, EventArgs e)
        {
            // The tapped item arrives as the gesture's command parameter.
            NewsFeedItem newsFeedItem = (NewsFeedItem)((TappedEventArgs)e).Parameter;

            // The busy popup is popped before the page is pushed or the alert is shown, whatever
            // InitializePage returned.
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage());
            ViewScorePage viewScorePage = new ViewScorePage();
            bool response = await viewScorePage.InitializePage(newsFeedItem.RoundID);
            await PopupNavigation.Instance.PopAsync();
            if (response)
            {
                await Navigation.PushAsync(viewScorePage);
            }
            else
            {
                await DisplayAlert("Course", "Could not launch the page,  either the course data could not be loaded, or the GPS permissions were not allowed", "OK");
            }
        }

        private async void btnLikeScore_Clicked(object sender, EventArgs e)
        {
            // Check if the user has signed in first
            UserDetail userDetail = Utilities.GetUserDetail();
            // Nothing happens when no user is signed in.
            if (userDetail != null)
            {
                NewsFeedItem newsFeedItem = (NewsFeedItem)((Button)sender).BindingContext;
                if (newsFeedItem != null)
                {
                    // On the user's own post the button opens the list of who reacted instead of
                    // toggling a like.
                    if (newsFeedItem.PersonId == userDetail.UserInfo.UserId)
                    {
                        // Show each of the users that have reacted to your news post
                        LikesPage viewLikesPage = new LikesPage();
                        viewLikesPage.RoundId = newsFeedItem.RoundID;
                        await Navigation.PushAsync(viewLikesPage);
                        return;
                    }

                    // Send the toggle command
                    string sessionToken = Preferences.Get("session_token", "");
                    // The toggle is skipped when no token is stored.
                    if (!String.IsNullOrEmpty(sessionToken))
                    {
                        WebApiToggleLikeResponse webApiToggleLikeResponse = await ApiClient.ToggleLikeAsync(new Guid(sessionToken), newsFeedItem.RoundID);
                        // The server's count and liked state replace the item's values; a null
                        // response leaves the item unchanged.
                        if (webApiToggleLikeResponse != null)
                        {
                            newsFeedItem.LikeCount = webApiToggleLikeResponse.LikeCount;
                            newsFeedItem.UserLiked = webApiToggleLikeResponse.UserLiked;
                        }
                    }
                }
            }
        }

        private async void btnComments_Clicked(object sender, EventArgs e)
        {
            // The button's binding context is the feed item of its row.
            NewsFeedItem newsFeedItem = (NewsFeedItem)((Button)sender).BindingContext;
            if (newsFeedItem != null)
            {
                CommentsPage viewCommentsPage = new CommentsPage();
                viewCommentsPage.RoundId = newsFeedItem.RoundID;
                await Navigation.PushAsync(viewCommentsPage);
            }
        }

        private async void ViewUserGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            NewsFeedItem newsFeedItem = (NewsFeedItem)((TappedEventArgs)e).Parameter;
            if (newsFeedItem != null)
            {
                UserDetail userDetail = Utilities.GetUserDetail();
                // Nothing happens when no user is signed in, or when the post's author is the
                // current user.
                if (userDetail == null)
                {
                    return;
                }

                if (userDetail.UserInfo.UserId.Equals(newsFeedItem.PersonId))
                {
                    // The user is the same as this round item
                    return;
                }

                ViewUserPage viewUserPage = new ViewUserPage();
                bool response = await viewUserPage.InitializePage(newsFeedItem.PersonId);
                // If the user page fails to initialise, nothing is shown and no message is given.
                if (response)
                {
                    await Navigation.PushAsync(viewUserPage);
                }
            }
        }

        private void ListViewFollowing_Refreshing(object sender, EventArgs e)
        {
            // Pull-to-refresh always reloads from page 1, unlike Refresh_NewsFeed, which loads a
            // feed only once.
            RefreshFollowingNewsAsync();
        }

        private void ListViewPersonal_Refreshing(object sender, EventArgs e)
        {
            RefreshPersonalNewsAsync();
        }

        private void RadioButtonTabs_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            int selectedIndex = 0;
            // The views follow whichever button is checked, and if neither is checked index 0 is
            // saved. The saved index lets the constructor restore the same tab, and the newly
            // shown feed loads if it has not loaded yet.
            if (RadioButtonFollowing.IsChecked)
            {
                ContentViewFollowing.IsVisible = true;
                ContentViewPersonal.IsVisible = false;
                selectedIndex = 0;
            }
            else if (RadioButtonPersonal.IsChecked)
            {
                ContentViewFollowing.IsVisible = false;
                ContentViewPersonal.IsVisible = true;
                selectedIndex = 1;
            }
            Preferences.Set("newsfeed_selectedindex", selectedIndex);
            Refresh_NewsFeed(selectedIndex);
        }

        private async void CheckShowRateAppDialog()
        {
            int showRatingCount = Preferences.Get("show_rating_count", 0);
            // A negative stored count turns the prompt off for good; otherwise the count goes up
            // by one per call.
            if (showRatingCount > -1)
            {
                showRatingCount++;
                Preferences.Set("show_rating_count", showRatingCount);

                // We get a few score entries in before we display a dialog, we may have to rethink some of this until we
                // look to see what stage the app might be in (i.e. beta or full est.)
                if (showRatingCount == 3)
                {
                    // The third call resets the count to 0 and shows the prompt, so starting from
                    // 0 it appears after new rounds 3, 6, 9 and so on.
                    Preferences.Set("show_rating_count", 0);
                    RateAppModalPage rateAppModalPage = new RateAppModalPage();
                    await PopupNavigation.Instance.PushAsync(rateAppModalPage);
                }
            }
        }
    }
}
