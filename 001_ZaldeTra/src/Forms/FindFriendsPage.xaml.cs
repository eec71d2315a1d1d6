/*
 * Drives a page for finding people to follow, with three tabs: suggestions based on the device
 * location, a name search, and device contacts that can be invited by email or SMS. InitializePage
 * builds the bound model, so it must be awaited before any handler that reads the model runs.
 * Suggestions and search results are checked against the caller's following list, so rows for
 * people already followed, or still pending, are flagged. Network, navigation and contact loading
 * are wrapped in a busy popup that is pushed before the work and popped after it.
 */
using ZaldeTra.Components;
using ZaldeTra.Forms;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindFriendsPage : ContentPage
    {
        /// <summary>
        /// Overwritten from stored preferences by InitializePage, so a value set before that call
        /// does not last.
        /// </summary>
        public Guid SessionToken { get; set; }

        /// <summary>
        /// Created only in InitializePage. Its four collections stay the same instances afterwards,
        /// and the handlers change them in place so the bound lists update.
        /// </summary>
        FindFriendsModel model;

        public FindFriendsPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Fills the model and loads suggestions. It always returns true, even when no token,
        /// location or suggestions are available; in those cases the suggestions list stays empty.
        /// </summary>
        public async Task<bool> InitializePage(List<FollowingItem> following)
        {
            // If no token is stored, the default gives Guid.Empty, which skips the suggestion
            // request below.
            SessionToken = new Guid(Preferences.Get("session_token", Guid.Empty.ToString()));

            model = new FindFriendsModel();
            model.Following = following;
            model.Suggestions = new ObservableCollection<WebApiFriendResult>();
            model.SearchResults = new ObservableCollection<WebApiFriendResult>();
            model.Contacts = new ObservableCollection<ContactDetail>();
            BindingContext = model;

            if (!SessionToken.Equals(Guid.Empty))
            {
                // If no location is available, the suggestions list stays empty.
                var location = await Utilities.GetLocation();
                if (location != null)
                {
                    var suggestions = await ApiClient.SuggestFriends(SessionToken, location.Latitude, location.Longitude);
                    if (suggestions != null)
                    {
                        foreach (var suggestion in suggestions)
                        {
                            if (model.Following != null)
                            {
                                // Matched by user id. For example, if following holds a pending
                                // entry for user 42, suggestion 42 gets IsExisting = true and
                                // IsPending = true. The follow button handler reads IsExisting to
                                // decide between follow and unfollow.
                                var existing = model.Following.FirstOrDefault(f => f.UserID == suggestion.UserId);
                                if (existing != null)
                                {
                                    suggestion.IsExisting = true;
                                    suggestion.IsPending = existing.Pending;
                                }
                            }
                            model.Suggestions.Add(suggestion);
                        }
                    }
                }
            }

            return true;
        }

        void ListViewSuggestions_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ViewUser((WebApiFriendResult)e.SelectedItem);
                // Clearing the selection lets the same row be tapped again. The ItemSelected event
                // this raises carries null, which the guard above ignores.
                ListViewSuggestions.SelectedItem = null;
            }
        }

        void ListViewSearch_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ViewUser((WebApiFriendResult)e.SelectedItem);
                ListViewSearch.SelectedItem = null;
            }
        }

        async void ListViewContacts_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var selectedContact = (ContactDetail)e.SelectedItem;
                if (selectedContact != null)
                {
                    // Offers a choice only when both channels exist. A contact with neither an
                    // email nor a phone number is ignored.
                    if (selectedContact.HasEmail && selectedContact.HasPhone)
                    { 
                        string action = await DisplayActionSheet(selectedContact.DisplayName, Language.cancel, null, Language.email + ": " + selectedContact.Email, Language.sms + ": " + selectedContact.Phone);
                        // The chosen button's text is compared by its leading localized label,
                        // because the email and phone values are appended to it.
                        if (!String.IsNullOrEmpty(action))
                        {
                            if (action.StartsWith(Language.email))
                            {
                                SendEmail(selectedContact.Email);
                            }
                            else if (action.StartsWith(Language.sms))
                            {
                                SendSms(selectedContact.Phone);
                            }
                        }
                    }
                    else if (selectedContact.HasEmail && !selectedContact.HasPhone)
                    {
                        SendEmail(selectedContact.Email);
                    }
                    else if (!selectedContact.HasEmail && selectedContact.HasPhone)
                    {
                        SendSms(selectedContact.Phone);
                    }
                }
                ListViewContacts.SelectedItem = null;
            }
        }

        /// <summary>
        /// The call is not awaited by callers. A failure, such as a device with no mail support, is
        /// logged instead of being passed up.
        /// </summary>
        async void SendEmail(string email)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = Language.refer_friend_subject,
                    Body = Language.refer_friend_message_body,
                    To = new List<string> { email }
                };
                await Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                App.Log.Error("FindFriendsPage.xaml.cs", ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as SendEmail, with the SMS composer and the shared referral body text.
        /// </summary>
        async void SendSms(string phone)
        {
            try
            {
                var message = new SmsMessage
                {
                    Recipients = new List<string> { phone },
                    Body = Language.refer_friend_message_body,
                };
                await Sms.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                App.Log.Error("FindFriendsPage.xaml.cs", ex.Message);
            }
        }

        /// <summary>
        /// The busy popup covers loading the user's data. The page is pushed only when
        /// InitializePage reports success, and the popup is popped in both cases.
        /// </summary>
        async void ViewUser(WebApiFriendResult friendResult)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
            var viewUserPage = new ViewUserPage();
            if (await viewUserPage.InitializePage(friendResult.UserId))
            {
                await Navigation.PushAsync(viewUserPage);
            }
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void ButtonFollowResult_Clicked(System.Object sender, EventArgs e)
        {
            // The button sits in a list row, so its BindingContext is the row's
            // WebApiFriendResult.
            var context = ((Button)sender).BindingContext;
            if (context != null)
            {
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                
                var result = (WebApiFriendResult)context;

                // Becomes true only for a user who is already followed and only after the user
                // confirms. Otherwise the request is a follow.
                var unfollow = false;
                if (result.IsExisting)
                {
                    var accepted = await DisplayAlert(Language.unfollow, String.Format(Language.unfollow_are_you_sure, result.PersonName), Language.yes, Language.no);
                    if (!accepted)
                    {
                        // Pops the busy popup pushed above before leaving early, so it does not
                        // stay on screen.
                        await PopupNavigation.Instance.PopAsync(true);
                        return;
                    }
                    else
                    {
                        unfollow = true;
                    }
                }

                var request = new WebApiToggleFollowUserRequest();
                request.FollowId = result.UserId;
                request.Unfollow = unfollow;
                
                var response = await ApiClient.ToggleFollowUserAsync(SessionToken, request);
                // On success the row is removed from the list shown by the checked tab. A null
                // response leaves the list unchanged.
                if (response != null)
                {
                    if (RadioButtonSuggestions.IsChecked)
                    {
                        model.Suggestions.Remove(result);
                    }
                    else if (RadioButtonSearch.IsChecked)
                    {
                        model.SearchResults.Remove(result);
                    }
                }

                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        async void SearchBarName_SearchButtonPressed(System.Object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(SearchBarName.Text))
            {
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                // Only the first page of results is requested. Each search replaces the results
                // of the one before.
                var friendSearch = await ApiClient.FindFriends(SessionToken, SearchBarName.Text, 1);
                // Cleared before the response is checked, so a failed or empty search shows an
                // empty list and not stale results.
                model.SearchResults.Clear();
                if (friendSearch != null && friendSearch.Results != null && friendSearch.Results.Count > 0)
                {
                    var results = new ObservableCollection<WebApiFriendResult>(friendSearch.Results);
                    if (results != null)
                    {
                        foreach (var searchResult in results)
                        {
                            if (model.Following != null)
                            {
                                // Same following check as for suggestions, so existing and pending
                                // flags look the same on both tabs.
                                var existing = model.Following.FirstOrDefault(f => f.UserID == searchResult.UserId);
                                if (existing != null)
                                {
                                    searchResult.IsExisting = true;
                                    searchResult.IsPending = existing.Pending;
                                }
                            }
                            model.SearchResults.Add(searchResult);
                        }
                    }
                }

                await PopupNavigation.Instance.PopAsync(true);
            }
        }
        /// <summary>
        /// Only emptying the box affects results. Typing does not start a search, which only the
        /// search button does.
        /// </summary>
        void SearchBarName_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.NewTextValue))
            {
                model.SearchResults.Clear();
            }
        }
        /// <summary>
        /// CheckedChanged fires for the button being unchecked as well as for the one being
        /// checked. Acting only on the checked one keeps the visibility switch from running twice
        /// for each tap.
        /// </summary>
        void RadioButtonTabs_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            var radiobutton = sender as RadioButton;
            if (radiobutton != null)
            {
                if (radiobutton.IsChecked)
                {
                    if (RadioButtonSuggestions.IsChecked)
                    {
                        ContentViewSuggestions.IsVisible = true;
                        ContentViewSearch.IsVisible = false;
                        ContentViewContacts.IsVisible = false;
                    }
                    else if (RadioButtonSearch.IsChecked)
                    {
                        ContentViewSuggestions.IsVisible = false;
                        ContentViewSearch.IsVisible = true;
                        ContentViewContacts.IsVisible = false;
                    }
                    else if (RadioButtonContacts.IsChecked)
                    {
                        ContentViewSuggestions.IsVisible = false;
                        ContentViewSearch.IsVisible = false;
                        ContentViewContacts.IsVisible = true;
                        // Contacts load the first time the tab is shown. If nothing was loaded,
                        // for example because permission was denied or the address book is empty,
                        // opening the tab again tries again.
                        if (model.Contacts == null || model.Contacts.Count == 0)
                        {
                            GetContacts();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Not awaited by the tab handler, so the tab becomes visible first and fills in when
        /// loading completes.
        /// </summary>
        async void GetContacts()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.ContactsRead>();
                // The user is asked only when permission is not already granted. If the answer is
                // still not Granted, nothing loads and no popup is shown.
                if (status != PermissionStatus.Granted)
                {
                    // Prompt the user to turn on permissions
                    status = await Permissions.RequestAsync<Permissions.ContactsRead>();
                }
                if (status == PermissionStatus.Granted)
                {
                    await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                    var contactList = await Contacts.GetAllAsync();
                    if (contactList != null)
                    {
                        // Sorted by display name. Only the first phone number and first email of
                        // each contact are kept, and either can be null, which the contact-tap
                        // handler treats as a missing channel.
                        foreach (var contact in (from c in contactList
                                                 orderby c.DisplayName
                                                 select c).ToList())
                        {
                            model.Contacts.Add(new ZaldeTra.Models.ContactDetail()
                            {
                                DisplayName = contact.DisplayName,
                                Phone = contact.Phones?.FirstOrDefault()?.PhoneNumber,
                                Email = contact.Emails?.FirstOrDefault()?.EmailAddress
                            });
                        }
                    }

                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
            catch(Exception ex)
            {
                App.Log.Error("FindFriendsPage.xaml.cs", ex.Message);
                // PopAllAsync is used because the failure may happen before or after the busy
                // popup was pushed. Removing every popup covers both cases.
                await PopupNavigation.Instance.PopAllAsync(true);
            }
        }
    }
}
