/*
 * Loads the round in progress from the local database, shows it for review and submits it to the
 * server. InitializePage must run before the page is shown: it deserializes the stored score JSON
 * into scoreInfo and builds the bound model, including the list of holes with no score. Hole edits
 * made on EditScoreHolePage flow back through ScoreUpdated into scoreInfo, the model and the
 * stored record. Saving copies the editable model fields into scoreInfo and sends it to the API.
 * On success the page clears the stored round, optionally posts a review and cover photo,
 * broadcasts a news feed item and returns to the root page.
 */
using System;
using System.IO;
using System.Linq;
using FFImageLoading.Forms;
using ZaldeTra.Components;
using ZaldeTra.Controls;
using ZaldeTra.Messages;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitScorePage : ContentPage
    {
        /// <summary>
        /// The round being reviewed, set by InitializePage and changed by hole edits and by saving;
        /// while it is null, saving and hole updates do nothing.
        /// </summary>
        private ScoreInformation scoreInfo;
        /// <summary>
        /// JPEG bytes of the edited cover picture, null until one is picked; they are uploaded only
        /// after the round itself saves.
        /// </summary>
        private byte[] coverImage;
        /// <summary>
        /// Binding context for the form; saving reads edited course, tee and review fields back out
        /// of it.
        /// </summary>
        private SubmitScoreModel model;

        public string HandicapType { get; private set; }

        public SubmitScorePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false when there is no user detail, no stored current score, or the JSON yields
        /// null, so the caller can skip showing the page. Missing scores count as zero in
        /// TotalScore: holes scored 4, null, 5 give a total of 9 and one empty hole.
        /// </summary>
        public bool InitializePage()
        {
            var userDetail = Utilities.GetUserDetail();

            if (userDetail != null)
            {
                var currentScore = Utilities.GetCurrentScore();

                if (currentScore != null)
                {
                    scoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(currentScore.ScoreInfo);
                    if (scoreInfo != null)
                    {
                        // CourseRating is turned into text for editing and parsed back to a double
                        // when saving.
                        model = new SubmitScoreModel()
                        {
                            CourseName = scoreInfo.CourseName,
                            CourseLocation = scoreInfo.CourseLocation,
                            TeeName = scoreInfo.TeeName,
                            CourseRating = scoreInfo.CourseRating.ToString(),
                            Slope = scoreInfo.Slope,
                            CoursePortraitUri = scoreInfo.CoursePortraitUri,
                            Notes = scoreInfo.Notes,
                            TotalScore = scoreInfo.Scores.Sum(s => s.Score ?? 0),
                            TextColor = scoreInfo.TextColor,
                            BackgroundColor = scoreInfo.BackgroundColor,
                            GhinScoreType = scoreInfo.GhinScoreType,
                            HandicapMode = userDetail.UserInfo?.HandicapMode
                        };

                        // Each hole with a null score becomes an EmptyHoleItem, in the same order
                        // as scoreInfo.Scores.
                        foreach (var score in scoreInfo.Scores)
                        {
                            if (score.Score == null)
                            {
                                model.EmptyHoles.Add(
                                    new EmptyHoleItem()
                                    {
                                        HoleNumber = score.HoleNumber,
                                        HoleOrder = score.HoleOrder,
                                        Par = score.Par
                                    });
                            }
                        }

                        LabelNoScoreWarning.IsVisible = model.EmptyHoles.Count > 0;

                        BindingContext = model;

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Asks for confirmation when any hole lacks a score. A busy popup covers the save, and it
        /// is popped after both the success and the failure branch.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            var submitScore = true;

            if (scoreInfo != null)
            {   
                var emptyHoleCount = scoreInfo.Scores.Count(s => s.Score == null);

                if (emptyHoleCount > 0)
                {
                    submitScore = await DisplayAlert(Language.submit_score, Language.empty_scores_submit_anyways, Language._continue, Language.cancel);
                }

                if (submitScore)
                {
                    await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                    // Only these fields, plus a parsed course rating, are copied from the form
                    // into scoreInfo; course name and location edits are not sent.
                    scoreInfo.TeeName = model.TeeName;                
                    scoreInfo.Slope = model.Slope;
                    scoreInfo.Notes = model.Notes;
                    scoreInfo.GhinScoreType = model.GhinScoreType;

                    // If the rating text does not parse as a double in the current culture,
                    // scoreInfo keeps its previous rating.
                    if (double.TryParse(model.CourseRating, out var courseRating))
                    {
                        scoreInfo.CourseRating = courseRating;
                    }

                    // With no stored token, Guid.Empty is sent as the session token.
                    var sessionToken = new Guid(Preferences.Get("session_token", Guid.Empty.ToString()));

                    var roundId = await ApiClient.SaveScoreAsync(sessionToken, scoreInfo);

                    // A Guid.Empty round id counts as failure. The stored record is then kept, so
                    // the round can be submitted again.
                    if (!roundId.Equals(Guid.Empty))
                    {
                        App.Analytics.LogEvent("submit_score_page", "score_id", roundId.ToString());

                        // CreateTable makes sure the table exists before the stored round is
                        // deleted by its "current_score" key.
                        using (SQLiteConnection db = new SQLiteConnection(App.DB_PATH))
                        {
                            db.CreateTable<ScoreDBRecord>();

                            db.Delete<ScoreDBRecord>("current_score");
                        }

                        // The review is posted only once the round has saved.
                        if (model.AddCourseReview)
                        {
                            await ApiClient.AddCourseReviewAsync(sessionToken, scoreInfo.CourseId, model.CourseReviewAmenities,
                                                                model.CourseReviewPrice, model.CourseReviewPlayability, model.CourseReviewConditions,
                                                                model.CourseReviewOverall, model.CourseReviewComments);
                        }

                        // Stays Guid.Empty when no cover was picked, and is still passed to the
                        // news item as PhotoS3ID.
                        var coverS3Id = Guid.Empty;

                        if (coverImage != null)
                        {
                            using (var memStream = new MemoryStream(coverImage))
                            {
                                // The photo name is the course name followed by the round date in
                                // day, abbreviated month and year form, using the current
                                // culture's month names.
                                string filename = scoreInfo.CourseName + " " + scoreInfo.RoundDate.ToString("dd MMM yyyy");

                                coverS3Id = await ApiClient.UploadPhotograph(sessionToken, roundId, filename, memStream);
                            }
                        }

                        // User detail is read again here to fill the poster's name and portrait on
                        // the news item.
                        var userDetail = Utilities.GetUserDetail();

                        if (userDetail != null)
                        {
                            var newsFeedMessage = new AddNewsFeedItemMessage()
                            {
                                NewsItem = new NewsFeedItem()
                                {
                                    CourseID = scoreInfo.CourseId,
                                    RoundID = roundId,
                                    PersonId = scoreInfo.PersonId,
                                    CourseCity = scoreInfo.CourseCity,
                                    CoursePortraitKey = scoreInfo.PortraitKey,
                                    CourseRegion= scoreInfo.CourseRegion,
                                    CourseName = scoreInfo.CourseName,
                                    FirstName = userDetail.UserInfo?.FirstName,
                                    LastName = userDetail.UserInfo?.LastName,
                                    PersonPortraitKey = userDetail.UserInfo?.PortraitKey,
                                    TotalScore = scoreInfo.Scores.Sum(s => s.Score ?? 0),
                                    RoundDate = scoreInfo.RoundDate,
                                    Notes = scoreInfo.Notes,
                                    PhotoS3ID = coverS3Id
                                }
                            };

                            // Subscribers to "AddNewsFeedItem" may update the UI, so the message
                            // is sent on the main thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MessagingCenter.Send(newsFeedMessage, "AddNewsFeedItem");
                            });
                        }

                        // Tells the GPS service to stop, because the round is finished.
                        MessagingCenter.Send(new GpsStopServiceMessage(), "GpsStopService");

                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await DisplayAlert(Language.error, Language.score_save_problem_message, Language.close);
                    }

                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
        }

        /// <summary>
        /// Builds a read-only scorecard from the stored record rather than from scoreInfo. Hole
        /// edits also write that record, so the two match. An empty UserInformation and equipment
        /// list stand in when there is no user detail.
        /// </summary>
        private void btnViewScorecard_Clicked(object sender, EventArgs e)
        {
            var currentScore = Utilities.GetCurrentScore();

            if (currentScore != null)
            {
                var scoreDetail = new ScoreDetail()
                {
                    UserInfo = new UserInformation(),
                    ScoreInfo = JsonConvert.DeserializeObject<ScoreInformation>(currentScore.ScoreInfo),
                    SelectedEquipment = new System.Collections.Generic.List<SelectedEquipmentItem>()
                };

                var userDetail = Utilities.GetUserDetail();

                if (userDetail != null)
                {
                    scoreDetail.UserInfo = userDetail.UserInfo;
                    scoreDetail.SelectedEquipment = userDetail.SelectedEquipment;
                }

                var viewScorecardPage = new ViewScorecardPage();

                if (viewScorecardPage.InitializePage(scoreDetail))
                {
                    // The push is not awaited; the page is shown only if it accepts the score
                    // detail.
                    _ = Navigation.PushAsync(viewScorecardPage);
                }
            }
        }

        /// <summary>
        /// Receives an edited hole from EditScoreHolePage and matches it to a stored hole by
        /// HoleOrder, not HoleNumber. The whole item is replaced, the total is recomputed, and the
        /// record is persisted so the edit survives a restart.
        /// </summary>
        private void EditScoreHolePage_ScoreUpdated(object sender, ScoreListItem scoreHole)
        {
            if (scoreInfo != null)
            {
                var index = scoreInfo.Scores.FindIndex(s => s.HoleOrder == scoreHole.HoleOrder);

                if (index > -1)
                {
                    scoreInfo.Scores[index] = scoreHole;
                    model.TotalScore = scoreInfo.Scores.Sum(s => s.Score ?? 0);
                    // The total control is also set directly, alongside the model value.
                    ScoreControlTotal.Score = model.TotalScore.ToString();

                    var currentScore = Utilities.GetCurrentScore();

                    if (currentScore != null)
                    {
                        currentScore.ScoreInfo = JsonConvert.SerializeObject(scoreInfo);

                        using (SQLiteConnection db = new SQLiteConnection(App.DB_PATH))
                        {
                            db.CreateTable<ScoreDBRecord>();

                            // InsertOrReplace overwrites the existing "current_score" row with the
                            // updated JSON.
                            db.InsertOrReplace(currentScore);
                        }
                    }

                    var emptyHole = model.EmptyHoles.FirstOrDefault(h => h.HoleOrder == scoreHole.HoleOrder);

                    // A hole still or again without a score stays in, or goes back to, the list.
                    if (emptyHole != null && scoreHole.Score != null)
                    {
                        model.EmptyHoles.Remove(emptyHole);
                    }
                    else if (emptyHole == null && scoreHole.Score == null)
                    {
                        model.EmptyHoles.Add(new EmptyHoleItem() { HoleNumber = scoreHole.HoleNumber, HoleOrder = scoreHole.HoleOrder, Par = scoreHole.Par });
                    }

                    LabelNoScoreWarning.IsVisible = model.EmptyHoles.Count > 0;
                }
            }
        }

        /// <summary>
        /// The tapped item arrives as the gesture's command parameter. Two busy popups are pushed,
        /// here and just before the edit page opens, and both are popped before returning, whether
        /// or not a hole matched.
        /// </summary>
        private async void MissingScoreTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

            var emptyHole = (EmptyHoleItem)((TappedEventArgs)e).Parameter;

            if (emptyHole != null)
            {
                var userDetail = Utilities.GetUserDetail();

                if (userDetail != null && scoreInfo != null)
                {
                    var scoreHole = scoreInfo.Scores.FirstOrDefault(h => h.HoleOrder == emptyHole.HoleOrder);

                    if (scoreHole != null)
                    {
                        await PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);

                        var editScoreHolePage = new EditScoreHolePage();

                        // The subscription routes the edited hole back into
                        // EditScoreHolePage_ScoreUpdated.
                        editScoreHolePage.ScoreUpdated += EditScoreHolePage_ScoreUpdated;

                        if (editScoreHolePage.InitializePage(userDetail, scoreInfo, scoreHole))
                        {
                            await Navigation.PushAsync(editScoreHolePage);
                        }

                        await PopupNavigation.Instance.PopAsync(true);
                    }
                }
            }

            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Exceptions are logged by message only, and the previous cover, if any, is left in place.
        /// </summary>
        private async void SubmitScorePage_UpdateImage(object sender, EditImageModalPageResult result)
        {
            try
            {
                if (result.EditedImage != null)
                {
                    // Encoded as JPEG at quality 90. The result is kept both as bytes for upload
                    // and as the preview stream, which reads the encoded data, so only the image
                    // is released here.
                    using var image = SKImage.FromBitmap(result.EditedImage);
                    var data = image.Encode(SKEncodedImageFormat.Jpeg, 90);

                    var stream = data.AsStream();

                    using (var memStream = new MemoryStream())
                    {
                        // Copying leaves the encoded stream at its end.
                        await stream.CopyToAsync(memStream);

                        memStream.Position = 0;

                        // coverImage gets its own copy of the bytes for upload, separate from the
                        // preview stream.
                        coverImage = memStream.ToArray();

                        // Rewound so the preview reads the JPEG from the start; the same stream
                        // object is returned each time the source asks for it.
                        stream.Position = 0;

                        CachedImageView.Source = ImageSource.FromStream(() => { return stream; });

                        CachedImageView.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("SubmitScorePage.xaml.cs", ex.Message);
            }
        }

        /// <summary>
        /// The handler is attached before the popup opens, so the edited image comes back through
        /// SubmitScorePage_UpdateImage.
        /// </summary>
        private async void ButtonPickImage_Clicked(object sender, EventArgs e)
        {
            EditImageModalPage editImageModalPage = new EditImageModalPage();

            editImageModalPage.ImageUpdated += SubmitScorePage_UpdateImage;

            await PopupNavigation.Instance.PushAsync(editImageModalPage, true);
        }

        /// <summary>
        /// On every toggle, in either direction, scrolls to the last child of StackLayoutMain so
        /// the end of the form is in view. The scroll is not awaited.
        /// </summary>
        private void SwitchCourseReviewToggled_Toggled(object sender, ToggledEventArgs e)
        {
            var lastView = StackLayoutMain.Children.LastOrDefault();

            if (lastView != null)
            {
                ScrollViewMain.ScrollToAsync(lastView, ScrollToPosition.MakeVisible, true);
            }
        }
    }
}
