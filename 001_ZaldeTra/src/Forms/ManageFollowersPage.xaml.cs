/*
 * Shows two lists for one person: the accounts that follow them, with pending requests included,
 * and the accounts they follow. Both lists are reloaded from the API each time the page appears. A
 * caller builds the page, calls InitializePage to create the model and pick the starting tab, and
 * then pushes it; OnAppearing fills both lists and the count labels. Tapping a row opens a
 * profile, and the unfollow button removes a followed account after the user confirms. The
 * follower button either approves a pending request or opens a settings modal whose result goes
 * back to the API, and most network calls are wrapped in a busy popup that is pushed before the
 * call and popped after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZaldeTra.Components;
using ZaldeTra.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageFollowersPage : ContentPage
    {
        /// <summary>
        /// Created only in InitializePage and read by every handler, so InitializePage has to run
        /// before the page appears.
        /// </summary>
        ManageFollowersModel model;
        /// <summary>
        /// Set by FollowersButton_Clicked and read later by
        /// ManageFollowersPage_ManageFollowerUpdated, because the modal's result tells it the new
        /// settings but not which follower they are for.
        /// </summary>
        FollowerItem selectedFollower = null;

        public ManageFollowersPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always returns true. A state other than Followers or Following leaves panel visibility
        /// and the radio buttons as the XAML set them. The binding context is assigned last, so
        /// bindings already see PersonId.
        /// </summary>
        public bool InitializePage(FollowerState state, Guid personId)
        {
            model = new ManageFollowersModel();
            model.PersonId = personId;

            if (state == FollowerState.Followers)
            {
                ContentViewFollowers.IsVisible = true;
                ContentViewFollowing.IsVisible = false;
                RadioButtonFollowers.IsChecked = true;
            }
            else if (state == FollowerState.Following)
            {
                ContentViewFollowers.IsVisible = false;
                ContentViewFollowing.IsVisible = true;
                RadioButtonFollowing.IsChecked = true;
            }

            BindingContext = model;

            return true;
        }

        /// <summary>
        /// Runs on first display and again whenever the page comes back to the top, for example
        /// after going back from a profile or from Find Friends, so the lists are fetched again
        /// each time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Refresh_Page();
        }

        /// <summary>
        /// OnAppearing does not await this async void method, so the page is shown first and the
        /// lists fill in when the API call returns.
        /// </summary>
        async void Refresh_Page()
        {
            // The busy popup covers the page until the PopAsync at the end of this method.
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

            // Get followers
            var getFollowersResponse = await ApiClient.GetFollowersAsync(new Guid(Preferences.Get("session_token", "")), model.PersonId);

            // With a null response the model keeps its earlier collections, which are null on the
            // first load, and the list views and headers are bound to whatever is there.
            if (getFollowersResponse != null)
            {
                if (getFollowersResponse.PendingFollowers != null)
                {
                    // Pending requests go first so they sit at the top of the Followers tab, and
                    // accepted followers are appended after them. When the response has no pending
                    // list, the accepted list is used as it is; a missing list counts as empty.
                    model.Followers = new ObservableCollection<FollowerItem>(getFollowersResponse.PendingFollowers);
                    if (getFollowersResponse.Followers != null)
                        foreach (FollowerItem item in getFollowersResponse.Followers)
                            model.Followers.Add(item);
                }
                else
                    model.Followers = new ObservableCollection<FollowerItem>(getFollowersResponse.Followers ?? new List<FollowerItem>());
                model.Following = new ObservableCollection<FollowingItem>(getFollowersResponse.Following ?? new List<FollowingItem>());
            }

            // The item sources are assigned again because each refresh builds new collection
            // instances; later Add and Remove calls on these collections reach the lists through
            // ObservableCollection change events.
            ListViewFollowers.ItemsSource = model.Followers;
            ListViewFollowing.ItemsSource = model.Following;

            UpdateTabHeaders();

            await PopupNavigation.Instance.PopAsync(true);
        }

        void UpdateTabHeaders()
        {
            // For example, 2 pending and 3 accepted followers show "(5)", and a null collection
            // shows "(0)".
            LabelFollowers.Text = $"{ZaldeTra.Resources.Language.followers} ({model.Followers?.Count ?? 0})";
            LabelFollowing.Text = $"{ZaldeTra.Resources.Language.following} ({model.Following?.Count ?? 0})";
        }

        async void FindFriendsToolbarItem_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

            FindFriendsPage findFriendsPage = new FindFriendsPage();
            // Find Friends gets a copy of the followed list. Its page is pushed only when
            // InitializePage returns true, and the busy popup is popped either way.
            if (await findFriendsPage.InitializePage(model.Following.ToList()))
                await Navigation.PushAsync(findFriendsPage);
            
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void ListViewFollowers_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                
                FollowerItem follower = (FollowerItem)e.SelectedItem;
                ViewUserPage viewUserPage = new ViewUserPage();
                // The profile page is pushed only when its initialization returns true.
                if (await viewUserPage.InitializePage(follower.UserID))
                    await Navigation.PushAsync(viewUserPage);
                // Clearing the selection lets the same row be tapped again. This assignment raises
                // ItemSelected with null, which the check at the top ignores.
                ListViewFollowers.SelectedItem = null;
                
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        async void ListViewFollowing_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                FollowingItem following = (FollowingItem)e.SelectedItem;
                ViewUserPage viewUserPage = new ViewUserPage();
                if (await viewUserPage.InitializePage(following.UserID))
                    await Navigation.PushAsync(viewUserPage);
                ListViewFollowing.SelectedItem = null;
                
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        async void ButtonUnfollow_Clicked(object sender, EventArgs e)
        {
            // The button sits in the row template, so its binding context is the followed account
            // for that row.
            var currentFollowing = ((Button)sender).BindingContext;
            if (currentFollowing != null)
            {
                FollowingItem following = (FollowingItem)currentFollowing;

                if (await DisplayAlert(ZaldeTra.Resources.Language.unfollow, string.Format(ZaldeTra.Resources.Language.unfollow_are_you_sure, following.PersonName), ZaldeTra.Resources.Language.yes, ZaldeTra.Resources.Language.no))
                {
                    // Disable following
                    var sessionToken = Preferences.Get("session_token", "");
                    WebApiToggleFollowUserRequest request = new WebApiToggleFollowUserRequest() { FollowId = following.UserID, Unfollow = true };

                    var response = await ApiClient.ToggleFollowUserAsync(new Guid(sessionToken), request);
                    // Any non-null response removes the row and refreshes the header count.
                    if (response != null)
                    {
                        // Removing the item from the ObservableCollection updates
                        // ListViewFollowing directly, with no reload.
                        model.Following.Remove(following);
                        UpdateTabHeaders();
                    }
                }
            }
        }

        async void FollowersButton_Clicked(object sender, EventArgs e)
        {
            var currentFollower = ((Button)sender).BindingContext;
            if (currentFollower != null)
            {
                // Stored in the field so that the modal's callback can find the follower it was
                // opened for.
                selectedFollower = (FollowerItem)currentFollower;
                // A pending request is approved at once with no modal, while an accepted follower
                // opens the settings modal.
                if (selectedFollower.Pending)
                {
                    await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                    var response = await ApiClient.ApproveFollowerAsync(new Guid(Preferences.Get("session_token", "")), selectedFollower.UserID);

                    if (response != null && response.Success)
                    {
                        // The local item is marked approved only after the server reports success,
                        // without reloading the list.
                        selectedFollower.Pending = false;
                    }

                    await PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    ManageFollowerModalPage modal = new ManageFollowerModalPage();
                    // Each click builds a new modal and subscribes this handler to that instance.
                    modal.ManageFollowerUpdated += ManageFollowersPage_ManageFollowerUpdated;
                    // The modal starts from the follower's current name, notify, score and Deleted
                    // values.
                    modal.SetCurrent(selectedFollower.PersonName, selectedFollower.Notify, selectedFollower.PostScore, selectedFollower.Deleted);
                    await PopupNavigation.Instance.PushAsync(modal, true);
                }
            }
        }

        async void ManageFollowersPage_ManageFollowerUpdated(object sender, ManageFollowerModalPageResult result)
        {
            if (selectedFollower != null && result != null)
            {
                // Runs only when a follower was chosen and the modal returned a result.
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                var sessionToken = Preferences.Get("session_token", "");

                // The modal's Mute value is sent as Delete and stored back in Deleted, the same
                // field that was passed into SetCurrent.
                WebApiUpdateFollowerRequest request = new WebApiUpdateFollowerRequest() { FollowerId = selectedFollower.UserID, Notify = result.Notify, PostScore = result.PostScore, Delete = result.Mute };
                var response = await ApiClient.UpdateFollowerAsync(new Guid(sessionToken), request);

                // Local values change only when the server reports success, so a failed call
                // leaves the item as it was.
                if (response != null && response.Success)
                {
                    selectedFollower.Notify = result.Notify;
                    selectedFollower.PostScore = result.PostScore;
                    selectedFollower.Deleted = result.Mute;
                }

                await PopupNavigation.Instance.PopAsync(true);
            }
        }
        
        /// <summary>
        /// Both radio buttons share this handler, so it fires for the button being unchecked and
        /// for the one being checked. Each call shows the panel of whichever button is checked now,
        /// and if neither is checked the panels stay as they were.
        /// </summary>
        void RadioButtonTabs_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RadioButtonFollowers.IsChecked)
            {
                ContentViewFollowers.IsVisible = true;
                ContentViewFollowing.IsVisible = false;
            }
            else if (RadioButtonFollowing.IsChecked)
            {
                ContentViewFollowers.IsVisible = false;
                ContentViewFollowing.IsVisible = true;
            }
        }
    }
}
