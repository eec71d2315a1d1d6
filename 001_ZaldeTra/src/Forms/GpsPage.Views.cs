/*
 * Builds and refreshes the GPS page's map, home, list and equipment views, and handles the
 * marked-distance measurement, the menu, the scorecard popup and closing the page. RefreshLocation
 * is the central update. It turns currentPosition into front, middle and back distances on
 * mapPosition, checks the auto-advance trigger and publishes a notification. It then calls
 * UpdateGpsMessages, RefreshMapView, RefreshListView and RefreshEquipmentView, and invalidates the
 * home canvas. SetMapViewImage gives each hole a bitmap once: from the SQLite record plus the
 * local cache, else a generated background sized to the rotated hole, which a downloaded image
 * then replaces. Distances come from Haversine meters and are multiplied by 1.09361 whenever
 * measurementUnit is "YD".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SQLite;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using FFImageLoading;
using FFImageLoading.Transformations;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Extended;
using ZaldeTra.Messages;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using ZaldeTra.Components;

namespace ZaldeTra.Forms
{
    /// <summary>
    /// Page to display the GPS holes
    /// </summary>
    public partial class GpsPage : ContentPage
    {
        /// <summary>
        /// Set the view model equipmentViewModel for the list binding
        /// </summary>
        private void SetEquipmentViewModel()
        {
            // The view model is rebuilt only while a hole is selected; with no selection, the
            // previous list and ItemsSource stay as they were.
            HoleSequenceItem Hole = GetSelectedHole();
            if (Hole != null)
            {
                // A fresh list on each call discards earlier Remaining values;
                // RefreshEquipmentView fills Remaining on the items built here.
                equipmentViewModel = new List<GpsEquipmentViewItem>();

                UserDetail userDetail = Utilities.GetUserDetail();
                // Without a user detail or selected equipment, the list stays empty and the
                // ListView below still gets bound to that empty list.
                if (userDetail != null && userDetail.SelectedEquipment != null)
                {
                    // Equipment flagged Deleted is skipped, so it never appears in the view or
                    // receives Remaining updates.
                    foreach (SelectedEquipmentItem equip in userDetail.SelectedEquipment.Where(e => e.Deleted == false))
                    {
                        //we add to the view model only a shortley part of the equipment data
                        GpsEquipmentViewItem equipment = new GpsEquipmentViewItem()
                        {
                            EqIndex = equip.EqIndex,
                            Description = equip.Description,
                            EquipmentSubType = equip.EquipmentSubType,
                            ImageUri = equip.ImageUri,
                            Distance = equip.Distance
                        };

                        // approachStats is optional; when it is null, the statistic fields keep
                        // their default values.
                        if (approachStats != null)
                        {
                            // A statistic must match both the equipment index and the selected
                            // hole number; only the first match is used if several exist.
                            UserApproachStatistic userStats = approachStats.FirstOrDefault(s => s.EqIndex == equipment.EqIndex && s.HoleNumber == Hole.HoleNumber);
                            if (userStats != null)
                            {
                                equipment.Attempts = userStats.Attempts;
                                equipment.Average1stPutt = userStats.Average1stPutt;
                                equipment.AverageScore = userStats.AverageScore;
                                equipment.GreensHit = userStats.GreensHit;
                            }
                        }

                        // The same object is later found by RefreshEquipmentView through
                        // equipmentViewModel, so both see one set of items.
                        equipmentViewModel.Add(equipment);
                    }
                }

                // The ListView gets a longest-distance-first ordering over the items in
                // equipmentViewModel, e.g. distances 200, 150, 90 in that order.
                lvEquipmentList.ItemsSource = equipmentViewModel.OrderByDescending(e => e.Distance);
            }
        }

        /// <summary>
        /// Set view map image, if needed retrieve from api
        /// </summary>
        /// <param name="gpsHole">Course map hole</param>
        private async void SetMapViewImage(CourseMapHole gpsHole)
        {
            // The method is async void, so callers cannot await it; every failure ends in the log
            // below, with whatever bitmap was already assigned left in place.
            try
            {
                // A hole gets an image only once; after any bitmap is set, including the generated
                // default, later calls for this hole do nothing.
                if (gpsHole.HoleImage == null)
                {
                    HoleSequenceItem Hole = GetSelectedHole();
                    if (Hole != null)
                    {
                        // The key joins course id and hole number, e.g. course 12, hole 7 gives
                        // "12_7". It is used as the SQLite primary key and as the local cache key.
                        string stencilKey = courseDetail.CourseId.ToString() + "_" + Hole.HoleNumber.ToString();
                        using (var conn = new SQLiteConnection(App.DB_PATH, true))
                        {
                            // CreateTable makes sure the table exists before Find queries it on a
                            // fresh database.
                            conn.CreateTable<CourseStencilImageInfo>();
  
                            // Find looks the record up by its primary key value and yields null
                            // when no row has that key.
                            CourseStencilImageInfo stencilInfo = conn.Find<CourseStencilImageInfo>(stencilKey);
                            if (stencilInfo != null)
                            {
                                // Both the stored record and the cached stream must be present; if
                                // either is missing, the code falls through to build a default
                                // image and download again.
                                Stream cachedStencil = ApiClient.GetDataFromLocalCache(stencilKey);
                                if (cachedStencil != null)
                                {
                                    gpsHole.StencilInfo = stencilInfo;
                                    gpsHole.HoleImage = SKBitmap.Decode(cachedStencil);
                                    return;
                                }
                            }

                            // The midpoint is the plain average of tee and green coordinates, e.g.
                            // tee latitude 40.000 and green latitude 40.002 give 40.001. All hole
                            // points rotate around its pixel.
                            GeoPoint holeCenter  = new GeoPoint()
                            {
                                lat = (gpsHole.TeeLatitude + gpsHole.GreenLatitude)/2,
                                lng = (gpsHole.TeeLongitude + gpsHole.GreenLongitude) / 2
                            };

                            //create a map projection at resolution level 18
                            MapProjection mapProjection = new MapProjection(18);

                            //determine the rotation bearring angle from the tee to green positions
                            double bearing = MapProjection.GetBearing(gpsHole.TeeLatitude, gpsHole.TeeLongitude, gpsHole.GreenLatitude, gpsHole.GreenLongitude);

                            //convert to pixel position
                            PixPoint holeCenterPixel = mapProjection.FromCoordinatesToPixel(holeCenter);

                            //convert and determine the pixel position of the tee, green center and possibly fron and back pin position
                            List<PixPoint> holePoints = new List<PixPoint>()
                            {
                                MapProjection.RotatePoint(mapProjection.FromCoordinatesToPixel(new GeoPoint(gpsHole.TeeLatitude, gpsHole.TeeLongitude)), holeCenterPixel, 360 - bearing),
                                MapProjection.RotatePoint(mapProjection.FromCoordinatesToPixel(new GeoPoint(gpsHole.HoleLatitude, gpsHole.HoleLongitude)), holeCenterPixel, 360 - bearing)
                            };

                            //check the optional front and back pin positions
                            if (gpsHole.ExtraLatitude != 0 && gpsHole.ExtraLongitude != 0)
                            {
                                // The extra point is used only when both its latitude and
                                // longitude are nonzero; zero in either counts as absent.
                                holePoints.Add(MapProjection.RotatePoint(mapProjection.FromCoordinatesToPixel(new GeoPoint(gpsHole.ExtraLatitude, gpsHole.ExtraLongitude)), holeCenterPixel, 360 - bearing));
                            }

                            //add the green position
                            holePoints.Add(MapProjection.RotatePoint(mapProjection.FromCoordinatesToPixel(new GeoPoint(gpsHole.GreenLatitude, gpsHole.GreenLongitude)), holeCenterPixel, 360 - bearing));

                            //create a rectangle to fit the hole
                            Bounds rectangle = MapProjection.GetBounds(holePoints);

                            //get center
                            PixPoint rectCenterPixel = new PixPoint(rectangle.X + (rectangle.Width / 2), rectangle.Y + (rectangle.Height / 2));

                            //expand to add frame
                            rectangle.Width += 220;
                            // The 220 pixels are added after the center was taken, so the frame
                            // adds 110 pixels on each side, e.g. 300 by 500 bounds become 520 by
                            // 720 around the same center.
                            rectangle.Height += 220;

                            //create default background image
                            gpsHole.HoleImage = new SKBitmap(Convert.ToInt32(rectangle.Width), Convert.ToInt32(rectangle.Height));
                            // The offset is the top-left corner of the framed rectangle in level
                            // 18 pixel space. With center (1000, 2000) and size 520 by 720, it is
                            // (740, 1640). DefaultImage is set true for this generated record.
                            gpsHole.StencilInfo = new CourseStencilImageInfo()
                            {
                                XOffset = Convert.ToInt32(rectCenterPixel.X - (rectangle.Width / 2)),
                                YOffset = Convert.ToInt32(rectCenterPixel.Y - (rectangle.Height / 2)),
                                Zoom = 18,
                                Type = "map",
                                DefaultImage = true
                            };
                            
                            // The canvas draws into the new bitmap and is disposed as the block
                            // ends; the bitmap itself stays on gpsHole.
                            using (var skCanvas = new SKCanvas(gpsHole.HoleImage))
                            {
                                //draw the background and guides
                                DrawHoleDefaultBackground(skCanvas, gpsHole);
                            }

                            // With no session token, the generated background stays and nothing is
                            // stored. Because HoleImage is now set, later calls skip the download
                            // as well.
                            string token = Preferences.Get("session_token", "");
                            // The token has to parse as a Guid for the API call below; a malformed
                            // token throws and is caught by the handler at the end.
                            if (!string.IsNullOrEmpty(token))
                            {
                                //try to get from api
                                CourseStencilImageInfo stencilImage = await ApiClient.GetHoleImageUrl(new Guid(token), courseDetail.CourseId, Hole.HoleNumber);
                                // A null response from the API leaves the generated background in
                                // place.
                                if (stencilImage != null)
                                {
                                    // The download gets the same stencilKey that the cache lookup
                                    // above uses; the using block keeps the SQLite connection open
                                    // across these awaits.
                                    Stream imageData = await ApiClient.DownloadDataAsStreamAsync(stencilImage.Path, stencilKey);
                                    // If no data arrives, nothing is stored, and the default image
                                    // and default offsets stay in use.
                                    if (imageData != null)
                                    {
                                        // StencilKey is set before saving so the stored row has
                                        // the key that Find searches for on the next visit.
                                        stencilImage.StencilKey = stencilKey;
                                        // InsertOrReplace overwrites any earlier row with the same
                                        // key, so an outdated record without a cached stream gets
                                        // replaced here.
                                        conn.InsertOrReplace(stencilImage);

                                        // The downloaded offsets and zoom replace the default
                                        // record, so drawing positions follow the image that was
                                        // received.
                                        gpsHole.StencilInfo = stencilImage;
                                        // The bitmap is decoded from the downloaded stream,
                                        // replacing the generated background.
                                        gpsHole.HoleImage = SKBitmap.Decode(imageData);
                                        // RefreshLocation recomputes distances and invalidates the
                                        // canvases so the new image is drawn; the lines after it
                                        // then clear the scale and refit.
                                        RefreshLocation();

                                        //reset the scale so that it is recalculated
                                        mapPosition.FullScale = null;
                                        //force to fit
                                        UpdateImageProperties(0, 0, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Only the message is logged, without the stack trace.
                App.Log.Error("GpsPage.SetMapViewImage", e.Message);
            }
        }
        #region Marked Location
        /// <summary>
        /// Allows to mark a position anywhere on the course and measure the chips and putts
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private async void btnMarkLocation_Clicked(System.Object sender, System.EventArgs e)
        {
            // The first press stores the start point and the second press opens the result popup.
            // currentPosition has to be set before the first press, because its coordinates are
            // read directly.
            if (markedPositionStart == null)
            {
                //mark the position
                markedPositionStart = new GpsPosition(currentPosition.Latitude, currentPosition.Longitude);
                // The indicator shown here is updated on each refresh by UpdateGpsMessages and
                // hidden again when the measurement is cleared.
                ContentViewMarkedDistance.IsVisible = true;
            }
            else
            {
                // The distance is formatted without decimals, e.g. 42.6 shows as 43, with the
                // yards label for "YD" and meters otherwise.
                string message = string.Format(Language.total_distance_measured, GetMarkedDistance().ToString("0"), (measurementUnit == "YD") ? Language.yards : Language.meters);
                MeasureDistanceModalPage page = new MeasureDistanceModalPage();
                // Each press creates a new popup with its own handler, which brings the user's
                // choice back to GpsPage_MeasureDistanceUpdated.
                page.MeasureDistanceUpdated += GpsPage_MeasureDistanceUpdated;
                page.SetMessage(message);
                await PopupNavigation.Instance.PushAsync(page, true);
            }
        }

        /// <summary>
        /// Process the user selection of the measured location
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="result">Selected action</param>
        private void GpsPage_MeasureDistanceUpdated(System.Object sender, Forms.MeasureDistanceModalPageResult result)
        {
            // MarkDrive first saves the measured distance as the drive of the current hole, then
            // also goes through the clearing branch below.
            if (result == MeasureDistanceModalPageResult.MarkDrive)
            {
                HoleSequenceItem currentHole = GetSelectedHole();
                ScoreDBRecord currentScore = Utilities.GetCurrentScore();
                if (currentHole != null && currentScore != null)
                {
                    // Scores are stored as a JSON string on the database record, so they are
                    // deserialized, changed and serialized back before saving.
                    ScoreInformation scoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(currentScore.ScoreInfo);
                    if (scoreInfo != null)
                    {
                        // The score row is matched by HoleOrder, the position in the round, not by
                        // HoleNumber.
                        ScoreListItem scoreItem = scoreInfo.Scores.FirstOrDefault(s => s.HoleOrder == currentHole.HoleOrder);
                        if (scoreItem != null)
                        {
                            // Convert.ToInt32 rounds to the nearest integer and takes the even one
                            // on halves, e.g. 212.5 becomes 212 and 213.5 becomes 214.
                            scoreItem.DriveDistance = Convert.ToInt32(GetMarkedDistance());
                            currentScore.ScoreInfo = JsonConvert.SerializeObject(scoreInfo);

                            // The whole record is written back with the updated JSON; CreateTable
                            // first makes sure the table exists.
                            using (var conn = new SQLiteConnection(App.DB_PATH, true))
                            {
                                conn.CreateTable<ScoreDBRecord>();
                                conn.InsertOrReplace(currentScore);
                            }
                        }
                    }
                }
            }

            // Any other result keeps the start point, so the user can keep walking and the label
            // keeps updating.
            if (result == MeasureDistanceModalPageResult.Clear || result == MeasureDistanceModalPageResult.MarkDrive)
            {
                //clear the marked poistion
                markedPositionStart = null;

                //hide the indicator
                ContentViewMarkedDistance.IsVisible = false;

                //force to fit
                UpdateImageProperties(0, 0, null);
            }
        }

        /// <summary>
        /// Determine the distance between the marked poistion and the current GPS position
        /// this function is used for measuring chips and putts.
        /// </summary>
        /// <returns>Distance in current measuring system</returns>
        private double GetMarkedDistance()
        {
            // Without a marked start, 0 is returned, and callers show it as "0".
            if (markedPositionStart != null)
            {
                //calculate distance betweem markes point and current
                if (measurementUnit == "YD")
                {
                    // One meter is 1.09361 yards, so 100 meters shows as 109.361, which is
                    // displayed as 109.
                    return currentPosition.HaversineDistanceMeters(markedPositionStart) * 1.09361;
                }
                else
                {
                    return currentPosition.HaversineDistanceMeters(markedPositionStart);
                }
            }

            return 0;
        }
        #endregion

        /// <summary>
        /// Display the popup menu page
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private async void btnMenu_Clicked(System.Object sender, System.EventArgs e)
        {
            // The four view choices are always offered; scorecard and submit are added only when a
            // current score exists.
            List<string> choices = new List<string>() {
                Language.map_view,
                Language.home_view,
                Language.list_view,
                Language.equip_view
            };

            if (Utilities.GetCurrentScore() != null)
            {
                choices.Add(Language.scorecard);
                choices.Add(Language.submit_score);
            }

            choices.Add(Language.report_a_problem);

            // The action sheet returns the chosen text, or the cancel text when cancelled, which
            // matches no branch below, so nothing happens.
            var action = await DisplayActionSheet(Language.menu, Language.cancel, null, choices.ToArray());
            // A view choice is saved to preferences, so SetCurrentView and later visits pick it
            // up.
            if (action == Language.map_view || action == Language.home_view || action == Language.list_view || action == Language.equip_view)
            {
                Preferences.Set("gps_current_view", action);
                SetCurrentView();
                return;
            }

            if (action == Language.scorecard)
            {
                ViewScorecard();
                return;
            }

            if (action == Language.submit_score)
            {
                // InitializePage is called before the page is pushed onto the navigation stack.
                SubmitScorePage page = new SubmitScorePage();
                page.InitializePage();
                await Navigation.PushAsync(page);
                return;
            }

            if (action == Language.generate_score)
            {
                GenerateScorecardData();
                return;
            }

            if (action == Language.report_a_problem)
            {
                // The course name is filled in only when a current score exists; otherwise the
                // report popup opens without it.
                ReportProblemModalPage reportProblem = new ReportProblemModalPage();
                ScoreDBRecord currentScore = Utilities.GetCurrentScore();
                if (currentScore != null)
                {
                    reportProblem.CourseName = currentScore.CourseName;
                }
                await PopupNavigation.Instance.PushAsync(reportProblem, true);
                return;
            }
        }

        /// <summary>
        /// View the scorecard
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void btnScorecard_Clicked(System.Object sender, System.EventArgs e)
        {
            // The button does the same as the scorecard menu entry.
            ViewScorecard();
        }

        /// <summary>
        /// Popup a view upload a score card
        /// </summary>
        private async void ViewScorecard()
        {
            // The activity popup appears first and is popped at the end in every case, even
            // without a scorecard or when InitializePage returns false.
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
            ScoreDBRecord scoreCard = Utilities.GetCurrentScore();
            if (scoreCard != null)
            {
                // Empty user info and equipment are the defaults, so the scorecard can still be
                // built when no user detail is stored.
                ScoreDetail submitScoreInfo = new ScoreDetail()
                {
                    UserInfo = new UserInformation(),
                    ScoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(scoreCard.ScoreInfo),
                    SelectedEquipment = new List<SelectedEquipmentItem>()
                };

                UserDetail userDetail = Utilities.GetUserDetail();
                if (userDetail != null)
                {
                    submitScoreInfo.UserInfo = userDetail.UserInfo;                        
                    submitScoreInfo.SelectedEquipment = userDetail.SelectedEquipment;
                }

                ViewScorecardPage page = new ViewScorecardPage();
                // The page is pushed only when InitializePage accepts the data.
                if (page.InitializePage(submitScoreInfo))
                {
                    await Navigation.PushAsync(page);
                }
            }

            //close the popup
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Set the current view
        /// </summary>
        private void SetCurrentView()
        {
            // The map view is the default when nothing is saved. The saved text is compared with
            // the current Language strings, and if none matches, all four views are hidden.
            string preferedView = Preferences.Get("gps_current_view", Language.map_view);
            if (!string.IsNullOrEmpty(preferedView))
            {
                ContentViewMapView.IsVisible = (preferedView == Language.map_view);
                ContentViewHomeView.IsVisible = (preferedView == Language.home_view);
                ContentViewListView.IsVisible = (preferedView == Language.list_view);
                ContentViewEquipmentView.IsVisible = (preferedView == Language.equip_view);
            }
        }

        /// <summary>
        /// Check if we most advance to the next hole
        /// </summary>
        /// <param name="gpsHole">GPS hole information</param>
        private void UpdateHoleAutoAdvance(CourseMapHole gpsHole)
        {
        }

        /// <summary>
        /// Determine if this is the active page
        /// </summary>
        private bool IsActivePage
        {
            // The page counts as active only when the type name at the top of the navigation stack
            // is exactly "GpsPage"; any exception reads as not active.
            get
            {
                try
                {
                    if (Navigation.NavigationStack != null && Navigation.NavigationStack.Count > 0)
                    {
                        string currentPage = Navigation.NavigationStack.Last().GetType().Name;
                        Console.WriteLine("ActivePage: " + currentPage);
                        return (currentPage == "GpsPage");
                    }
                }  
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Update the UI, recalculate distances, measurements
        /// Assumes there is also a hole selected with predefine map data and the currentposition is valid
        /// </summary>
        private void RefreshLocation()
        {
            // Distances are computed first because the views refreshed afterwards read them from
            // mapPosition.
            try
            {
                //get currently selected hole details
                HoleSequenceItem Hole = GetSelectedHole();
                // Without a selected hole or course detail, nothing is recalculated and no view is
                // refreshed.
                if (Hole != null && courseDetail != null)
                {
                    //get current gpshole information
                    CourseMapHole gpsHole = courseDetail.Holes.FirstOrDefault(h => h.HoleNumber == Hole.HoleNumber);
                    // When the hole has no map data, the distances keep their old values, but the
                    // views below are still refreshed.
                    if (gpsHole != null)
                    {
                        //calculate distance marks from current position
                        if (currentPosition != null)
                        {
                            //calculate distance based on measuement type
                            if (measurementUnit == "YD")
                            {
                                // mapPosition has to exist here; the three distances are in yards
                                // for "YD" and in meters otherwise.
                                mapPosition.FrontDistance = currentPosition.HaversineDistanceMeters(mapPosition.GreenFront) * 1.09361;
                                mapPosition.MiddleDistance = currentPosition.HaversineDistanceMeters(mapPosition.GreenMiddle) * 1.09361;
                                mapPosition.BackDistance = currentPosition.HaversineDistanceMeters(mapPosition.GreenBack) * 1.09361;
                            }
                            else
                            {
                                mapPosition.FrontDistance = currentPosition.HaversineDistanceMeters(mapPosition.GreenFront);
                                mapPosition.MiddleDistance = currentPosition.HaversineDistanceMeters(mapPosition.GreenMiddle);
                                mapPosition.BackDistance = currentPosition.HaversineDistanceMeters(mapPosition.GreenBack);
                            }

                            //check for hole transittion
                            if (autoHoleTransition)
                            {
                                //check if we are within 35m of the green
                                if (!Hole.AutoTriggered && !autoAdvanceStart.HasValue && mapPosition.MiddleDistance > 0 && mapPosition.MiddleDistance <= 35)
                                {
                                    // MiddleDistance is already in the display unit, so the 35
                                    // limit means 35 yards in "YD" mode. AutoTriggered stops the
                                    // same hole from starting the timer again.
                                    Hole.AutoTriggered = true;
                                    autoAdvanceStart = DateTime.Now;
                                }

                                //check if we are walking to the next hole
                                if (autoAdvanceStart.HasValue)
                                {
                                    // While autoAdvanceStart is set, PromptForAutoAdvance runs on
                                    // every refresh.
                                    PromptForAutoAdvance();
                                }
                            }

                            //set gps accuracy color
                            LineGpsAccuracy.BackgroundColor = Color.FromHex(GetAccuracyColor(currentPosition.Accuracy));

                            //update the service notification with the currently checked hole info
                            MessagingCenter.Send<NotificationPublishMessage>(new NotificationPublishMessage()
                            {
                                Id = GPS_SERVICE_NOTIFICATION_ID,
                                IntentKey = "GpsPage",
                                Title = Language.brarivia_gps,
                                Message = string.Format(Language.gps_hole_notification_message, gpsHole.HoleNumber, gpsHole.Par, (mapPosition.MiddleDistance > 1000) ? "--" : mapPosition.MiddleDistance.ToString("0"))
                            }, "NotificationPublish");
                        }
                        else
                        {
                            // With no position, all three distances are 0. They stay under the
                            // 1000 limits, so the too-far message is hidden and the equipment
                            // labels show 0.
                            mapPosition.FrontDistance = 0;
                            mapPosition.MiddleDistance = 0;
                            mapPosition.BackDistance = 0;
                        }
                    }

                    // UpdateGpsMessages is async void and not awaited, so its visibility changes
                    // can land after the rest of this refresh.
                    UpdateGpsMessages();

                    //refresh the map view
                    RefreshMapView();

                    //refresh the home view
                    gridDistanceCanvas.InvalidateSurface();

                    //refresh list view model
                    RefreshListView();

                    //refresh the equipment view model
                    RefreshEquipmentView();
                }
            }
            catch (Exception e)
            {
                // Any failure stops the remaining refresh steps; only the message is logged.
                App.Log.Error("GpsPage.xaml.cs", e.Message);
            }
        }

        /// <summary>
        /// Update the gps message views according to gps status and distances
        /// </summary>
        private async void UpdateGpsMessages()
        {
            // The GPS status check is awaited, so the panels change after this method has already
            // returned to RefreshLocation.
            if (mapPosition != null)
            {
                //if unit has GPS then determine if we can display a message, too far away
                if (await Utilities.GetCurrentGpsStatus() == GpsStatus.Always)
                {
                    //enable the gps position information
                    ContentViewGpsInformation.IsVisible = false;

                    //determine if the coourse is too far away
                    if (mapPosition.FrontDistance > 1000 || mapPosition.MiddleDistance > 1000 || mapPosition.BackDistance > 1000)
                    {
                        // The limit is 1000 in the current unit, and any one of the three
                        // distances over it shows the too-far message, e.g. back 1002 with middle
                        // 980.
                        ContentViewDistanceToFar.IsVisible = true;
                    }
                    else
                    {
                        ContentViewDistanceToFar.IsVisible = false;
                    }
                }
                else
                {
                    // When GPS is not always available, only the information panel is shown; the
                    // too-far panel keeps its last state.
                    ContentViewGpsInformation.IsVisible = true;
                }
            }

            //update marked distance
            if (markedPositionStart != null)
            {
                // The marked distance label is recalculated on every location refresh while a
                // start point exists.
                LabelMarkedDistance.Text = GetMarkedDistance().ToString("0");
            }
        }

        /// <summary>
        /// Update the Distance to Green view
        /// </summary>
        private void RefreshMapView()
        {
            // Invalidating the surface asks the canvas to repaint with the current mapPosition
            // values.
            screenCanvas.InvalidateSurface();
        }

        /// <summary>
        /// Update the hole view
        /// </summary>
        private void RefreshHomeView()
        {
            //update the center view according to gps
            //load current hole
            HoleSequenceItem Hole = GetSelectedHole();
            // The feature label and the par button are updated only while a hole is selected.
            if (Hole != null)
            {
                if (mapPosition != null)
                {
                    //count the number of features for the view
                    IEnumerable<CourseMapFeature> Features = courseDetail.Features.Where(f => f.HoleNumber == Hole.HoleNumber);
                    // The count includes the green as an extra entry, e.g. 3 features give 4;
                    // Where never returns null, so the fallback to 1 is not reached.
                    currentFeatureCount = (Features != null) ? Features.Count() + 1 : 1;

                    //if first feature the feature useally the green
                    if (currentFeature == -1)
                    {
                        //assume green
                        imgFeatureIcon.Source = GetIconForFeatureType("GM");
                        // currentFeature -1 stands for the green, shown as entry 1 of the count.
                        lblFeatureName.Text = string.Format("{0} ({1}/{2})", Language.green, 1, currentFeatureCount);
                    }
                    else if (currentFeature < Features.Count())
                    {
                        // Feature index 0 is shown as entry 2, which is why the label adds 2. An
                        // index at or past the end leaves the icon and label unchanged.
                        CourseMapFeature feature = Features.ElementAt(currentFeature);
                        if (feature != null && currentPosition != null)
                        {
                            imgFeatureIcon.Source = GetIconForFeatureType(feature.FeatureType);
                            lblFeatureName.Text = string.Format("{0} ({1}/{2})", feature.Description, currentFeature + 2, currentFeatureCount);
                        }
                    }

                    gridDistanceCanvas.InvalidateSurface();
                }

                // The par button uses the men's values; the handicap is added only when it is
                // above zero, e.g. par 4 and handicap 7 give the par label followed by 4/7.
                HoleDetailItem holeDetail = courseDetail.HoleDetails.FirstOrDefault(h => h.HoleNumber == Hole.HoleNumber);
                if (holeDetail != null)
                {
                    if (holeDetail.MensPar != null)
                    {
                        if (holeDetail.MensHandicap != null && holeDetail.MensHandicap > 0)
                        {
                            btnParInfo.Text = string.Format("{0} {1}/{2}", Language.par, holeDetail.MensPar, holeDetail.MensHandicap);
                        }
                        else
                        {
                            btnParInfo.Text = string.Format("{0} {1}", Language.par, holeDetail.MensPar);
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// Update the distances in the view model for the ListView
        /// </summary>
        private void RefreshListView()
        {
            // Only items with a stored reach or carry point get that distance; the other distance
            // keeps its value.
            if (listViewModel != null)
            {
                foreach (GpsListViewItem item in listViewModel)
                {
                    if (currentPosition != null)
                    {
                        //calculate distance based on measuement type
                        if (measurementUnit == "YD")
                        {
                            if (item.ReachPostion != null)
                            {
                                item.ReachDistance = currentPosition.HaversineDistanceMeters(item.ReachPostion) * 1.09361;
                            }

                            if (item.CarryPostion != null)
                            {
                                item.CarryDistance = currentPosition.HaversineDistanceMeters(item.CarryPostion) * 1.09361;
                            }
                        }
                        else
                        {
                            if (item.ReachPostion != null)
                            {
                                item.ReachDistance = currentPosition.HaversineDistanceMeters(item.ReachPostion);
                            }

                            if (item.CarryPostion != null)
                            {
                                item.CarryDistance = currentPosition.HaversineDistanceMeters(item.CarryPostion);
                            }
                        }
                    }
                    else
                    {
                        // Without a position, both distances become null instead of 0.
                        item.ReachDistance = null;
                        item.CarryDistance = null;
                    }
                }
            }
        }

        /// <summary>
        /// Update values in the equiptment view view
        /// </summary>
        private void RefreshEquipmentView()
        {
            // Below 1000 the distance is shown rounded, otherwise "--". Exactly 1000 shows "--"
            // even though UpdateGpsMessages, which uses greater than 1000, does not show the
            // too-far message.
            if (mapPosition != null)
            {
                if (mapPosition.FrontDistance < 1000)
                    lblEquipViewFront.Text = mapPosition.FrontDistance.ToString("0");
                else
                    lblEquipViewFront.Text = "--";

                if (mapPosition.MiddleDistance < 1000)
                    lblEquipViewMiddle.Text = mapPosition.MiddleDistance.ToString("0");
                else
                    lblEquipViewMiddle.Text = "--";

                if (mapPosition.BackDistance < 1000)
                    lblEquipViewBack.Text = mapPosition.BackDistance.ToString("0");
                else
                    lblEquipViewBack.Text = "--";

                if (equipmentViewModel != null)
                {
                    foreach (GpsEquipmentViewItem equipment in equipmentViewModel)
                    {
                        // Remaining is the rounded middle distance minus the club distance, e.g.
                        // 152.4 becomes 152, and minus 140 gives 12. It is negative when the club
                        // reaches past the middle.
                        equipment.Remaining = Convert.ToInt32(mapPosition.MiddleDistance) - equipment.Distance;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the icon for a stencil feature
        /// </summary>
        /// <param name="featureType">Feature type code</param>
        /// <returns>Feature image</returns>
        private ImageSource GetIconForFeatureType(string featureType)
        {
            // Feature codes map to embedded image resources; an unknown code returns null and
            // leaves the icon empty.
            switch (featureType)
            {
                case "GF":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.greenfront.png");
                case "GM":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.greenmiddle.png");
                case "GB":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.greenback.png");
                case "WT":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.water.png");
                case "BK":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.bunker.png");
                case "TR":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.tree.png");
                case "OB":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.hazard.png");
                case "LM":
                    return ImageSource.FromResource("ZaldeTra.Resources.Images.landmark.png");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Fake data population
        /// </summary>
        private void GenerateScorecardData()
        {
            //get the current scorcard
            ScoreDBRecord currentScore = Utilities.GetCurrentScore();
            if (currentScore != null)
            {
                // The generator is seeded from a new Guid hash, so each run produces different
                // scores.
                Random random = new Random(Guid.NewGuid().GetHashCode());
                // Every row except the last gets filled with random values; the last row is
                // treated as the total.
                ScoreInformation scoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(currentScore.ScoreInfo);
                foreach (ScoreListItem item in scoreInfo.Scores)
                {
                    //last item is a total
                    if (scoreInfo.Scores.Last() != item)
                    {
                        // Missing par defaults to 4 and is stored back on the row.
                        item.Par = item.Par ?? 4;
                        // The upper bound of Random.Next is exclusive, so par 4 gives scores from
                        // 3 to 7.
                        item.Score = random.Next(item.Par.Value - 1, item.Par.Value + 4);
                        if (item.Par > 3)
                        {
                            // Fairway values 0 to 3 are set only for holes with par above 3; par 3
                            // rows keep their old value.
                            item.Fairway = random.Next(0, 4);
                        }

                        // Green gets 0 or 1, and Entered marks the row as filled.
                        item.Green = random.Next(0, 2);
                        item.Entered = true;
                    }
                    else
                    {
                        // The total row is not changed; its hole number is passed to
                        // UpdateHoleNumber instead.
                        UpdateHoleNumber(item.HoleNumber);
                    }
                }

                using (var conn = new SQLiteConnection(App.DB_PATH, true))
                {
                    // The scores are serialized back into the same record, which InsertOrReplace
                    // then overwrites.
                    currentScore.ScoreInfo = JsonConvert.SerializeObject(scoreInfo);
                    conn.InsertOrReplace(currentScore);
                }
            }
        }

        /// <summary>
        /// Disable pressing the hardware button without shutting down service
        /// </summary>
        /// <returns>true to ignore page close</returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true right away cancels the default back navigation. The dialog answer
            // comes later in a continuation, which may run off the UI thread, so Close_Page is
            // dispatched to the main thread.
            DisplayAlert(Language.close_gps, Language.are_you_sure_you_wish_to_proceed, Language.yes, Language.no).ContinueWith((task) =>
            {
                if (task.Result)
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Close_Page();
                    });
            });


            return true;
        }

        /// <summary>
        /// Closes the GPS page
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private async void btnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            // Closing happens only when the user confirms; otherwise the page stays and GPS keeps
            // running.
            if (await DisplayAlert(Language.close_gps, Language.are_you_sure_you_wish_to_proceed, Language.yes, Language.no))
            {
                Close_Page();
            }
        }
    }
}
