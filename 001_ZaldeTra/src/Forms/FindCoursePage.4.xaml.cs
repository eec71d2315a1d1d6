using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using ZaldeTra.Controls;
using ZaldeTra.Model;
using ZaldeTra.Service;
using ZaldeTra.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FindCoursePage : ContentPage
	{
		public FindCoursePage()
		{
			InitializeComponent();
			InfiniteListView.LoadMoreCommand = new Command<object>(OnLoadMore);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// CurrentLocation is rebuilt from the stored latitude and longitude every time the
			// page appears, so it reflects the latest saved values.
			AppSettings.CurrentLocation = new Model.LocationPin
			{
				Lat =  AppSettings.latitude,
				Lng = AppSettings.longitude,
				Name = "Current Location",
				Address = "Current Location"
			};

			this.SetDayNightMode();
			if (this.Header != null)
			{
				this.Header.SetDayNightMode();
			}
			// A new sorting header is created and attached on each appearance, replacing the
			// previous one.
			CourseSortingHeader CoursesortingHeader = new CourseSortingHeader();
			this.InfiniteListView.Header = CoursesortingHeader;

			// Task.WaitAll blocks the UI thread until the tracking call finishes, so the page
			// appears only after the event has been sent.
			var nearbyCourse = Analytics.TrackEventAsync("Xam course_find_CLICK");
			Task.WaitAll(nearbyCourse);
		}

		#region(InfiniteListView)
		int pageNumber = 1;
		protected async void OnLoadMore(object obj)
		{
			await DisplayAlert("test", "", "Ok");
		}

		private async void OnItemtapped(object sender, ItemTappedEventArgs e)
        {
			this.courseListview.SelectedItem = null;
			var tappedItem = e.Item as FindCourseDetails;

			// Courses farther than 30 in Distance units get a coming-soon alert instead of the
			// details page, and the method returns before any analytics event or navigation
			// happens.
			if (tappedItem.Distance > 30)
			{
				var response = await this.DisplayAlert(
						ZaldeTra.Resources.Language.warning,
						String.Format(ZaldeTra.Resources.Language.coming_soon_msg, tappedItem.CourseName),
						ZaldeTra.Resources.Language.sorry,
						ZaldeTra.Resources.Language.cancel);
				return;
			}


			AppSettings.IsZaldeTra = true;
			var result = new Analytics { Name= "Xam course_details_CLICK"};
			var props = new Dictionary<string, string>();
			props.Add("Course_ID", tappedItem.CourseId.ToString());
			props.Add("Course_Name", tappedItem.CourseName);
			result.Properties = props;

			var courseClick = Analytics.TrackEvent(result.Name, result.Properties);
			await this.Navigation.PushAsync(new CourseDetailsPage(tappedItem.CourseId, false, tappedItem.Distance));
		}

		private void courseListview_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Clearing the selection lets the same row be tapped again and raise ItemTapped a
			// second time.
			this.courseListview.SelectedItem = null;
			var tappedItem = e.Item as FindCourseDetails;

			// Same 30 cutoff as OnItemtapped, but the alert text depends on IsGolfClub: clubs use
			// coming_soon_msg and other entries use coming_soon_msg_event.
			if (tappedItem.Distance > 30)
			{
                if (tappedItem.IsGolfClub)
                {
                    this.DisplayAlert(
						ZaldeTra.Resources.Language.warning,
						String.Format(ZaldeTra.Resources.Language.coming_soon_msg, tappedItem.CourseName),
						ZaldeTra.Resources.Language.sorry,
						ZaldeTra.Resources.Language.cancel);
                }
                else
                {
					this.DisplayAlert(ZaldeTra.Resources.Language.warning, String.Format(ZaldeTra.Resources.Language.coming_soon_msg_event, tappedItem.CourseName), ZaldeTra.Resources.Language.sorry, ZaldeTra.Resources.Language.cancel);
				}
				return;
			}

			AppSettings.IsZaldeTra = true;
			var result = new Analytics { Name = "Xam course_details_CLICK" };
			var props = new Dictionary<string, string>();
			props.Add("Course_ID", tappedItem.CourseId.ToString());
			props.Add("Course_Name", tappedItem.CourseName);
			result.Properties = props;

			var courseClick = Analytics.TrackEvent(result.Name, result.Properties);
			// Golf clubs open GolfClubDetailsPage with only the id, while courses open
			// CourseDetailsPage with the id and the distance.
			if (tappedItem.IsGolfClub == false)
			{
				this.Navigation.PushAsync(new CourseDetailsPage(tappedItem.CourseId, false, tappedItem.Distance));
			}
			else
			{
				this.Navigation.PushAsync(new GolfClubDetailsPage(tappedItem.CourseId));
			}


		}

		/// <summary>
		/// Each get returns a new DataTemplate, and CreateCourseCell builds one row per call.
		/// </summary>
		internal DataTemplate CourseItemTemplate => new DataTemplate(CreateCourseCell);

		private object CreateCourseCell()
		{
			// Three columns: a fixed 48-unit image column, a star column that takes the remaining
			// width for name, location and closed notice, and a fixed 72-unit distance column.
			var grid = new Grid
			{
				ColumnSpacing = 5,
				Padding = new Thickness(5),
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(48) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(72) }
				}
			};

			var portraitImage = new CachedImage
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				WidthRequest = 48,
				HeightRequest = 48,
				DownsampleToViewSize = true
			};
			// DownsampleToViewSize decodes the image at the 48x48 request size, which keeps memory
			// low in long lists.
			portraitImage.SetBinding(CachedImage.SourceProperty, "CoursePortraitUri");
			Grid.SetColumn(portraitImage, 0);
			grid.Children.Add(portraitImage);

			var detailsLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(detailsLayout, 1);

			var nameLabel = new Label();
			nameLabel.SetBinding(Label.TextProperty, "CourseName");
			nameLabel.Style = FindStyle("ListViewTitle");
			detailsLayout.Children.Add(nameLabel);

			var locationLabel = new Label();
			locationLabel.SetBinding(Label.TextProperty, "CourseLocation");
			locationLabel.Style = FindStyle("ListViewSubtitle");
			detailsLayout.Children.Add(locationLabel);

			var closedLabel = new Label
			{
				Text = ZaldeTra.Resources.Language.permanently_closed,
				TextColor = Color.Red,
				FontSize = 16
			};
			// The closed notice is visible only when PermanentlyClosed is true, and its text stays
			// fixed.
			closedLabel.SetBinding(VisualElement.IsVisibleProperty, "PermanentlyClosed");
			detailsLayout.Children.Add(closedLabel);

			grid.Children.Add(detailsLayout);

			var distanceLabel = new Label
			{
				FontSize = 20,
				HorizontalTextAlignment = TextAlignment.End
			};
			distanceLabel.SetBinding(Label.TextProperty, "DistanceDisplay");
			Grid.SetColumn(distanceLabel, 2);
			grid.Children.Add(distanceLabel);

			return new ViewCell { View = grid };
		}

		private Style FindStyle(string key)
		{
			// Page resources are checked first, then the application resources; a key that is
			// missing from both throws on the indexer.
			if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
			{
				return (Style)value;
			}
			return (Style)Application.Current.Resources[key];
		}
		#endregion


	}
}
