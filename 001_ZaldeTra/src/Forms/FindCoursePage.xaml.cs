/*
 * Backs a course finder with three tabs: courses stored in the local SQLite database, a paged name
 * search and a paged search near the device's GPS position, all bound through one FindCourseModel.
 * The constructor builds the model and the two infinite-scroll collections, whose load-more
 * callbacks fetch the pages after the first. The search handlers and RefreshLocationTab load that
 * first page, reset the page counter and then set the model's phrase or location. Tapping a row
 * opens an action sheet: playing, scoring, storing, updating or removing a course all go through
 * GetCourseToPlay (local copy first, then download) and RefreshStoredTab. A saved "current_score"
 * row shows a resume banner and holds back the course update prompt.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using ZaldeTra.Components;
using ZaldeTra.Models;
using static ZaldeTra.Resources.Language;

namespace ZaldeTra.Forms
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindCoursePage : ContentPage
    {
        /// <summary>
        /// Shared state for the bindings and the load-more callbacks: session token, search phrase,
        /// page counters, last GPS fix, measurement unit and the pending update count.
        /// </summary>
        private FindCourseModel model { get; set; }

        public FindCoursePage()
        {
            InitializeComponent();
            ListViewStoredCourses.ItemTemplate = (DataTemplate)LoadDataTemplate();
            ListViewSearchCourses.ItemTemplate = CreateCourseItemTemplate();
            ListViewLocationCourses.ItemTemplate = CourseItemTemplate;
            model = new FindCourseModel();
            // With no stored token, Preferences returns the Guid.Empty string, so SessionToken is
            // then Guid.Empty rather than an exception.
            model.SessionToken = new Guid(Preferences.Get("session_token", Guid.Empty.ToString()));
            // Starts at latitude 0, longitude 0 rather than null, so the null check in the
            // location load-more callback passes before any GPS fix; RefreshLocationTab replaces
            // it with the real fix.
            model.CurrentLocation = new Location(0, 0);
            // Not awaited: the count is set when the database read and the API call finish, so if
            // it arrives after OnAppearing has run, the update prompt waits until the page appears
            // again.
            CheckForCourseUpdates();
            model.NameSearchResults = new InfiniteScrollCollection<CourseSearchResult>
            {
                OnLoadMore = async () =>
                {
                    // The search handler loads page 1, so the first load-more asks for page 2,
                    // then 3. The counter is raised before the request and stays raised when the
                    // page comes back empty.
                    model.NameSearchPageNumber += 1;
                    CourseSearchResultDetail response = await ApiClient.CourseSearchAsync(model.SessionToken, model.NameSearchPhrase, model.NameSearchPageNumber);

                    if (response != null && response.Results.Count > 0)
                    {
                        return response.Results;
                    }
                    // A missing response and an empty page both give null here.
                    return null;
                }
            };
            model.LocationSearchResults = new InfiniteScrollCollection<CourseSearchResult>
            {
                OnLoadMore = async () =>
                {
                    if (model.CurrentLocation != null)
                    {
                        // Paged the same way as the name search: RefreshLocationTab loads page 1
                        // and resets the counter, so this callback asks for page 2 onward at the
                        // stored fix.
                        model.LocationSearchPageNumber += 1;
                        CourseSearchResultDetail response = await ApiClient.CourseGeoSearchAsync(model.SessionToken, model.CurrentLocation.Latitude, model.CurrentLocation.Longitude, model.LocationSearchPageNumber);

                        if (response != null && response.Results.Count > 0)
                        {
                            // Each result gets the unit read from preferences in OnAppearing, the
                            // same as in RefreshLocationTab. Name search results are not given a
                            // unit.
                            foreach (CourseSearchResult result in response.Results)
                            {
                                result.MeasurementUnit = model.MeasurementUnit;
                            }
                            return response.Results;
                        }
                    }
                    return null;
                }
            };
            BindingContext = model;
        }

        /// <summary>
        /// Fire-and-forget counter of stored courses whose server copy is newer; OnAppearing reads
        /// the result.
        /// </summary>
        private async void CheckForCourseUpdates()
        {
            // find all cached courses and see if they have any updates
            model.UpdateCount = await GetCourseLastUpdateDates();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // "YD" is used when no unit preference is saved.
            model.MeasurementUnit = Preferences.Get("measurement_unit", "YD");
            RefreshStoredTab();
            ScoreDBRecord scoreRecord = Utilities.GetCurrentScore();
            // The banner follows the saved round, which playing without scoring also deletes.
            HandleRoundInProgress(scoreRecord);
            if (scoreRecord != null)
            {
                // A round in progress takes priority: the update prompt is skipped until the round
                // is resumed or cancelled.
                return;
            }
            if (model.UpdateCount > 0) {
                // Reset before the popup is pushed, so each batch of detected updates prompts only
                // once, even if the page appears again.
                model.UpdateCount = 0;
                TaskCompletionSource<UpdateCourseDataResponse> popupResult = new TaskCompletionSource<UpdateCourseDataResponse>();
                UpdateCourseDataModalPage updateCourseDataModalPage = new UpdateCourseDataModalPage();
                // The popup's answer comes back through this event rather than through an awaited
                // result; the push on the next line is not awaited.
                updateCourseDataModalPage.CourseDataUpdated += FindCoursePage_CourseDataUpdated;
                PopupNavigation.Instance.PushAsync(updateCourseDataModalPage, true);
            }
        }

        private void FindCoursePage_CourseDataUpdated(object sender, UpdateCourseDataResponse result)
        {
            if (result == UpdateCourseDataResponse.Completed)
            {
                // Only a Completed answer reloads the list, since that is the case where stored course
                // rows may have changed.
                RefreshStoredTab();
            }
        }

        /// <summary>
        /// Sends the IDs of all stored courses to the API in one call. Each returned course whose
        /// server UpdateDate is strictly later than the stored LastModifyDate is flagged
        /// NeedsUpdate, written back, and counted. Example: three stored courses, server reports
        /// two with later dates and one with an equal date, result 2. An empty table skips the API
        /// call and returns 0.
        /// </summary>
        private async Task<int> GetCourseLastUpdateDates()
        {
            int updateCount = 0;
            using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
            {
                // Retrieve the all the Course records from the database.
                conn.CreateTable<CourseDBRecord>();
                List<CourseDBRecord> sqlResults = conn.Table<CourseDBRecord>().ToList();
                if (sqlResults != null && sqlResults.Count() > 0)
                {
                    List<Guid> courseIds = new List<Guid>();
                    foreach (CourseDBRecord courseRecord in sqlResults)
                    {
                        // CourseID is stored as text; a value that is not a GUID makes this
                        // constructor throw.
                        courseIds.Add(new Guid(courseRecord.CourseID));
                    }

                    // call web service to get last modified date times
                    List<WebApiUpdateDateResponse> results = await ApiClient.CourseUpdateDatesAsync(model.SessionToken, courseIds);
                    if (results != null && results.Count > 0)
                    {
                        foreach (WebApiUpdateDateResponse response in results)
                        {
                            // Matches on Guid.ToString(), the lowercase hyphenated form, so this
                            // only finds stored IDs kept in that exact form.
                            CourseDBRecord courseRecord = sqlResults.FirstOrDefault(c => c.CourseID == response.CourseId.ToString());
                            if (courseRecord != null && courseRecord.LastModifyDate < response.UpdateDate)
                            {
                                updateCount += 1;
                                courseRecord.NeedsUpdate = true;
                                conn.InsertOrReplace(courseRecord);
                            }
                        }
                    }
                }
            }
            return updateCount;
        }

        #region Course Play/Score Methods

        /// <summary>
        /// Shows the resume/cancel banner only while a saved round row exists.
        /// </summary>
        private void HandleRoundInProgress(ScoreDBRecord scoreRecord)
        {
            if (scoreRecord != null)
            {
                ContentViewRoundInProgress.IsVisible = true;
            }
            else
            {
                ContentViewRoundInProgress.IsVisible = false;
            }
        }

        /// <summary>
        /// Resumes a saved round behind a busy popup. It reads the score JSON for its course ID,
        /// loads that course locally or downloads it, and opens the GPS page. Unlike the play_golf
        /// path, it leaves the gps_current_hole preference as it is.
        /// </summary>
        private async void ReloadRoundInProgress()
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

            ScoreDBRecord scoreRecord = Utilities.GetCurrentScore();
            if (scoreRecord != null)
            {
                ScoreInformation scoreInformation = JsonConvert.DeserializeObject<ScoreInformation>(scoreRecord.ScoreInfo);
                CourseDetail course = await GetCourseToPlay(scoreInformation.CourseId.ToString());
                if (course != null) {
                    GpsPage gpsPage = new GpsPage();
                    if (gpsPage.InitializePage(course))
                    {
                        // The push is queued on the main thread while the busy popup is closed
                        // below, also when the round is gone, the course cannot be loaded or the
                        // page will not initialize.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(gpsPage);
                        });
                    }
                }
            }
            await PopupNavigation.Instance.PopAsync(true);
        }

        #endregion

        #region List Setup Methods

        /// <summary>
        /// Rebuilds the stored tab from the database on every call, sorted by course name. The
        /// label gets the row count, such as the stored text followed by " (4)" for four courses.
        /// With no rows it shows the empty-state grid and clears the list.
        /// </summary>
        private void RefreshStoredTab()
        {
            // get the stored courses from the local database
            using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
            {
                // Retrieve the all the Course records from the database.
                conn.CreateTable<CourseDBRecord>();
                List<CourseDBRecord> sqlResults = conn.Table<CourseDBRecord>().ToList();
                if (sqlResults != null && sqlResults.Count() > 0)
                {
                    LabelStored.Text = $"{stored} ({sqlResults.Count()})";
                    GridNoStoredCourses.IsVisible = false;
                    // The query is deferred, so it is run again over the in-memory list each time
                    // the ListView enumerates it.
                    ListViewStoredCourses.ItemsSource = from course in sqlResults orderby course.CourseName select course;
                }
                else
                {
                    LabelStored.Text = stored;
                    GridNoStoredCourses.IsVisible = true;
                    ListViewStoredCourses.ItemsSource = null;
                }
            }
        }

        /// <summary>
        /// Runs each time the location tab is chosen: takes a new GPS fix, resets the page counter
        /// to 1, clears the list and loads page 1 for that fix. The fix is stored only after that
        /// first request, so later load-more calls page from the same point.
        /// </summary>
        private async void RefreshLocationTab()
        {
            // get a GPS location for nearby courses
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
            Location newLocation = await Utilities.GetLocation();
            if (newLocation != null)
            {
                model.LocationSearchPageNumber = 1;
                model.LocationSearchResults.Clear();
                CourseSearchResultDetail response = await ApiClient.CourseGeoSearchAsync(model.SessionToken, newLocation.Latitude, newLocation.Longitude, 1);
                // Unlike the name search, an empty result list is still bound here, leaving the
                // list empty.
                if (response != null)
                {
                    foreach (CourseSearchResult result in response.Results)
                    {
                        result.MeasurementUnit = model.MeasurementUnit;
                    }
                    model.LocationSearchResults.AddRange(response.Results);
                    ListViewLocationCourses.ItemsSource = model.LocationSearchResults;
                }
                model.CurrentLocation = newLocation;
            }
            else
            {
                await DisplayAlert(play_golf, gps_launch_error, ok);
                // With no fix, the user is moved to the search tab. Checking the radio button also
                // raises RadioButtonTabs_CheckedChanged, which sets the same visibility.
                RadioButtonSearch.IsChecked = true;
                ContentViewStored.IsVisible = false;
                ContentViewSearch.IsVisible = true;
                ContentViewLocation.IsVisible = false;
            }
            await PopupNavigation.Instance.PopAsync(true);
        }

        #endregion

        #region Add Stored Course

        /// <summary>
        /// Returns the stored course detail, deserialized from its JSON column, or null when the ID
        /// is not stored. Any database or JSON exception is logged and also gives null.
        /// </summary>
        private CourseDetail GetLocalCourse(Guid courseId)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
                {
                    string sCourseId = courseId.ToString();
                    CourseDBRecord courseRecord = conn.Table<CourseDBRecord>().FirstOrDefault(c => c.CourseID == sCourseId);
                    if (courseRecord != null)
                    {
                        return JsonConvert.DeserializeObject<CourseDetail>(courseRecord.CourseDetail);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("FindCoursePage.xaml.cs", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Prefers the stored copy and downloads only when none exists, so "store course" does no
        /// network work for a course already stored. A non-GUID ID throws here and reaches the
        /// caller.
        /// </summary>
        private async Task<CourseDetail> GetCourseToPlay(string courseId)
        {
            Guid courseGuid = new Guid(courseId);
            CourseDetail course = GetLocalCourse(courseGuid);
            if (course == null) {
                // get the course detail and store it in the local database
                course = await Utilities.DownloadCourseToDevice(model.SessionToken, courseGuid);
            }
            return course;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Starts a new name search: it only runs for non-empty text, sets the phrase that
        /// load-more reuses, resets the page to 1, clears old results and loads page 1.
        /// </summary>
        private async void SearchBarName_SearchButtonPressed(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(SearchBarName.Text))
            {
                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                model.NameSearchPhrase = SearchBarName.Text;
                model.NameSearchPageNumber = 1;
                model.NameSearchResults.Clear();
                CourseSearchResultDetail response = await ApiClient.CourseSearchAsync(model.SessionToken, model.NameSearchPhrase, 1);
                // When no results come back, ItemsSource keeps whatever it pointed to before. That
                // may be the collection just cleared, which then shows an empty list.
                if (response != null && response.Results.Count > 0)
                {
                    model.NameSearchResults.AddRange(response.Results);
                    ListViewSearchCourses.ItemsSource = model.NameSearchResults;
                }

                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        /// <summary>
        /// Clearing the search box drops the results and unbinds the list. Other text changes do
        /// nothing until the search button is pressed.
        /// </summary>
        private void SearchBarName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.NewTextValue))
            {
                model.NameSearchResults.Clear();
                ListViewSearchCourses.ItemsSource = null;
            }
        }

        /// <summary>
        /// Shared by all three lists. Stored rows get a sheet with update, remove and report
        /// options; search and nearby rows get "store course" instead. Any exception in a branch is
        /// logged, and the row is then left selected.
        /// </summary>
        private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem != null)
                {
                    var result = (CourseSearchResult)e.SelectedItem;
                    if (result != null)
                    {
                        // Selection is compared with the localized option strings, so the branches
                        // depend on those same resource values being passed to the sheets.
                        string selection = "";
                        ListView currentView = (ListView)sender;
                        if (currentView == ListViewStoredCourses)
                        {
                            // A dismissed sheet returns null, which matches none of the branches
                            // below.
                            selection = await DisplayActionSheet(result.CourseName, cancel, null, play_golf_with_scoring, play_golf, call_course, get_directions, add_course_review, report_a_problem, update_course, remove_course);
                        }
                        else
                        {
                            selection = await DisplayActionSheet(result.CourseName, cancel, null, play_golf_with_scoring, play_golf, add_to_stored_courses, call_course, get_directions, add_course_review);
                        }
                        if (selection == play_golf)
                        {
                            // play golf
                            if (await ManageBackgroundLocationConsent())
                            {
                                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                                CourseDetail course = await GetCourseToPlay(result.CourseID);

                                if (course != null)
                                {
                                    // reset the preference last hole
                                    Preferences.Set("gps_current_hole", 1);
                                    GpsPage gpsPage = new GpsPage();
                                    // delete any previous score
                                    using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
                                    {
                                        conn.CreateTable<ScoreDBRecord>();
                                        conn.Delete<ScoreDBRecord>("current_score");
                                    }
                                    App.Analytics.LogEvent("play_golf", "course_id", result.CourseID.ToString());
                                    // Here the GPS page is pushed whatever InitializePage returns;
                                    // the resume and scoring paths push only on true.
                                    gpsPage.InitializePage(course);
                                    await Navigation.PushAsync(gpsPage);
                                }
                                else
                                {
                                    await DisplayAlert(play_golf, course_load_error, ok);
                                }

                                await PopupNavigation.Instance.PopAsync(true);
                            }
                        }
                        else if (selection == play_golf_with_scoring)
                        {
                            // The scoring path keeps any saved score row; SetupScorePage is pushed
                            // only when it initializes.
                            if (await ManageBackgroundLocationConsent())
                            {
                                App.Analytics.LogEvent("play_golf_scoring", "course_id", result.CourseID.ToString());
                                await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                                CourseDetail course = await GetCourseToPlay(result.CourseID);

                                if (course != null)
                                {
                                    SetupScorePage scorePage = new SetupScorePage();
                                    if (scorePage.InitializePage(course))
                                    {
                                        await Navigation.PushAsync(scorePage);
                                    }
                                }
                                else
                                {
                                    await DisplayAlert(play_golf, course_load_error, ok);
                                }

                                await PopupNavigation.Instance.PopAsync(true);
                            }
                        }
                        else if (selection == add_to_stored_courses)
                        {
                            // store this course on the device
                            App.Analytics.LogEvent("download_course", "course_id", result.CourseID.ToString());
                            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                            // Downloads and stores the course only when it is not already stored,
                            // then rebuilds the stored tab to show it.
                            await GetCourseToPlay(result.CourseID);
                            RefreshStoredTab();
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if (selection == call_course)
                        {
                            App.Analytics.LogEvent("call_course", "course_id", result.CourseID.ToString());
                            PhoneDialer.Open(result.Phone);
                        }
                        else if (selection == get_directions)
                        {
                            App.Analytics.LogEvent("get_directions", "course_id", result.CourseID.ToString());
                            var location = new Location(result.MapLatitude, result.MapLongitude);
                            var options = new MapLaunchOptions { Name = result.CourseName };
                            await Xamarin.Essentials.Map.OpenAsync(location, options);
                        }
                        else if (selection == update_course)
                        {
                            App.Analytics.LogEvent("update_course", "course_id", result.CourseID.ToString());
                            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                            // Removing first makes GetCourseToPlay miss the local copy, so a new
                            // copy is downloaded and stored.
                            Utilities.RemoveStoredCourse(result.CourseID);
                            await GetCourseToPlay(result.CourseID);
                            RefreshStoredTab();
                            await PopupNavigation.Instance.PopAsync(true);
                        }
                        else if (selection == remove_course)
                        {
                            App.Analytics.LogEvent("remove_course", "course_id", result.CourseID.ToString());
                            // Removal is local only and needs no busy popup.
                            Utilities.RemoveStoredCourse(result.CourseID);
                            RefreshStoredTab();
                        }
                        else if (selection == add_course_review)
                        {
                            App.Analytics.LogEvent("add_review", "course_id", result.CourseID.ToString());
                            AddCourseReviewModalPage addReviewModal = new AddCourseReviewModalPage();
                            addReviewModal.CourseId = new Guid(result.CourseID);
                            await PopupNavigation.Instance.PushAsync(addReviewModal, true);
                        }
                        else if (selection == report_a_problem)
                        {
                            App.Analytics.LogEvent("report_problem", "course_id", result.CourseID.ToString());
                            ReportProblemModalPage reportProblem = new ReportProblemModalPage();
                            reportProblem.CourseName = result.CourseName;
                            reportProblem.CourseId = new Guid(result.CourseID);
                            await PopupNavigation.Instance.PushAsync(reportProblem, true);
                        }
                        // Clearing the selection lets the same row be tapped again. It raises
                        // ItemSelected once more with a null item, which the null check above
                        // ignores.
                        currentView.SelectedItem = null;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("FindCoursePage.xaml.cs", ex.Message);
            }
        }

        /// <summary>
        /// Asks for background location consent only on Android, and only until it has been given
        /// once. A refusal is not saved, so the question comes back on the next play attempt. Other
        /// platforms always return true.
        /// </summary>
        private async Task<bool> ManageBackgroundLocationConsent()
        {
            // ask for background location consent
            if (Device.RuntimePlatform == Device.Android && !Preferences.Get("background_consent", false))
            {
                if (await DisplayAlert(background_location_consent, location_consent_message, consent, cancel))
                {
                    Preferences.Set("background_consent", true);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        private void RadioButtonTabs_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            // CheckedChanged fires for the button being unchecked too; only the newly checked one
            // is handled, so each tab switch runs once.
            if (button != null && button.IsChecked)
            {
                if (RadioButtonStored.IsChecked)
                {
                    ContentViewStored.IsVisible = true;
                    ContentViewSearch.IsVisible = false;
                    ContentViewLocation.IsVisible = false;
                    RefreshStoredTab();
                }
                else if (RadioButtonSearch.IsChecked)
                {
                    ContentViewStored.IsVisible = false;
                    ContentViewSearch.IsVisible = true;
                    ContentViewLocation.IsVisible = false;
                }
                else if (RadioButtonLocation.IsChecked)
                {
                    ContentViewStored.IsVisible = false;
                    ContentViewSearch.IsVisible = false;
                    ContentViewLocation.IsVisible = true;
                    // Every switch to this tab takes a new GPS fix and reloads the nearby list
                    // from page 1.
                    RefreshLocationTab();
                }
            }
        }

        /// <summary>
        /// The resume work is fire-and-forget and manages its own busy popup.
        /// </summary>
        private void btnResumeRound_Clicked(object sender, EventArgs e)
        {
            ReloadRoundInProgress();
            return;
        }

        /// <summary>
        /// Cancelling deletes the saved round by its fixed key "current_score" and hides the
        /// banner; the next OnAppearing can then show the update prompt.
        /// </summary>
        private void btnCancelRound_Clicked(object sender, EventArgs e)
        {
            // delete any previous score
            using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.CreateTable<ScoreDBRecord>();
                conn.Delete<ScoreDBRecord>("current_score");
            }
            ContentViewRoundInProgress.IsVisible = false;
            return;
        }

        #endregion

    }
}
