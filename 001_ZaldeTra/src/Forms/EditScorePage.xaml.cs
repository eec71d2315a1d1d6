/*
 * Lets the user edit a round's per-hole scores, attach a cover photo and save the result.
 * InitializePage copies each score into a bound list of hole items. Tapping a hole opens a
 * per-hole editor, and its ScoreUpdated callback writes the change back into both the score list
 * and the bound items, then recomputes the total. Saving posts the scores, uploads any cover photo
 * and raises ScoreUpdated with a freshly fetched score before closing. Activity popups are pushed
 * before the slow steps and popped after them.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SkiaSharp;

using ZaldeTra.Components;
using ZaldeTra.Models;

namespace ZaldeTra.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditScorePage : ContentPage
	{
		/// <summary>
		/// Holds the ScoreDetail and a separate list of hole items, so every score change must be
		/// applied to both.
		/// </summary>
		private EditScoreModel model;
        /// <summary>
        /// JPEG bytes from the image editor; while this is null, saving uploads no photo.
        /// </summary>
        private byte[] coverImage;

        /// <summary>
        /// Raised only after a successful save, and the score is only re-fetched when something
        /// subscribes.
        /// </summary>
        public event EventHandler<ScoreDetail> ScoreUpdated;

        public string HandicapType { get; private set; }

        public EditScorePage ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Must run before the page is shown, because handlers read the model; it returns true in
		/// every path.
		/// </summary>
		public bool InitializePage(ScoreDetail scoreDetail)
		{
			this.model = new EditScoreModel { ScoreDetail = scoreDetail,
				EditHoles = new ObservableCollection<EditScoreHoleItem>() };

			// Builds one new item per score, in list order, so editing an item leaves the score
			// entry itself untouched.
			foreach (var stat in scoreDetail.ScoreInfo.Scores)
			{
				var item = new EditScoreHoleItem()
				{
					HoleNumber = stat.HoleNumber,
					HoleOrder = stat.HoleOrder,
					Par = stat.Par,
					Score = stat.Score
				};

				this.model.EditHoles.Add(item);
			}

            App.Analytics.LogEvent("edit_score_page", "score_id", scoreDetail.ScoreInfo.RoundId.ToString());

            this.BindingContext = this.model;
			return true;
		}


		private async void ToolbarItemScorecard_Clicked(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

			var page = new ViewScorecardPage();
			if (page.InitializePage(this.model.ScoreDetail))
			{
				await this.Navigation.PushAsync(page);
			}

			await PopupNavigation.Instance.PopAsync();
		}

		/// <summary>
		/// Matches holes by HoleOrder rather than HoleNumber, replaces the whole score entry, but
		/// copies only Score onto the bound item.
		/// </summary>
		private void EditScorePage_ScoreUpdated(object sender, ScoreListItem scoreHole)
		{
			if (this.model.ScoreDetail.ScoreInfo != null)
			{
				var index = this.model.ScoreDetail.ScoreInfo.Scores.FindIndex(s => s.HoleOrder == scoreHole.HoleOrder);
				if (index > -1)
				{
					this.model.ScoreDetail.ScoreInfo.Scores[index] = scoreHole;
				}

				var holeItem = this.model.EditHoles.FirstOrDefault(h => h.HoleOrder == scoreHole.HoleOrder);
				if (holeItem != null)
				{
					holeItem.Score = scoreHole.Score;
				}

				// Missing scores count as zero, so hole scores 4, null and 5 give a total of 9.
				this.model.ScoreDetail.ScoreInfo.TotalScore = this.model.ScoreDetail.ScoreInfo.Scores.Sum(s => s.Score.GetValueOrDefault());
				this.ScoreControlTotal.Score = this.model.ScoreDetail.ScoreInfo.TotalScore.ToString();
			}
		}

		private async void EditScoreHoleTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

			// The tap parameter is the bound hole item of the tapped row.
			var holeItem = (EditScoreHoleItem)((TappedEventArgs)e).Parameter;
			if (holeItem != null)
			{
				var scoreHole = this.model.ScoreDetail.ScoreInfo.Scores.FirstOrDefault(s => s.HoleOrder == holeItem.HoleOrder);

				if (scoreHole != null)
				{
					// The hole is flagged as entered as soon as its editor opens, even if nothing
					// is changed.
					scoreHole.Entered = true;

					await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

					var scorePage = new EditScoreHolePage();
					// Without this subscription, edits made in the hole editor would never reach
					// this page's model or total.
					scorePage.ScoreUpdated += EditScorePage_ScoreUpdated;

					var userDetail = new UserDetail { UserInfo = this.model.ScoreDetail.UserInfo,
						UserStats = this.model.ScoreDetail.UserStats,
						SelectedEquipment = this.model.ScoreDetail.SelectedEquipment };

					if (scorePage.InitializePage(userDetail, this.model.ScoreDetail.ScoreInfo, scoreHole))
					{
						await this.Navigation.PushAsync(scorePage);
					}

					await PopupNavigation.Instance.PopAsync();
				}
			}

			await PopupNavigation.Instance.PopAsync();
		}

        private async void EditScorePage_UpdateImage(object sender, EditImageModalPageResult result)
        {
            try
            {
                if (result.EditedImage != null)
                {
                    // Encodes the edited bitmap as JPEG at quality 90.
                    SKData newImageData = SKImage.FromBitmap(result.EditedImage).Encode(SKEncodedImageFormat.Jpeg, 90);

                    Stream stream = newImageData.AsStream();
                    using (var memStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(memStream);
                        memStream.Position = 0;
                        this.coverImage = memStream.ToArray();
                        // Rewinds the stream after copying so the image source reads it from the
                        // start.
                        stream.Position = 0;

                        CachedImageView.Source = ImageSource.FromStream(() => { return stream; });
                        CachedImageView.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and any previous cover image stays as it was.
                App.Log.Error("SubmitScorePage.xaml.cs", ex.Message);
            }
        }

        private async void ButtonPickImage_Clicked(object sender, EventArgs e)
        {
            var imagePage = new EditImageModalPage();
            imagePage.ImageUpdated += this.EditScorePage_UpdateImage;

            await PopupNavigation.Instance.PushAsync(imagePage);
        }

        private async void ToolbarItemSave_Clicked(object sender, EventArgs e)
		{
            // Reads the session token from preferences, falling back to Guid.Empty when none is
            // stored.
            var sessionToken = new Guid(Xamarin.Essentials.Preferences.Get("session_token", Guid.Empty.ToString()));

			await PopupNavigation.Instance.PushAsync(new ActivityModalPage());

			var roundId = await ApiClient.SaveScoreAsync(sessionToken, this.model.ScoreDetail.ScoreInfo);

			// SaveScoreAsync signals failure by returning Guid.Empty.
			if (!roundId.Equals(Guid.Empty))
			{
                if (this.coverImage != null)
                {
                    using (var memStream = new MemoryStream(this.coverImage))
                    {
                        // The photo is titled with the course name and the round date in dd MMM
                        // yyyy form.
                        var photoTitle = this.model.ScoreDetail.ScoreInfo.CourseName + " " + this.model.ScoreDetail.ScoreInfo.RoundDate.ToString("dd MMM yyyy");
                        await ApiClient.UploadPhotograph(sessionToken, roundId, photoTitle, memStream);
                    }
                }
            }
            else
            {
                // A failed save keeps the page open with the edits, as the submit page does.
                await PopupNavigation.Instance.PopAsync();
                await DisplayAlert(ZaldeTra.Resources.Language.error, ZaldeTra.Resources.Language.score_save_problem_message, ZaldeTra.Resources.Language.close);
                return;
            }

            if (this.ScoreUpdated != null)
            {
                // Re-fetches so subscribers get the score as the server stored it, rather than the
                // local copy.
                var scoreDetail = await ApiClient.GetScoreAsync(sessionToken, roundId);
                this.ScoreUpdated(this, scoreDetail);

            }
			// Pops this page first, then the activity popup pushed at the start of the save.
			await this.Navigation.PopAsync();
			await PopupNavigation.Instance.PopAsync();
        }
    }
}
