using ZaldeTra.Resources;
using ZaldeTra.Components;
using Microcharts;
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Sharpnado.Shades;
using SQLite;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZaldeTra.Messages;
using ZaldeTra.Models;
using Rg.Plugins.Popup.Services;
using MonkeyCache.FileStore;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ZaldeTra.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GpsPage : ContentPage
	{
		// constants
		const int GPS_SERVICE_NOTIFICATION_ID = 34532;

		// variables
		private CourseDetail courseDetail;
		private MapPositionInfo mapPosition;
		private SKImageInfo screenInfo;
		private SKBitmap currentPositionIcon;
		private GpsPosition currentPosition;
		private GpsPosition markedPositionStart;
		bool gpsServiceRunning = false;
		public bool scoringEnabled;
		public string measurementUnit;
		public bool autoHoleTransition;

		int currentFeature;
		int currentFeatureCount;

		DateTime? autoAdvanceStart;

		List<HoleSequenceItem> holeSequence;
		List<UserApproachStatistic> approachStats;

		public List<GpsListViewItem> listViewModel;
		public List<GpsEquipmentViewItem> equipmentViewModel;

		protected override void OnAppearing()
		{
			
			base.OnAppearing();

			CheckGps();
		}

		public async void CheckGps()
		{

			if (!gpsServiceRunning)
			{
				

				await CheckAndRequestLocationPermission();

				// The service is started only when location permission is granted.
				if (await Utilities.GetCurrentGpsStatus() != GpsStatus.Disabled)
				{

					

					#region Gps

#pragma warning disable 4014
					// gpsServiceRunning becomes true only when the "GpsStartService" subscriber
					// runs, so CheckGps can send again before that message arrives.
					MessagingCenter.Send<GpsStartServiceMessage>(new GpsStartServiceMessage
					{
						IntentKey = "GpsPage",
						NotificationId = GPS_SERVICE_NOTIFICATION_ID,
						NotificationTitle = Language.brarivia_gps,
						NotificationMessage = Language.location_service_starting,
						TimeInterval = Convert.ToInt64(Preferences.Get("gps_sensitivity", "5000"))  // 5 Seconds
					}, "GpsStartService");
#pragma warning restore 4014


					#endregion


				}

			}

		}

		private void PromptForAutoAdvance()
		{	

			// if Android always do, if iOS only in the Foreground
			if (Device.RuntimePlatform == "Android" || App.Status.IsForeground()) {
				if (autoAdvanceStart.HasValue) {

					// set as visible every time
					ContentViewAutoAdvanceHole.IsVisible = true;

					// Countdown is 30 seconds from autoAdvanceStart, clamped at 0. Example: 12.4 s
					// elapsed leaves 17.6, shown as "18".
					TimeSpan timeDifference = DateTime.Now - autoAdvanceStart.Value;

					double timeLeft = Math.Max(0, 30 - timeDifference.TotalSeconds);

					btnAutoAdvanceHoleCancel.Text = Language.cancel + " (" + timeLeft.ToString("0") + ")";

					// check if time has passed
					if (IsActivePage && timeLeft == 0) {

						// reset trigger
						autoAdvanceStart = null;

						// set where it was triggered
						HoleSequenceItem selectedHole = GetSelectedHole();

						if (selectedHole != null) {

							// Marks the hole being left as auto triggered, before MoveNextHole
							// changes the selection.
							selectedHole.AutoTriggered = true;
						
						}

						// hide popup
						ContentViewAutoAdvanceHole.IsVisible = false;

						// and move to the next hole
						MoveNextHole();
					} 
				}
			}


		}

		// constructor
		public GpsPage()
		{
			
			InitializeComponent();
			lvFeatureList.ItemTemplate = CreateFeatureItemTemplate();
			lvEquipmentList.ItemTemplate = CreateTargetTemplate();

			mapPosition = new MapPositionInfo();
			currentPosition = new GpsPosition(0, 0) { Accuracy = 0 };
		}

		public bool InitializePage(CourseDetail LoadedCourse)
		{
			
			courseDetail = LoadedCourse;

			// enable scoring if there is a current score
			if (Utilities.GetCurrentScore() != null) {

				scoringEnabled = true;

			}

			// load the current location icon
			var assembly = GetType().Assembly;

			using (var imageStream = assembly.GetManifestResourceStream("ZaldeTra.Resources.Images.position.png"))
			{
				currentPositionIcon = SKBitmap.Decode(imageStream);
			}

			// get settings
			measurementUnit = Preferences.Get("measurement_unit","YD");
			int gps_current_hole = Preferences.Get("gps_current_hole", 1);



			autoHoleTransition = Preferences.Get("auto_hole_transition", true);

			// set the view to initial
			currentFeature = -1;

			// currentFeature is set to -1 first so SetCurrentView shows the main view.
			SetCurrentView();


			// subscribe to messages from the GPS service
			SubscribeToGpsMessages();

			// The sequence has to exist before UpdateHoleNumber, which selects within it; if the
			// stored hole order is not in the sequence, nothing gets selected.
			InitializeHoleSequence();

			// show the selected hole
			UpdateHoleNumber(gps_current_hole);

			// retrieve approach stats
			RetrieveApproachStatistics();

			return true;
		}

		public async Task<PermissionStatus> CheckAndRequestLocationPermission()
		{
			// LocationAlways is checked first; a granted status returns at once with no prompt.
			var status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
			try
			{
				System.Console.WriteLine("CheckAndRequestLocationPermission");
				if (status == PermissionStatus.Granted)
					return status;

				if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
				{
					// Prompt the user to turn on in settings
					// On iOS once a permission has been denied it may not be requested again from the application
					return status;
				}

                if (Device.RuntimePlatform == "Android")
                {
					// On Android, Always may be requested only after WhenInUse is granted; if
					// WhenInUse is already granted, the Always request is made directly.
					if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
                    {
						status = await Permissions.RequestAsync<Permissions.LocationAlways>();

						return status;
                    }

					// need to get this one first, because you cannot ask for this and the ALWAYS at the same time
					status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

					if (status == PermissionStatus.Granted)
                    {
						status = await Permissions.RequestAsync<Permissions.LocationAlways>();

						return status;
					}

					return status;
				}

				// Platforms other than Android request Always directly.
				status = await Permissions.RequestAsync<Permissions.LocationAlways>();
				
			}
			catch (Exception e)
			{
				// On an exception the status from the first check is returned unchanged.
				App.Log.Error("GpsPage.xaml.cs", e.Message);
			}

			return status;
		}

		private void SubscribeToGpsMessages()
		{
#pragma warning disable 4014

			MessagingCenter.Subscribe<GpsUpdateLocationMessage>(this, "GpsUpdateLocation", message =>
			{

				// Each update replaces the position object rather than changing it in place.
				currentPosition = new GpsPosition(message.Latitude, message.Longitude)
				{
					Accuracy = message.Accuracy
				};

				RefreshLocation();

			});

			MessagingCenter.Subscribe<GpsStartServiceMessage>(this,"GpsStartService", message =>
			{
				
				gpsServiceRunning = true;

				if (Preferences.Get("keep_screen_active", false))
				{
					DeviceDisplay.KeepScreenOn = true;
				}



			});

			MessagingCenter.Subscribe<GpsStopServiceMessage>(this, "GpsStopService", message =>
			{

				gpsServiceRunning = false;

				DeviceDisplay.KeepScreenOn = false;

			});

			MessagingCenter.Subscribe<GpsErrorMessage>(this,"GpsError", message =>
			{
					
				App.Log.Error("GpsErrorMessage", message.ErrorMessage);

			});


			MessagingCenter.Subscribe<OnResumeNotificationMessage>(this, "OnResumeNotificationMessage", message =>
			{
				// On resume the countdown is re-evaluated, because time may have passed while the
				// app was in the background.
				if (autoHoleTransition) {
					PromptForAutoAdvance();
				}

			});
#pragma warning restore 4014
		}

		private void InitializeHoleSequence()
		{
			
			holeSequence = new List<HoleSequenceItem>();

			if (courseDetail.Holes != null)
			{


				// When scoring is enabled the sequence follows the scorecard order; if the score
				// record or its data is missing, the sequence stays empty.
				if (scoringEnabled)
				{
					// get the scorecard
					ScoreDBRecord scoreDB = Utilities.GetCurrentScore();
					
					if (scoreDB != null)
					{
						
						ScoreInformation scoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(scoreDB.ScoreInfo);

						// load them in
						if (scoreInfo != null)
						{
							foreach (ScoreListItem scoreHole in scoreInfo.Scores)
							{
								// build the label
								string holeLabel = string.Format(Language.hole_label, scoreHole.HoleNumber, scoreHole.Par);   // hole # / Par #

								// "9T" scorecards add HoleOrder to the label, because the same
								// hole number is played twice.
								if (scoreInfo.HoleTypeCode == "9T")
								{
									holeLabel = string.Format(Language.hole_label, scoreHole.HoleNumber.ToString() + " (" + scoreHole.HoleOrder.ToString() + ")", scoreHole.Par);   // hole # / Par #
								}
							
								// load in the hole sequence
								holeSequence.Add(new HoleSequenceItem()
								{
									HoleNumber = scoreHole.HoleNumber,
									HoleOrder = scoreHole.HoleOrder,
									Label = holeLabel
								});
							}

						}
					}

				} else {


					// just load the courses infomration
					foreach (CourseMapHole hole in courseDetail.Holes)
					{
						// build the label
						string holeLabel = string.Format(Language.hole_label, hole.HoleNumber, hole.Par);   // hole # / Par #
						
						// load in the hole sequence
						holeSequence.Add(new HoleSequenceItem()
						{
							HoleNumber = hole.HoleNumber,
							HoleOrder = hole.HoleNumber, 
							Label = holeLabel
						});
					}

				}

			}

		}
		
		/// <summary>
		/// When no hole is flagged Selected, the first item is returned; null is returned only when
		/// the sequence is null or empty.
		/// </summary>
		private HoleSequenceItem GetSelectedHole()
		{
			
			HoleSequenceItem selectedHole = null;

			if (holeSequence != null && holeSequence.Count > 0)
			{
				
				// verify that there is a select hole
				selectedHole = holeSequence.FirstOrDefault(h => h.Selected == true);

				// if null get the first one in the list
				if (selectedHole == null)
				{
					selectedHole = holeSequence.First();
				}

			}

			return selectedHole;
		}

		private async void RetrieveApproachStatistics()
		{
			// get the information to retrieve approach information
			string sessionToken = Preferences.Get("session_token", "");

			if (!String.IsNullOrEmpty(sessionToken))
			{
			

				// The session token must parse as a Guid, or this constructor throws.
				approachStats = await ApiClient.GetCourseStatistics(new Guid(sessionToken), courseDetail.CourseId);
			}
		}

		private void btnPrevHole_Clicked(object sender, EventArgs e)
		{
			
			// clear the hole timer
			autoAdvanceStart = null;
			ContentViewAutoAdvanceHole.IsVisible = false;


			if (holeSequence != null && holeSequence.Count > 0)
			{

				HoleSequenceItem selectedHole = GetSelectedHole();


				// if it is the first one, we need to move to the LAST hole in the sequence
				if (holeSequence.First() == selectedHole)
				{
					UpdateHoleNumber(holeSequence.Last().HoleOrder);
				}
				else
				{
					// we need to get the previous one
					int selectedIndex = holeSequence.IndexOf(selectedHole);

					UpdateHoleNumber(holeSequence.ElementAt(selectedIndex - 1).HoleOrder);
				}
			}
		}

		private void btnNextHole_Clicked(object sender, EventArgs e)
		{
			MoveNextHole();
		}

		private async void EditScoreHolePage_ScoreUpdated(object sender, ScoreListItem scoreHole)
		{
			// get current score record
			ScoreDBRecord scoreDB = Utilities.GetCurrentScore();

			if (scoreDB != null)
			{
				ScoreInformation scoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(scoreDB.ScoreInfo);

				// Replaces the entry with the same HoleOrder; when none matches, the list is left
				// unchanged but still saved.
				int holeIndex = scoreInfo.Scores.FindIndex(s => s.HoleOrder == scoreHole.HoleOrder);

				if (holeIndex > -1)
				{
					scoreInfo.Scores[holeIndex] = scoreHole;
				}

				scoreDB.ScoreInfo = JsonConvert.SerializeObject(scoreInfo);


				using (SQLiteConnection db = new SQLiteConnection(App.DB_PATH))
				{
					// CreateTable ensures the table exists before InsertOrReplace on a new
					// database.
					db.CreateTable<ScoreDBRecord>();

					db.InsertOrReplace(scoreDB);

				}

				// if they have complete the round then take to the submit page
				if (scoreInfo.Scores.Count(s => s.Entered == false) == 0)
				{
					SubmitScorePage submitScorePage = new SubmitScorePage();
					submitScorePage.InitializePage();

					await this.Navigation.PushAsync(submitScorePage);
				}
			}

		}

		private async void MoveNextHole()
		{
			// clear the hole timer
			autoAdvanceStart = null;
			ContentViewAutoAdvanceHole.IsVisible = false;


			HoleSequenceItem selectedHole = GetSelectedHole();

			if (selectedHole != null) {

				if (scoringEnabled)
				{
					// get the user so we could update it
					UserDetail userDetail = Utilities.GetUserDetail();
					
					// get the current score record
					ScoreDBRecord scoreDB = Utilities.GetCurrentScore();

					// if both are not null
					if (userDetail != null && scoreDB != null)
					{
						ScoreInformation scoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(scoreDB.ScoreInfo);

						if (scoreInfo != null)
						{
							// get the score for hole current hole
							ScoreListItem scoreHole = scoreInfo.Scores.FirstOrDefault(s => s.HoleOrder == selectedHole.HoleOrder);

							if (scoreHole != null)
							{
								// display the busy text popup
								await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

								// get the hole detail
								EditScoreHolePage editScoreHolePage = new EditScoreHolePage();

								editScoreHolePage.ScoreUpdated += EditScoreHolePage_ScoreUpdated;

								if (editScoreHolePage.InitializePage(userDetail, scoreInfo, scoreHole))
								{
									await this.Navigation.PushAsync(editScoreHolePage);
								}


								// close the popup
								await PopupNavigation.Instance.PopAsync(true);
							}
						}
					}
				}


				// increment the counter
				if (holeSequence != null)
				{

					// Advancing past the last hole wraps around to the first.
					if (holeSequence.Last() == selectedHole)
					{
						UpdateHoleNumber(holeSequence.First().HoleOrder);
					}
					else
					{
						// we need to get the "next" one
						int selectedIndex = holeSequence.IndexOf(selectedHole);

						UpdateHoleNumber(holeSequence.ElementAt(selectedIndex + 1).HoleOrder);
					}
				}
			}
		}

		private void UpdateHoleNumber(int holeOrder)
		{
			HoleSequenceItem selectedHole = null;
			// reset all the hole sequence items
			if (holeSequence != null)
			{

				// Unselect
				foreach (HoleSequenceItem hole in holeSequence)
				{
					// Selection is by HoleOrder, which is unique within the sequence even when a
					// hole number repeats.
					if (hole.HoleOrder == holeOrder)
					{
						selectedHole = hole;
						hole.Selected = true;
					}
					else
					{
						hole.Selected = false;
					}
				}
			}

			// need to find the hole
			
			if (selectedHole != null)
			{
				// reset the display view back to the main page
				currentFeature = -1;

				// hide the distance to the feature within the mapview
				markedPositionStart = null;

				// save to the settings
				Preferences.Set("gps_current_hole", selectedHole.HoleOrder);

				// hide the marked label
				markedPositionStart = null;
				ContentViewMarkedDistance.IsVisible = false;

				// update the buttons label
				btnHoleNumber.Text = String.Format("{0}{1}", Language.hole_number, selectedHole.HoleNumber);

				// get the para information
				if (courseDetail != null)
				{
					// get the list item by the hole number
					// NOTE: we cannot retrieve this based off of HoleOrder, as the HoleNumber in the courseDetail is the actual hole number
					//       and not the HoleOrder that we want to search for..

					CourseMapHole courseHole = courseDetail.Holes.FirstOrDefault(h => h.HoleNumber == selectedHole.HoleNumber);


					if (courseHole != null)
					{
						// update par
						btnParInfo.Text = String.Format("{0} {1}*", Language.par, courseHole.Par.ToString());

						// Middle of the green comes from the course's green coordinates; front and
						// back are then projected from it along the line of play.
						mapPosition.GreenMiddle = new GpsPosition(courseHole.GreenLatitude, courseHole.GreenLongitude);

						// Bearing is measured from the hole position (or the extra coordinate
						// below) toward the green middle, so the front point lands on the side
						// facing the player's approach.
						GpsPosition holePosition = new GpsPosition(courseHole.HoleLatitude, courseHole.HoleLongitude);

						// check to see if there are extra hole GPS ccordinate
						if (courseHole.ExtraLatitude != 0 && courseHole.ExtraLongitude != 0)
						{
							holePosition = new GpsPosition(courseHole.ExtraLatitude, courseHole.ExtraLongitude);
						}

						// calculate bearing from hole

						double bearing = holePosition.Bearing(mapPosition.GreenMiddle);

						// GreenDepth is halved and scaled by .001 to get kilometres, the unit
						// GetDestinationPoint is given here. Example: a depth of 30 gives 15 *
						// .001 = 0.015 km from the middle to each edge.
						double halfGreenDepth = courseHole.GreenDepth / 2 * .001;    // convert to km ( * .001)

						// A negative distance steps back toward the hole position, which gives the
						// front edge; the positive distance on the next line gives the back edge.
						mapPosition.GreenFront = mapPosition.GreenMiddle.GetDestinationPoint(bearing, -halfGreenDepth);
						mapPosition.GreenBack = mapPosition.GreenMiddle.GetDestinationPoint(bearing, halfGreenDepth);

						// These run after GreenMiddle, GreenFront and GreenBack are set, because
						// the list view model reads all three.
						SetListViewModel();
						SetEquipmentViewModel();
						SetMapViewImage(courseHole);

					}

				}

				RefreshLocation();

				RefreshHomeView();

				// reset the distance
				mapPosition.FullScale = null;
				UpdateImageProperties(0, 0, null);
			}
		}

		private void SetListViewModel()
		{

			HoleSequenceItem selectedHole = GetSelectedHole();

			if (selectedHole != null) {
				// search for all holes to see features

				listViewModel = new List<GpsListViewItem>();

				// Get the list of features
				IEnumerable<CourseMapFeature> featureList = courseDetail.Features.Where(f => f.HoleNumber == selectedHole.HoleNumber);

				if (featureList != null) {

					// add the each item in a list view model that will be displayed on the page
					foreach (CourseMapFeature feature in featureList) {

						GpsListViewItem gpsListItem = new GpsListViewItem {
							FeatureImage = GetIconForFeatureType(feature.FeatureType),
							Description = feature.Description,
							ReachPostion = (feature.ShowMarker == Convert.ToInt32(FeatureShowMarkerEnum.FRONT_MARKER) || feature.ShowMarker == Convert.ToInt32(FeatureShowMarkerEnum.BOTH_MARKERS)) ? new GpsPosition(feature.FrontLatitude, feature.FrontLongitude) : null,
							ReachDistance = null,
							CarryPostion = (feature.ShowMarker == Convert.ToInt32(FeatureShowMarkerEnum.BACK_MARKER) || feature.ShowMarker == Convert.ToInt32(FeatureShowMarkerEnum.BOTH_MARKERS)) ? new GpsPosition(feature.BackLatitude, feature.BackLongitude) : null,
							CarryDistance = null
						};

						// set the distance from the front (default value)
						if (feature.ShowMarker == Convert.ToInt32(FeatureShowMarkerEnum.BACK_MARKER) || feature.ShowMarker == Convert.ToInt32(FeatureShowMarkerEnum.BOTH_MARKERS)) {

							gpsListItem.DistanceFromGreen = mapPosition.GreenMiddle.HaversineDistanceMeters(gpsListItem.CarryPostion);
						} else {

							gpsListItem.DistanceFromGreen = mapPosition.GreenMiddle.HaversineDistanceMeters(gpsListItem.ReachPostion);
						}


						listViewModel.Add(gpsListItem);

					}

				}

				// order the list by distance from the green
				listViewModel = listViewModel.OrderBy(f => f.DistanceFromGreen).ToList();

				// add the ground directional items
				GpsListViewItem gpsList = new GpsListViewItem{
					FeatureImage = GetIconForFeatureType("GB"),
					Description = Language.back,
					ReachPostion = mapPosition.GreenBack,
					ReachDistance = null,
					CarryDistance = null
				};

				listViewModel.Insert(0, gpsList);

				gpsList = new GpsListViewItem {
					FeatureImage = GetIconForFeatureType("GM"),
					Description = Language.middle,
					ReachPostion = mapPosition.GreenMiddle,
					ReachDistance = null,
					CarryDistance = null
				};

				listViewModel.Insert(1, gpsList);

				gpsList = new GpsListViewItem {
					FeatureImage = GetIconForFeatureType("GF"),
					Description = Language.front,
					ReachPostion = mapPosition.GreenFront,
					ReachDistance = null,
					CarryDistance = null
				};

				listViewModel.Insert(2, gpsList);

				// Set the list view item source
				lvFeatureList.ItemsSource = listViewModel;

			}

		}
	}
}
