/*
 * Wraps the app's REST API in static async methods, one per endpoint, plus two helpers that move
 * raw downloads through a local file cache. Almost every API method follows one path: build a
 * RestClient from the "ApiPath" setting, add a "Bearer" header from the session token, attach
 * query parameters or a JSON body, send, and on status 200 hand back the deserialized data. Any
 * other status gives back null, false, Guid.Empty or an empty string. Exceptions inside those
 * methods are logged through App.Log and swallowed, while the login and register methods instead
 * put the error text into a LoginResponse. The two upload methods and DownloadDataAsStreamAsync
 * have no try block, so their exceptions reach the caller. The only state shared between calls is
 * the settings dictionary and the Barrel cache, so methods may be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using MonkeyCache.FileStore;
using RestSharp;
using Xamarin.Forms;

namespace ZaldeTra.Components
{
    /// <summary>
    /// Holds no fields; each call creates its own RestClient and request, so concurrent calls do
    /// not interfere with each other.
    /// </summary>
    public class ApiClient
    {
        // AddCommentAsync - Add a comment
        public static async Task<bool> AddCommentAsync(Guid sessionToken, Guid roundId, string comments)
        {
            // The try also covers reading the "ApiPath" setting, so a missing key or a server that
            // cannot be reached ends as a logged error and false, not as an exception for the
            // caller.
            try
            {
                // The setting is the base address; the relative resource "api/comment" on the next
                // line is resolved against it.
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/comment", Method.Post);
                // The Guid is turned into text with its default format, the 36-character
                // hyphenated form, so the header reads "Bearer " followed by that text.
                request.AddHeader("Authorization", "Bearer " + sessionToken);

                // The anonymous object is serialized as the JSON body; a null comment is sent as
                // it is, because nothing here checks it.
                request.AddJsonBody(new { roundId = roundId, comments = comments });

                var response = await client.ExecuteAsync(request);

                // Only exactly 200 counts as success; a 201 or 204 from the server still yields
                // false.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the caller just sees false, so a network failure
                // and a rejected comment look the same to the caller.
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            // Reached both for a non-200 answer and after a caught exception.
            return false;
        }

        // AddCourseReviewAsync - Add a course review
        public static async Task<bool> AddCourseReviewAsync(Guid sessionToken, Guid courseId, 
            int amenities, int price, int playability, 
            int conditions, int overall, string comments)
        {
            // Same send-and-check flow as AddCommentAsync; only the resource and the body differ.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // Reviews post to "api/feedback", not to a review-named resource.
                var request = new RestRequest("api/feedback", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);

                // The five ratings go out as plain integers with no range check, so whatever scale
                // the caller uses reaches the server unchanged.
                request.AddJsonBody(new
                {
                    CourseId = courseId,
                    Amenities = amenities,
                    Price = price,
                    Playability = playability,
                    Conditions = conditions,
                    Overall = overall,
                    Comments = comments
                });


                var response = await client.ExecuteAsync(request);

                // The response body is never read; success is judged by the status code alone.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the caller gets false.
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return false;
        }

        // SaveScoreAsync - Save the score
        public static async Task<Guid> SaveScoreAsync(Guid sessionToken, ScoreInformation ScoreInfo)
        {
            try
            {
                // SaveScoreAsync returns the new identifier instead of a bool, with Guid.Empty
                // meaning failure.
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/score", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);

                // The score is wrapped in an outer object, so the body is {"scoreInformation":
                // {...}} and not the ScoreInformation fields at top level.
                request.AddJsonBody(new {scoreInformation = ScoreInfo});

                var response = await client.ExecuteAsync(request);

                // The null check on Content guards the Replace call below.
                if (response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)
                {
                    // The server's id arrives as a JSON string with its quotes, for example
                    // "\"<guid>\"". Stripping every double quote leaves bare GUID text for the
                    // constructor. An empty or non-GUID body makes the constructor throw
                    // FormatException, which the catch turns into Guid.Empty.
                    return new Guid(response.Content.Replace("\"", ""));
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            // Guid.Empty is the failure value, so callers must compare against it rather than
            // expect an exception.
            return Guid.Empty;
        }

        // CourseSearchAsync - Get course search results
        public static async Task<CourseSearchResultDetail> CourseSearchAsync(Guid sessionToken, string phrase, int page)
        {
            // Starts as null so that every failure path returns null without a separate return
            // statement.
            CourseSearchResultDetail searchResults = null;
            try
            {
                // The analytics event is logged before the request is built, so a search is
                // recorded even when it later fails; an exception from the analytics call is also
                // caught below and yields null.
                App.Analytics.LogEvent("course_name_search", "phrase", phrase);

                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/course/search", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // For a GET request these parameters go into the query string; page is passed
                // through as given, with no lower bound.
                request.AddParameter("phrase", phrase);
                request.AddParameter("page", page);

                // The generic ExecuteAsync deserializes the body into the type argument. Data can
                // still be null on a 200 if the body is empty or does not parse, so callers must
                // check for null in both cases.
                var response = await client.ExecuteAsync<CourseSearchResultDetail>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    searchResults = response.Data;
                }

            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            // Null means any failure: a non-200 answer, an exception, or an empty body.
            return searchResults;
        }

        // CourseGeoSearchAsync - Get course geo search results
        public static async Task<CourseSearchResultDetail> CourseGeoSearchAsync(Guid sessionToken, double latitude,
            double longitude, int page)
        {
            CourseSearchResultDetail searchResults = null;
            try
            {
                // Unlike the name search, this event carries no parameters, so the coordinates are
                // not sent to analytics.
                App.Analytics.LogEvent("course_geo_search");

                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/course/geo", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // Latitude and longitude are added as separate query parameters next to page;
                // nothing here checks their range.
                request.AddParameter("latitude", latitude);
                request.AddParameter("longitude", longitude);
                request.AddParameter("page", page);

                var response = await client.ExecuteAsync<CourseSearchResultDetail>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Assigned only on 200; otherwise searchResults keeps its initial null.
                    searchResults = response.Data;
                }

            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return searchResults;
        }

        // CourseUpdateDatesAsync - Get course update dates
        public static async Task<List<WebApiUpdateDateResponse>> CourseUpdateDatesAsync(Guid sessionToken, List<Guid> courseIds)
        {
            // Null stays the result for every failure, matching the other list-returning methods.
            List<WebApiUpdateDateResponse> updateDates = null;
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // POST is used for what is a lookup because the list of course ids travels in the
                // body, not in the query string.
                var request = new RestRequest("api/course/updatedates", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);

                // A null or empty list is wrapped and sent unchanged; how the server answers that
                // is decided on its side.
                request.AddJsonBody(new WebApiUpdateDateRequest()
                {
                    CourseIds = courseIds
                });

                // Each WebApiUpdateDateResponse in the returned list comes straight from the
                // server's JSON array.
                var response = await client.ExecuteAsync<List<WebApiUpdateDateResponse>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    updateDates = response.Data;
                }

            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return updateDates;
        }

        // GetCourseStatistics - Get course statistics
        public static async Task<List<UserApproachStatistic>> GetCourseStatistics(Guid sessionToken, Guid courseId)
        {
            // No local result variable here; success returns directly from inside the try.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/course/statistics", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The course id Guid becomes a single query parameter; nothing else narrows the
                // statistics.
                request.AddParameter("courseId", courseId);

                var response = await client.ExecuteAsync<List<UserApproachStatistic>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // May be null on a 200 if the body does not deserialize.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            // Reached on a non-200 answer or after a logged exception.
            return null;
        }

        /// <summary>
        /// Download the data and store it in the local cache under the cache key
        /// </summary>
        public async static Task<Stream> DownloadDataAsStreamAsync(string url, string cacheKey)
        {
            // This helper builds a plain HttpClient with no base address and no Authorization
            // header, so url must be absolute and must not require the session token.
            var client = new HttpClient();
            // GetByteArrayAsync throws HttpRequestException on a non-success status; with no try
            // block here, that exception reaches the caller. The whole body is held in memory.
            var response = await client.GetByteArrayAsync(url);

            // An empty body is neither cached nor returned, so a later GetDataFromLocalCache call
            // with this key still finds nothing new.
            if (response.Length > 0)
            {
                // The bytes are stored under cacheKey with a 30-day lifetime;
                // GetDataFromLocalCache reads the same key and treats it as missing once Barrel
                // reports it expired.
                Barrel.Current.Add(key: cacheKey, data: response, expireIn: TimeSpan.FromDays(30));
                // The stream wraps the same array that was cached and starts at position 0, ready
                // to read.
                return new MemoryStream(response);
            }

            // Null means the server sent zero bytes.
            return null;
        }

        /// <summary>
        /// Synchronous counterpart of DownloadDataAsStreamAsync: it reads back what that method
        /// stored under the same cacheKey.
        /// </summary>
        public static Stream GetDataFromLocalCache(string cacheKey)
        {
            // Only entries that Barrel does not report as expired are read; an expired entry gives
            // null, and the caller is left to download again.
            if (!Barrel.Current.IsExpired(key: cacheKey))
            {
                // Each call wraps the cached bytes in a new MemoryStream, so the stream is the
                // caller's to dispose.
                return new MemoryStream(Barrel.Current.Get<byte[]>(key: cacheKey));
            }
            // Null tells the caller to fetch the data with DownloadDataAsStreamAsync.
            return null;
        }

        // EquipmentSearchAsync - Get equipment search results
        public static async Task<EquipmentSearchResultDetail> EquipmentSearchAsync(Guid sessionToken, string phrase, 
            string equipmentType, string businessId, int page)
        {
            // Same pattern as the course searches, but no analytics event is logged for equipment.
            EquipmentSearchResultDetail searchResults = null;
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/equipment/search", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // All four filters are sent as query parameters; equipmentType and businessId are
                // strings passed through without checks.
                request.AddParameter("phrase", phrase);
                request.AddParameter("equipmentType", equipmentType );
                request.AddParameter("businessId", businessId);
                request.AddParameter("page", page);

                var response = await client.ExecuteAsync<EquipmentSearchResultDetail>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Only a 200 answer replaces the initial null.
                    searchResults = response.Data;
                }

            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return searchResults;
        }

        // GetEquipmentStatistics - Get equipment statistics
        public static async Task<WebApiEquipmentStatisticsResponse> GetEquipmentStatistics(Guid sessionToken, Guid personId, int eqIndex)
        {
            // Returns the deserialized statistics or null; there is no partial result.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/equipment/statistics", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddParameter("personId", personId);
                // eqIndex is sent as an integer query parameter alongside personId, unchanged.
                request.AddParameter("eqIndex", eqIndex);

                var response = await client.ExecuteAsync<WebApiEquipmentStatisticsResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // FindFriends - 
        public static async Task<WebApiFriendSearchResponse> FindFriends(Guid sessionToken, string name, int page)
        {
            // Friend lookup by name, paged by the page parameter.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/friends/find", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The name goes into the query string exactly as typed; nothing here trims it or
                // checks it for empty.
                request.AddParameter("name", name);
                request.AddParameter("page", page);

                var response = await client.ExecuteAsync<WebApiFriendSearchResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Null on a 200 only if the body does not deserialize.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetCourseAsync - Get a course
        public static async Task<CourseDetail> GetCourseAsync(Guid sessionToken, Guid courseId)
        {
            // Null unless a 200 answer assigns the course.
            CourseDetail courseResponse = null;

            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // The resource ends with a slash, and the course id is sent below as the query
                // parameter "courseid".
                var request = new RestRequest("api/course/", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddParameter("courseid", courseId);

                var response = await client.ExecuteAsync<CourseDetail>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Data may itself be null if the body is empty.
                    courseResponse = response.Data;
                }

            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return courseResponse;
        }

        // GetCoursesPlayedAsync - Get all previously played courses
        public static async Task<List<ListDataItem>> GetCoursesPlayedAsync(Guid sessionToken, Guid personId)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // The played-courses list comes from the analysis resource and is filtered only by
                // personId.
                var request = new RestRequest("api/analysis/played", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddParameter("personId", personId);

                // The list is returned as generic ListDataItem entries, the same shape
                // GetListAsync uses.
                var response = await client.ExecuteAsync<List<ListDataItem>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetFollowersAsync
        public static async Task<FollowersModel> GetFollowersAsync(Guid sessionToken, Guid personId)
        {

            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // Followers of the given person, not of the token's owner, unless the server maps
                // the two to each other.
                var request = new RestRequest("api/followers", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddParameter("personId", personId);

                var response = await client.ExecuteAsync<FollowersModel>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The whole FollowersModel is returned; null marks failure.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetLikesAsync - returns a collection of likes for posted rounds.
        public static async Task<ObservableCollection<ScoreLike>> GetLikesAsync(Guid sessionToken, Guid roundId)
        {

            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // Likes are fetched per round, with roundId as a query parameter.
                var request = new RestRequest("api/likes/", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddParameter("roundId", roundId);

                // Deserialized as a List first, then copied into an ObservableCollection.
                var response = await client.ExecuteAsync<List<ScoreLike>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The copy gives data-bound views a collection that raises change events. If
                    // Data is null, the ObservableCollection constructor throws
                    // ArgumentNullException, and the catch then turns that into a logged error and
                    // a null return.
                    return new ObservableCollection<ScoreLike>(response.Data);
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetListAsync
        public static async Task<List<ListDataItem>> GetListAsync(Guid sessionToken, string type)
        {
            // A generic lookup whose content depends entirely on the type string.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/list", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The type text is sent unchanged; an unknown type is left to the server to
                // answer.
                request.AddParameter("type", type);

                var response = await client.ExecuteAsync<List<ListDataItem>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetGameAnalysisAsync (CalculateScores)
        public static async Task<WebApiGameAnalysisResponse> GetGameAnalysisAsync(Guid sessionToken, Guid personId, string report,
            string courseId, string period)
        {
            try
            {
                // One resource serves several reports, chosen by the report parameter.
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/analysis", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // courseId and period are strings here, unlike the Guid parameters elsewhere, so
                // the caller decides their format, and they go out unchanged.
                request.AddParameter("personId", personId);
                request.AddParameter("report", report);
                request.AddParameter("courseId", courseId);
                request.AddParameter("period", period);

                var response = await client.ExecuteAsync<WebApiGameAnalysisResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Returns the analysis as the server computed it; nothing is calculated
                    // locally.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetHandicapAsync
        public static async Task<WebApiHandicapResponse> GetHandicapAsync(Guid sessionToken, Guid personId)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/handicap", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // Handicap for the given person, with personId as the only filter.
                request.AddParameter("personId", personId);

                var response = await client.ExecuteAsync<WebApiHandicapResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetHoleImageUrl - 
        public static async Task<CourseStencilImageInfo> GetHoleImageUrl(Guid sessionToken, Guid courseId, int holeNumber)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // Despite the method name, the result is a CourseStencilImageInfo object, not a
                // bare URL string.
                var request = new RestRequest("api/course/holeimage", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The course is identified by "courseid" and the hole by its number; holeNumber
                // has no range check here.
                request.AddParameter("courseid", courseId);
                request.AddParameter("holeNumber", holeNumber);

                var response = await client.ExecuteAsync<CourseStencilImageInfo>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetNewsFeedAsync
        public static async Task<List<NewsFeedItem>> GetNewsFeedAsync(Guid sessionToken, int page, int newsFeedType)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/news", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // page and newsFeedType are both plain integers passed as query parameters; what
                // each feed-type value selects is decided by the server.
                request.AddParameter("page", page);
                request.AddParameter("newsFeedType", newsFeedType);

                var response = await client.ExecuteAsync<List<NewsFeedItem>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // May be an empty list or null; null also marks failure.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetProfileDetail - Get the profile related to passed in personId
        public static async Task<ProfileDetail> GetProfileDetail(string sessionToken, Guid personId)
        {
            // Here sessionToken is a string, not a Guid, so it is joined into the header as given;
            // a null token yields "Bearer " with nothing after it.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/profile", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The profile is selected by personId, independent of whose token is sent.
                request.AddParameter("personId", personId);

                var response = await client.ExecuteAsync<ProfileDetail>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetScoreAsync - Get a score
        public static async Task<ScoreDetail> GetScoreAsync(Guid sessionToken, Guid roundId)
        {
            // Null unless a 200 answer assigns the score.
            ScoreDetail scoreResponse = null;

            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // Same resource as SaveScoreAsync, but with GET, which reads a score instead of
                // creating one.
                var request = new RestRequest("api/score", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The round id is sent under the parameter name "scoreId".
                request.AddParameter("scoreId", roundId);

                var response = await client.ExecuteAsync<ScoreDetail>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    scoreResponse = response.Data;
                }

            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return scoreResponse;
        }

        // GetScoreCommentsAsync - returns a collection of comments for posted rounds.
        public static async Task<ObservableCollection<ScoreComment>> GetScoreCommentsAsync(Guid sessionToken, Guid roundId)
        {

            // Mirrors GetLikesAsync: fetch a list for the round, then copy it into an
            // ObservableCollection.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/comments", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddParameter("roundId", roundId);

                // The comments come back as a JSON array of ScoreComment.
                var response = await client.ExecuteAsync<List<ScoreComment>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A null Data throws ArgumentNullException here, which the catch turns into a
                    // logged error and a null return.
                    return new ObservableCollection<ScoreComment>(response.Data);
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // LoginAsync
        public static async Task<LoginResponse> LoginAsync(string userId, string password)
        {
            // Created before the request so that every path, including a caught exception, returns
            // a non-null object the caller can read Success and Message from.
            var loginResponse = new LoginResponse();
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // No Authorization header, because this call is the one that issues the session
                // token.
                var request = new RestRequest("api/login", Method.Post);

                // The credentials travel as a JSON body in the POST, not in the query string.
                request.AddJsonBody(new { userId = userId, password = password });

                var response = await client.ExecuteAsync<LoginResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // An empty or unreadable body is reported like any other unexpected answer.
                    loginResponse = response.Data ?? throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                    // Success is set only after Data proved non-null, so a true value always comes
                    // with a server-filled response object.
                    loginResponse.Success = true;

                }
                else
                {
                    // A 401 gets its own localized message, which is what the user sees for wrong
                    // credentials.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        throw new ApplicationException(Language.login_unauthorized_error);

                    // Any other status is formatted into the generic message by its enum name; for
                    // example, a 500 inserts "InternalServerError".
                    throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                }
            }
            catch (Exception ex)
            {
                // Every failure, thrown here or raised by the client, ends in this catch.
                App.Log.Error("ApiClient.cs", ex.Message);
                // The exception text becomes the caller-visible Message. Because the throw happens
                // before any assignment, loginResponse is still the object created at the start
                // and Success keeps its default value. For example, a 401 gives Message =
                // Language.login_unauthorized_error with Success unset.
                loginResponse.Message = ex.Message;
            }
            return loginResponse;
        }

        // GhinLoginAsync
        public static async Task<LoginResponse> GhinLoginAsync(string ghinNumber, string password)
        {
            // Same flow as LoginAsync, but it authenticates with a GHIN number instead of a user
            // id.
            var loginResponse = new LoginResponse();
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // A separate resource handles GHIN credentials.
                var request = new RestRequest("api/ghinlogin", Method.Post);

                request.AddJsonBody(new { ghinNumber = ghinNumber, password = password });

                var response = await client.ExecuteAsync<LoginResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A null Data on 200 is turned into the generic error, the same way LoginAsync
                    // does it.
                    loginResponse = response.Data ?? throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                    loginResponse.Success = true;

                }
                else
                {
                    // A 401 maps to the same localized unauthorized message as LoginAsync.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        throw new ApplicationException(Language.login_unauthorized_error);

                    throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
                // The error text ends up in Message, so callers check Success and show Message,
                // exactly as for LoginAsync.
                loginResponse.Message = ex.Message;
            }
            return loginResponse;
        }

        // AppleTokenLoginAsync
        public static async Task<LoginResponse> AppleTokenLoginAsync(string authCode, string clientId)
        {
            // Same flow as LoginAsync, but it exchanges an Apple authorization code for the app's
            // own login response.
            var loginResponse = new LoginResponse();
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/appletokenlogin", Method.Post);

                // The body carries authCode and clientId; no password or user id is sent.
                request.AddJsonBody(new { authCode = authCode, clientId = clientId });

                var response = await client.ExecuteAsync<LoginResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    loginResponse = response.Data ?? throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                    // Success is set only when a non-null body arrived with a 200.
                    loginResponse.Success = true;

                }
                else
                {
                    // A rejected code or client id answered with 401 is shown with the same
                    // unauthorized text as a failed password login.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        throw new ApplicationException(Language.login_unauthorized_error);

                    throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
                // As in the other login methods, the exception message becomes Message.
                loginResponse.Message = ex.Message;
            }
            return loginResponse;
        }


        // RegisterAsync
        public static async Task<LoginResponse> RegisterAsync(string email, string firstName, string lastName, string password)
        {
            // Reuses LoginResponse, so a successful registration comes back in the same shape as a
            // login.
            var registerResponse = new LoginResponse();
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // No Authorization header, since the account does not exist yet.
                var request = new RestRequest("api/register", Method.Post);

                // All four fields are sent as given; nothing here checks the email format or
                // password strength.
                request.AddJsonBody(new { email = email, firstName = firstName, lastName = lastName, password = password });

                var response = await client.ExecuteAsync<LoginResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A 200 with an empty body is treated as an unexpected error, not as
                    // registration.
                    registerResponse = response.Data ?? throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                    registerResponse.Success = true;

                }
                else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    // A 400 keeps the server's body, such as a validation message (a plain-text
                    // body becomes the Message), but Success stays false. Only 200 counts as registered.
                    registerResponse = response.Data ?? new LoginResponse { Message = response.Content };
                }
                else
                {
                    // Any status other than 200 or 400, including 401, gets the generic formatted
                    // message.
                    throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                        response.StatusCode.ToString()));
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
                // Overwrites Message on whichever object registerResponse holds when the exception
                // is thrown.
                registerResponse.Message = ex.Message;
            }
            return registerResponse;
        }

        // SuggestFriends - 
        public static async Task<List<WebApiFriendResult>> SuggestFriends(Guid sessionToken, double latitude, double longitude)
        {
            // Suggestions depend only on the coordinates and on the token's owner.
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/friends/suggest", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The coordinates go out as two query parameters with no range check.
                request.AddParameter("latitude", latitude );
                request.AddParameter("longitude", longitude);

                var response = await client.ExecuteAsync<List<WebApiFriendResult>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // GetUserDetail - 
        public static async Task<UserDetail> GetUserDetail(string sessionToken)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // No parameters: the server identifies the user from the token alone.
                var request = new RestRequest("api/user", Method.Get);
                request.AddHeader("Authorization", "Bearer " + sessionToken);

                var response = await client.ExecuteAsync<UserDetail>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Null on a 200 only if the body does not deserialize.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // ToggleFollowUserAsync - Send user follow information, returns WebApiToggleFollowUserResponse
        public static async Task<WebApiToggleFollowUserResponse> ToggleFollowUserAsync(Guid sessionToken,
            WebApiToggleFollowUserRequest model)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // The caller's request model is posted unchanged; whether the call follows or
                // unfollows is decided by the server's state.
                var request = new RestRequest("api/togglefollow", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddJsonBody(model);

                var response = await client.ExecuteAsync<WebApiToggleFollowUserResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The response tells the caller the outcome, since the request alone does not
                    // fix it.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // ReportProblemAsync - Report a problem
        public static async Task<bool> ReportProblemAsync(Guid sessionToken, string courseName, string message)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/report", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // WebApiReportProblemRequest is filled from the two strings; neither is checked
                // for empty.
                request.AddJsonBody(new WebApiReportProblemRequest { CourseName = courseName, Message = message });

                // The non-generic ExecuteAsync is used because only the status matters; the body
                // is ignored.
                var response = await client.ExecuteAsync(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return false;
        }

        // ToggleLikeAsync - Send like information, returns WebApiToggleLikeResponse
        public static async Task<WebApiToggleLikeResponse> ToggleLikeAsync(Guid sessionToken, Guid roundId)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/togglelike", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // Only the round id is sent; as with follows, the server decides whether this adds
                // or removes the like.
                request.AddJsonBody(new { roundId = roundId });

                var response = await client.ExecuteAsync<WebApiToggleLikeResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Null on failure; otherwise it carries the state the server settled on.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // UpdateUserAsync - 
        public static async Task<bool> UpdateUserAsync(string sessionToken, WebApiUpdateUserRequest model)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/user", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddJsonBody(model);

                // The body is deserialized as LoginResponse, but the result is never read; only
                // the status is used.
                var response = await client.ExecuteAsync<LoginResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }

                // Throwing inside the try sends control straight to the catch, so a non-200 is
                // logged by its status name (for example "Forbidden" for 403) and the method
                // returns false.
                throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                    response.StatusCode.ToString()));
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            // False covers both that logged status and any exception from the request.
            return false;
        }

        // UpdateEquipmentAsync - 
        public static async Task<List<SelectedEquipmentItem>> UpdateEquipmentAsync(string sessionToken, List<SelectedEquipmentItem> equipmentList)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/equipment", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The whole list is serialized as a JSON array in the body; an empty list is sent
                // as it is.
                request.AddJsonBody(equipmentList);

                // The server answers with the saved list, which may differ from the one sent, so
                // callers should use the returned list.
                var response = await client.ExecuteAsync<List<SelectedEquipmentItem>>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return response.Data;
                }

                // As in UpdateUserAsync, this throw exists only to log the status before falling
                // through to null.
                throw new ApplicationException(string.Format(Language.an_unexpected_error_occurred,
                    response.StatusCode.ToString()));
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // UpdateFollowerAsync - Update a follower
        public static async Task<WebApiUpdateFollowerResponse> UpdateFollowerAsync(Guid sessionToken,
            WebApiUpdateFollowerRequest model)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // The caller's model is posted unchanged to the follower resource.
                var request = new RestRequest("api/follower", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                request.AddJsonBody(model);

                var response = await client.ExecuteAsync<WebApiUpdateFollowerResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Null marks failure; otherwise it is the server's account of the change.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }


        // ApproveFollowerAsync - Approve a follower
        public static async Task<WebApiUpdateFollowerResponse> ApproveFollowerAsync(Guid sessionToken,
            Guid followerId)
        {
            try
            {
                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                // Approval has its own resource and needs only the follower's id.
                var request = new RestRequest("api/followerapprove", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);
                // The id is wrapped as {"followerId": ...} and is not sent as a bare value.
                request.AddJsonBody(new { followerId = followerId });

                var response = await client.ExecuteAsync<WebApiUpdateFollowerResponse>(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Returns the same response type as UpdateFollowerAsync.
                    return response.Data;
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ApiClient.cs", ex.Message);
            }
            return null;
        }

        // UploadPortrait - Upload a portrait file
        public async static Task<string> UploadPortrait(string sessionToken, Stream fileStream)
        {
            // A null stream skips the request entirely and falls through to string.Empty. With no
            // try block, any exception in this method reaches the caller.
            if (fileStream != null)
            {
                byte[] bytes = null;

                // Disposing the BinaryReader also closes the caller's stream, so the stream cannot
                // be used after this call.
                using (var binaryReader = new BinaryReader(fileStream))
                {
                    // The length comes from fileStream.Length, so the stream must support it.
                    // Reading starts at the current position, and Convert.ToInt32 throws
                    // OverflowException for a length above int.MaxValue.
                    bytes = binaryReader.ReadBytes(Convert.ToInt32(fileStream.Length));
                }

                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/portrait", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);

                // The bytes are sent as form field "PortraitImage" with file name "Portrait"; no
                // content type is set here.
                request.AddFile("PortraitImage", bytes, "Portrait");

                // Forces a multipart/form-data body, which the file part needs.
                request.AlwaysMultipartFormData = true;

                var response = await client.ExecuteAsync(request);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The raw body is returned as text, with no quote stripping, unlike
                    // UploadPhotograph.
                    return response.Content;
                }
            }

            // string.Empty marks both a null stream and a non-200 answer.
            return string.Empty;
        }

        // UploadPhotograph
        public async static Task<Guid> UploadPhotograph(Guid sessionToken, Guid roundId, string title, Stream fileStream)
        {
            // Same reading steps as UploadPortrait; a null stream returns Guid.Empty without
            // sending anything.
            if (fileStream != null)
            {
                byte[] bytes = null;

                using (var binaryReader = new BinaryReader(fileStream))
                {
                    // As in UploadPortrait, this reads from the stream's current position, up to
                    // its length.
                    bytes = binaryReader.ReadBytes(Convert.ToInt32(fileStream.Length));
                }

                var client = new RestClient(AppSettingsManager.Settings["ApiPath"]);

                var request = new RestRequest("api/photograph", Method.Post);
                request.AddHeader("Authorization", "Bearer " + sessionToken);

                // RoundId and Title travel in the query string while the image goes in the
                // multipart body.
                request.AddQueryParameter("RoundId", roundId.ToString());
                request.AddQueryParameter("Title", title);

                // Form field and file name are both "Photograph".
                request.AddFile("Photograph", bytes, "Photograph");

                // Multipart is forced here as well, as in UploadPortrait.
                request.AlwaysMultipartFormData = true;

                var response = await client.ExecuteAsync(request);
                if (response.StatusCode == System.Net.HttpStatusCode.OK && response.Content != null)

                {
                    // Quotes are stripped as in SaveScoreAsync, but without a try block a non-GUID
                    // body throws FormatException to the caller instead of giving Guid.Empty.
                    return new Guid(response.Content.Replace("\"", ""));
                }
            }

            // Guid.Empty means no stream was given or the server did not answer 200.
            return Guid.Empty;
        }
    }
}
