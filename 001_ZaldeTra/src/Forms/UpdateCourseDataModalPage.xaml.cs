using ZaldeTra.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using ZaldeTra.Models;
using ZaldeTra.Components;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateCourseDataModalPage : PopupPage
    {
        // Event to trigger additional actions externally once the update has finished
        public event EventHandler<UpdateCourseDataResponse> CourseDataUpdated;

        public UpdateCourseDataModalPage()
        {
            InitializeComponent();
        }

        void btnCancel_Clicked(object sender, EventArgs e)
        {
            // The pop task is discarded, so the handler returns without waiting for the closing
            // animation.
            _ = PopupNavigation.Instance.PopAsync(true);
        }

        async void btnUpdate_Clicked(object sender, EventArgs e)
        {
            int recordsNeedingUpdate = 0;
            // Both buttons stay hidden for the rest of the popup's life, so a second update can't
            // start and the popup can't be closed while downloads run.
            btnUpdate.IsVisible = false;
            btnCancel.IsVisible = false;

            using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH, true))
            {
                // Create the tables if they don't exist already
                conn.CreateTable<CourseDBRecord>();

                // Check for any updates
                List<CourseDBRecord> records = conn.Table<CourseDBRecord>().ToList();
                if (records != null && records.Count() > 0)
                {
                    // We have records, lets check if any Need Updates
                    foreach (CourseDBRecord r in records)
                    {
                        // Counted first so the progress step is known before any download starts.
                        if (r.NeedsUpdate) recordsNeedingUpdate++;
                    }

                    // If we have at least 1 record to handle
                    if (recordsNeedingUpdate > 0)
                    {
                        // Caclulate the increment for the progress bar
                        double increment = 1.0 / recordsNeedingUpdate;

                        // Show the progress bar
                        ProgressBarStatus.IsVisible = true;

                        // Get the session token from preferences
                        Guid SessionToken = new Guid(Preferences.Get("session_token", Guid.Empty.ToString()));

                        // Then, Loop through the records asking if they need updates and handle accordingly
                        foreach (CourseDBRecord r in records)
                        {
                            if (r.NeedsUpdate)
                            {
                                // Downloads are awaited one at a time while the database
                                // connection stays open.
                                await Utilities.DownloadCourseToDevice(SessionToken, new Guid(r.CourseID));
                                // Each finished course adds an equal share, e.g. 4 outdated
                                // courses give 0.25 each, reaching 1.0 after the last.
                                ProgressBarStatus.Progress += increment;
                            }
                        }
                    }
                }
            }

            // Send the event to background the callbck
            if (CourseDataUpdated != null)
            {
                // Raised with Completed whenever this point is reached, even when no course needed
                // an update.
                CourseDataUpdated(this, UpdateCourseDataResponse.Completed);
            }

            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
