/*
 * Shows one item of the user's equipment, lets the user save changes to it, and, for licensed
 * users, shows drive and approach statistics fetched from the web API. InitializePage must be
 * called before the page is used. It copies the selected item into a ViewGearModel, optionally
 * fills in statistics and charts, sets up the tab radio buttons and binds the model. The radio
 * buttons switch which of three content views is visible. The save handler sends the model's
 * fields to the API, stores the returned equipment list in the local SQLite user record, and then
 * pops the page.
 */
using ZaldeTra.Components;
using ZaldeTra.Models;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewGearPage : ContentPage
    {
        /// <summary>
        /// Created by InitializePage and read by Initialize_RadioButtons and btnSaveGear_Clicked,
        /// so both rely on InitializePage having been called with a non-null item.
        /// </summary>
        private ViewGearModel model;

        public ViewGearPage()
        {
            InitializeComponent();

            // The images are embedded resources, looked up by their full resource name in the
            // assembly that contains ViewScorePage.
            ImageDriveLeft.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_left.png", typeof(ViewScorePage).GetTypeInfo().Assembly);
            ImageDriveHit.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_hit.png", typeof(ViewScorePage).GetTypeInfo().Assembly);
            ImageDriveRight.Source = ImageSource.FromResource("ZaldeTra.Resources.Images.drive_right.png", typeof(ViewScorePage).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Only calls the base method; all loading happens in InitializePage instead.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Returns false and leaves the page unbound when selEquipment is null. Otherwise it
        /// returns true after binding, even if no statistics could be fetched.
        /// </summary>
        public async Task<bool> InitializePage(SelectedEquipmentItem selEquipment)
        {
            if (selEquipment != null)
            {
                model = new ViewGearModel
                {
                    EqIndex = selEquipment.EqIndex,
                    EquipmentID = selEquipment.EquipmentID,
                    EquipmentSubType = selEquipment.EquipmentSubType,
                    Description = selEquipment.Description,
                    BusinessName = selEquipment.BusinessName,
                    ImageUri = selEquipment.ImageUri,
                    Deleted = selEquipment.Deleted,
                    Distance = selEquipment.Distance
                };

                UserDetail userDetail = Utilities.GetUserDetail();
                // Statistics are requested only when a stored user detail exists and its license
                // level is above zero; otherwise both stats stay null and no charts are built.
                if (userDetail != null && userDetail.UserInfo.LicenseLevel > 0)
                {
                    // Get club statistics for licensed users.
                    WebApiEquipmentStatisticsResponse equipmentStatisticsResponse = await ApiClient.GetEquipmentStatistics(new System.Guid(Preferences.Get("session_token", "")), userDetail.UserInfo.UserId, selEquipment.EqIndex);
                    if (equipmentStatisticsResponse != null)
                    {
                        // FirstOrDefault takes the first entry whose Type equals "Drive" exactly;
                        // when there is none, DriveStats stays null and the drive chart below is
                        // skipped.
                        model.DriveStats = equipmentStatisticsResponse.Statistics.FirstOrDefault(s => s.Type == "Drive");
                        model.ApproachStats = equipmentStatisticsResponse.Statistics.FirstOrDefault(s => s.Type == "Approach");

                        // The font size is computed once and shared by every chart built in this
                        // block.
                        int smallChartFontSize = Utilities.GetChartFontSize();

                        if (model.DriveStats != null)
                        {
                            model.DriveScoringChart = Utilities.GetScoringBreakdownChart(null, "", 10f, model.DriveStats.EagleCount, model.DriveStats.BirdieCount, model.DriveStats.ParCount, model.DriveStats.BogeyCount, model.DriveStats.DoubleBogeyCount, model.DriveStats.OtherCount, model.DriveStats.NotScoredCount, model.DriveStats.ShotCount, smallChartFontSize);
                        }

                        if (model.ApproachStats != null)
                        {
                            // ShowStatPutts is set only inside this branch, so without approach
                            // stats it keeps the model's default.
                            model.ShowStatPutts = userDetail.UserInfo.ShowStatPutts;
                            model.ApproachScoringChart = Utilities.GetScoringBreakdownChart(null, "", 10f, model.ApproachStats.EagleCount, model.ApproachStats.BirdieCount, model.ApproachStats.ParCount, model.ApproachStats.BogeyCount, model.ApproachStats.DoubleBogeyCount, model.ApproachStats.OtherCount, model.ApproachStats.NotScoredCount, model.ApproachStats.ShotCount, smallChartFontSize);
                            // The putting chart splits holes into fewer than two, exactly two and
                            // more than two putts, alongside the total putt and hole counts.
                            model.ApproachPuttingChart = Utilities.GetPuttingBreakdownChart(model.ApproachStats.PuttCount, ZaldeTra.Resources.Language.putts_per_hole, 10f, model.ApproachStats.PuttsLess2, model.ApproachStats.PuttsEqual2, model.ApproachStats.PuttsGreater2, model.ApproachStats.HoleCount, smallChartFontSize);
                        }
                    }
                }
                // Runs before BindingContext is set. Checking a radio button raises
                // CheckedChanged, which selects the matching content view.
                Initialize_RadioButtons();
                BindingContext = model;

                return true;
            }

            return false;
        }

        private void Initialize_RadioButtons()
        {
            // The drive tab takes precedence: when both kinds exist, drive is checked and approach
            // is only labelled. For example, drive stats with HoleCount 12 give the label
            // "<driving text> (12)".
            if (model.HasDriveStats)
            {
                LabelDrivingStats.Text = string.Format("{0} ({1})", ZaldeTra.Resources.Language.driving, model.DriveStats.HoleCount);
                RadioButtonDriveStatistics.IsChecked = true;
            }

            if (model.HasApproachStats)
            {
                LabelApproachStats.Text = string.Format("{0} ({1})", ZaldeTra.Resources.Language.approach, model.ApproachStats.HoleCount);
                if (!model.HasDriveStats)
                {
                    RadioButtonApproachStatistics.IsChecked = true;
                }
            }

            // With neither kind of statistics, the whole tab row is hidden.
            if (!model.HasDriveStats && !model.HasApproachStats)
            {
                GridRadioButtons.IsVisible = false;
            }
        }

        private async void btnSaveGear_Clicked(object sender, System.EventArgs e)
        {
            string token = Preferences.Get("session_token", "");

            // Only EqIndex, EquipmentID, EquipmentSubType, Deleted and Distance are sent;
            // Description, BusinessName and ImageUri are not copied into the update item.
            SelectedEquipmentItem selEquipment = new SelectedEquipmentItem
            {
                EqIndex = model.EqIndex,
                EquipmentID = model.EquipmentID,
                EquipmentSubType = model.EquipmentSubType,
                Deleted = model.Deleted,
                Distance = model.Distance

            };

            List<SelectedEquipmentItem> selEquipmentList = new List<SelectedEquipmentItem> { selEquipment };

            // A null result leaves the page open and stores nothing locally. Otherwise the
            // returned list replaces the user's whole SelectedEquipment list.
            List<SelectedEquipmentItem> updatedEquipmentList = await ApiClient.UpdateEquipmentAsync(token, selEquipmentList);

            if (updatedEquipmentList != null)
            {
                // Update local user details with the new equipment list.
                UserDetail userDetail = Utilities.GetUserDetail();

                if (userDetail != null)
                {
                    userDetail.SelectedEquipment = updatedEquipmentList;

                    // The full user detail is stored as JSON under the fixed key "current_user".
                    UserDBRecord userDBRecord = new UserDBRecord { UserKey = "current_user", UserDetail = JsonConvert.SerializeObject(userDetail), };
                    using (var db = new SQLiteConnection(App.DB_PATH))
                    {
                        // Ensures the table exists before writing, so the first save on a new
                        // database does not fail.
                        db.CreateTable<UserDBRecord>();

                        // Update if record exists.
                        db.InsertOrReplace(userDBRecord);
                    }

                    // Return to the previous page.
                    await Navigation.PopAsync();
                }
            }

        }

        /// <summary>
        /// Shared handler for the tab radio buttons. It tests edit, drive and approach in that
        /// order and shows only the view for the checked button; if none is checked, visibility is
        /// left unchanged.
        /// </summary>
        private void RadioButtonTabs_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RadioButtonEditGear.IsChecked)
            {
                ContentViewEditGear.IsVisible = true;
                ContentViewDriveStatistics.IsVisible = false;
                ContentViewApproachStatistics.IsVisible = false;

            }
            else if (RadioButtonDriveStatistics.IsChecked)
            {
                ContentViewEditGear.IsVisible = false;
                ContentViewDriveStatistics.IsVisible = true;
                ContentViewApproachStatistics.IsVisible = false;
            }
            else if (RadioButtonApproachStatistics.IsChecked)
            {
                ContentViewEditGear.IsVisible = false;
                ContentViewDriveStatistics.IsVisible = false;
                ContentViewApproachStatistics.IsVisible = true;
            }
        }
    }
}
