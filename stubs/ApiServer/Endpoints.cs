// Replacement for the app's web service: its endpoints as the app's ApiClient calls them, the sign-in provider's stand-in pages and the images.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static class Endpoints
    {
        static readonly string[] Open = { "/api/login", "/api/ghinlogin", "/api/appletokenlogin", "/api/register" };
        static readonly object[] None = new object[0];

        static User Me(HttpContext c) => (User)c.Items["me"];
        static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();
        static Guid G(string s) => Guid.TryParse(s, out var g) ? g : Guid.Empty;
        static int I(string s, int otherwise) => int.TryParse(s, out var i) ? i : otherwise;
        static double D(string s) => double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        static bool Has(string text, string phrase) => phrase.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => text?.Contains(w, StringComparison.OrdinalIgnoreCase) == true);

        static IResult Page<T>(List<T> all, HttpContext c)
        {
            var skip = (Math.Max(1, I(Q(c, "page"), 1)) - 1) * 20;
            var results = all.Skip(skip).Take(20).ToList();
            return Results.Ok(new { recordCount = all.Count, pageCount = (all.Count + 19) / 20, startRecord = skip + 1, endRecord = skip + results.Count, results });
        }

        static async Task<byte[]> Upload(HttpContext c, string name)
        {
            var file = (await c.Request.ReadFormAsync()).Files[name];
            if (file == null)
            {
                return null;
            }
            var m = new MemoryStream();
            await file.CopyToAsync(m);
            return m.ToArray();
        }

        public static void Map(WebApplication app, Store store, string portraitPath, string photoPath)
        {
            // One request at a time against the in-memory store; every api/ call but the four sign-ins needs "Bearer <session token>".
            app.Use(async (c, next) =>
            {
                await store.Gate.WaitAsync();
                try
                {
                    var path = c.Request.Path.Value.TrimEnd('/').ToLowerInvariant();
                    if (path.StartsWith("/api/") && !Open.Contains(path) && (c.Items["me"] = store.Caller(c.Request.Headers.Authorization)) == null)
                    {
                        c.Response.StatusCode = 401;
                    }
                    else
                    {
                        await next();
                    }
                }
                finally
                {
                    store.Gate.Release();
                }
            });

            var api = app.MapGroup("api");

            // Accounts
            api.MapPost("login", (Body b) => store.FindEmail(b.UserId) is User u && store.CheckPassword(u, b.Password)
                ? Results.Ok(store.Login(u)) : Results.Json(new { success = false, message = "Wrong email or password." }, statusCode: 401));
            api.MapPost("ghinlogin", (Body b) => store.Users.Values.FirstOrDefault(u => u.HandicapNumber != "" && u.HandicapNumber == b.GhinNumber?.Trim()
                    && (u.GhinPassword is { Length: > 0 } p && p == b.Password || store.CheckPassword(u, b.Password))) is User u
                ? Results.Ok(store.Login(u)) : Results.Json(new { success = false, message = "Wrong handicap number or password." }, statusCode: 401));
            api.MapPost("appletokenlogin", (Body b) => Results.Ok(store.Login(store.Provider("Apple", out _))));
            api.MapPost("register", (Body b) => string.IsNullOrWhiteSpace(b.Email) || string.IsNullOrEmpty(b.Password)
                ? Results.BadRequest(new { success = false, message = "An email address and a password are required." })
                : store.FindEmail(b.Email) != null
                ? Results.BadRequest(new { success = false, message = "An account with this email address already exists." })
                : Results.Ok(store.Login(store.AddUser(b.Email, b.FirstName, b.LastName, b.Password))));
            api.MapGet("user", (HttpContext c) =>
            {
                var u = Me(c);
                u.LastVisitedDate = DateTime.Now;
                return Results.Ok(new { userInfo = store.Info(u), userStats = store.Stats(u.UserId), selectedEquipment = u.Bag, stablefordInfo = new StablefordFormat() });
            });
            api.MapPost("user", (HttpContext c, Body b) =>
            {
                store.UpdateUser(Me(c), b.Information);
                return Results.Ok(new { });
            });
            api.MapGet("profile", IResult (HttpContext c) =>
            {
                var me = Me(c);
                if (!store.Users.TryGetValue(G(Q(c, "personId")), out var p))
                {
                    return Results.NotFound();
                }
                var f = store.FindFollow(me.UserId, p.UserId);
                var visible = !p.Private || p == me || f is { Pending: false };
                return Results.Ok(new
                {
                    isExisting = f != null, isPending = f?.Pending == true, userInfo = store.Info(p), userStats = visible ? store.Stats(p.UserId) : null,
                    selectedEquipment = visible ? p.Bag : new List<SelectedEquipmentItem>()
                });
            });
            api.MapPost("portrait", async Task<IResult> (HttpContext c) =>
            {
                var bytes = await Upload(c, "PortraitImage");
                if (bytes == null)
                {
                    return Results.BadRequest();
                }
                var key = Guid.NewGuid().ToString("N") + ".png";
                store.Portraits[key] = bytes;
                Me(c).PortraitKey = key;
                return Results.Text(key);
            });

            // Courses
            api.MapGet("course/search", (HttpContext c) =>
            {
                var phrase = Q(c, "phrase").Trim();
                var found = store.Courses.Where(x => new[] { x.Information.CourseName, x.Information.City, x.Information.RegionName, x.Information.RegionCode }
                    .Any(s => s?.Contains(phrase, StringComparison.OrdinalIgnoreCase) == true)).OrderBy(x => x.Information.CourseName).ToList();
                return Page(found.Select(x => store.SearchResult(x, 0, found.Count)).ToList(), c);
            });
            api.MapGet("course/geo", (HttpContext c) =>
            {
                double lat = D(Q(c, "latitude")), lon = D(Q(c, "longitude"));
                return Page(store.Courses.Select(x => store.SearchResult(x, Store.Km(lat, lon, x.Information.MapLatitude, x.Information.MapLongitude), store.Courses.Count))
                    .OrderBy(r => r.Ranking).ToList(), c);
            });
            api.MapGet("course", (HttpContext c) => store.Courses.FirstOrDefault(x => x.CourseId == G(Q(c, "courseid"))) is Course x ? Results.Ok(x) : Results.NotFound());
            api.MapGet("course/holeimage", () => Results.NotFound());
            api.MapPost("course/updatedates", (Body b) =>
                Results.Ok(store.Courses.Where(x => b.CourseIds.Contains(x.CourseId)).Select(x => new { courseId = x.CourseId, updateDate = x.CourseMapChangeDate }).ToList()));
            api.MapGet("course/statistics", (HttpContext c) =>
            {
                var holes = store.RoundsOf(Me(c).UserId).Where(r => r.CourseId == G(Q(c, "courseId"))).SelectMany(r => r.Scores)
                    .Select(h => (h, club: h.ApproachClub != 0 ? h.ApproachClub : h.Par == 3 ? h.DriveClub : 0)).Where(x => x.club != 0);
                return Results.Ok(holes.GroupBy(x => (x.club, x.h.HoleNumber)).Select(g => new
                {
                    eqIndex = g.Key.club, holeNumber = g.Key.HoleNumber, par = g.First().h.Par ?? 0, attempts = g.Count(),
                    averageScore = g.Where(x => x.h.Score > 0).Select(x => (double)x.h.Score).DefaultIfEmpty(0).Average(), greensHit = g.Count(x => x.h.Green == 1),
                    average1stPutt = g.Where(x => x.h.PuttDistance > 0).Select(x => (double)x.h.PuttDistance).DefaultIfEmpty(0).Average()
                }).ToList());
            });
            api.MapPost("feedback", (HttpContext c, Body b) =>
            {
                store.Reviews.Add((Me(c).UserId, b));
                var course = store.Courses.FirstOrDefault(x => x.CourseId == b.CourseId);
                if (course != null)
                {
                    course.Information.Rating = Math.Round(store.Reviews.Where(r => r.Review.CourseId == b.CourseId).Average(r => r.Review.Overall), 1);
                }
                return Results.Ok();
            });
            api.MapPost("report", (HttpContext c, Body b) =>
            {
                store.Reports.Add((Me(c).UserId, b));
                return Results.Ok();
            });

            // Rounds
            api.MapPost("score", IResult (HttpContext c, Body b) =>
            {
                var r = b.ScoreInformation;
                if (r == null || r.RoundId != Guid.Empty && (!store.Rounds.TryGetValue(r.RoundId, out var old) || old.PersonId != Me(c).UserId))
                {
                    return Results.NotFound();
                }
                if (r.RoundId == Guid.Empty)
                {
                    r.RoundId = Guid.NewGuid();
                }
                else
                {
                    r.PhotoS3ID = store.Rounds[r.RoundId].PhotoS3ID;
                }
                r.PersonId = Me(c).UserId;
                store.Compute(r);
                store.Rounds[r.RoundId] = r;
                return Results.Ok(r.RoundId);
            });
            api.MapGet("score", IResult (HttpContext c) =>
            {
                if (!store.Rounds.TryGetValue(G(Q(c, "scoreId")), out var r))
                {
                    return Results.NotFound();
                }
                var u = store.Users[r.PersonId];
                return Results.Ok(new
                {
                    scoreInfo = r, userInfo = store.Info(u), userStats = store.Stats(u.UserId), selectedEquipment = u.Bag, comments = store.CommentsOf(r.RoundId),
                    likes = store.Likes.Where(l => l.RoundID == r.RoundId).ToList()
                });
            });
            api.MapPost("photograph", async Task<IResult> (HttpContext c) =>
            {
                var bytes = await Upload(c, "Photograph");
                if (bytes == null)
                {
                    return Results.BadRequest();
                }
                var id = Guid.NewGuid();
                store.Photos[id] = bytes;
                if (store.Rounds.TryGetValue(G(Q(c, "RoundId")), out var r) && r.PersonId == Me(c).UserId)
                {
                    r.PhotoS3ID = id;
                }
                return Results.Ok(id);
            });

            // Social
            api.MapGet("news", (HttpContext c) =>
            {
                var me = Me(c);
                var own = Q(c, "newsFeedType") == "1";
                return Results.Ok(store.Rounds.Values.Where(r => r.PersonId == me.UserId || !own && store.FindFollow(me.UserId, r.PersonId) is { Pending: false })
                    .OrderByDescending(r => r.RoundDate).Skip((Math.Max(1, I(Q(c, "page"), 1)) - 1) * 10).Take(10).Select(r => store.News(r, me.UserId)).ToList());
            });
            api.MapGet("comments", (HttpContext c) => Results.Ok(store.CommentsOf(G(Q(c, "roundId")))));
            api.MapPost("comment", IResult (HttpContext c, Body b) =>
            {
                var me = Me(c);
                if (!store.Rounds.ContainsKey(b.RoundId))
                {
                    return Results.NotFound();
                }
                store.Comments.Add(new ScoreComment
                {
                    CommentID = store.Comments.Count + 1, RoundID = b.RoundId, Comment = b.Comments, SubmitID = me.UserId, FirstName = me.FirstName, LastName = me.LastName,
                    Email = me.Email, SubmitDate = DateTime.Now, PortraitKey = me.PortraitKey
                });
                return Results.Ok();
            });
            api.MapGet("likes", (HttpContext c) => Results.Ok(store.Likes.Where(l => l.RoundID == G(Q(c, "roundId"))).ToList()));
            api.MapPost("togglelike", IResult (HttpContext c, Body b) =>
            {
                var me = Me(c);
                if (!store.Rounds.ContainsKey(b.RoundId))
                {
                    return Results.NotFound();
                }
                var like = store.Likes.FirstOrDefault(l => l.RoundID == b.RoundId && l.SubmitID == me.UserId);
                if (like != null)
                {
                    store.Likes.Remove(like);
                }
                else
                {
                    store.Likes.Add(new ScoreLike
                    {
                        RoundID = b.RoundId, SubmitID = me.UserId, SubmitName = me.FirstName + " " + me.LastName, FirstName = me.FirstName, LastName = me.LastName,
                        SubmitDate = DateTime.Now, PortraitKey = me.PortraitKey
                    });
                }
                return Results.Ok(new { likeCount = store.Likes.Count(l => l.RoundID == b.RoundId), userLiked = like == null });
            });
            api.MapGet("followers", IResult (HttpContext c) =>
            {
                if (!store.Users.TryGetValue(G(Q(c, "personId")), out var p))
                {
                    return Results.NotFound();
                }
                var followers = store.Follows.Where(f => f.Followee == p.UserId).Select((f, i) => store.Follower(f, i + 1)).ToList();
                var following = store.Follows.Where(f => f.Follower == p.UserId).Select((f, i) => store.Following(f, i + 1)).ToList();
                return Results.Ok(new
                {
                    userInfo = store.Info(p), followers = followers.Where(f => !f.Pending).ToList(), following, pendingFollowers = followers.Where(f => f.Pending).ToList(),
                    mutualFollowing = following.Where(f => followers.Any(x => x.UserID == f.UserID && !x.Pending)).ToList()
                });
            });
            api.MapPost("togglefollow", (HttpContext c, Body b) =>
            {
                var me = Me(c);
                var f = store.FindFollow(me.UserId, b.FollowId);
                if (b.Unfollow)
                {
                    store.Follows.Remove(f);
                }
                else if (f == null && b.FollowId != me.UserId && store.Users.TryGetValue(b.FollowId, out var u))
                {
                    store.Follows.Add(new Follow { Follower = me.UserId, Followee = u.UserId, Pending = u.Private });
                }
                return Results.Ok(new { followingCount = store.Follows.Count(x => x.Follower == me.UserId && !x.Pending) });
            });
            api.MapPost("follower", (HttpContext c, Body b) =>
            {
                var f = store.FindFollow(b.FollowerId, Me(c).UserId);
                if (f != null)
                {
                    (f.Notify, f.PostScore, f.Muted) = (b.Notify, b.PostScore, b.Delete);
                }
                return Results.Ok(new { success = f != null });
            });
            api.MapPost("followerapprove", (HttpContext c, Body b) =>
            {
                var f = store.FindFollow(b.FollowerId, Me(c).UserId);
                if (f != null)
                {
                    f.Pending = false;
                }
                return Results.Ok(new { success = f != null });
            });
            api.MapGet("friends/find", (HttpContext c) =>
            {
                var me = Me(c);
                var found = store.Users.Values.Where(u => u != me && !u.Hidden && Has(u.FirstName + " " + u.LastName, Q(c, "name"))).OrderBy(u => u.LastName).ThenBy(u => u.FirstName).ToList();
                return Page(found.Select(u => store.Friend(me, u, found.Count)).ToList(), c);
            });
            api.MapGet("friends/suggest", (HttpContext c) =>
            {
                var me = Me(c);
                var found = store.Users.Values.Where(u => u != me && !u.Hidden && !string.IsNullOrEmpty(me.CountryCode) && u.CountryCode == me.CountryCode && store.FindFollow(me.UserId, u.UserId) == null)
                    .OrderByDescending(u => u.RegionCode == me.RegionCode).ThenByDescending(u => u.LastVisitedDate).Take(20).ToList();
                return Results.Ok(found.Select(u => store.Friend(me, u, found.Count)).ToList());
            });

            // Gear
            api.MapGet("equipment/search", (HttpContext c) =>
            {
                string type = Q(c, "equipmentType"), business = Q(c, "businessId");
                var found = store.Equipment.Where(e => Has(e.BusinessName + " " + e.EquipmentName, Q(c, "phrase")) && (type == "" || e.EquipmentTypeCode == type)
                    && (G(business) == Guid.Empty || e.BusinessId == G(business))).ToList();
                found.ForEach(e => e.RecordCount = found.Count);
                return Page(found, c);
            });
            api.MapGet("equipment/statistics", (HttpContext c) => Results.Ok(new
            {
                statistics = new[] { "Drive", "Approach" }.Select(t => store.ClubStats(G(Q(c, "personId")), I(Q(c, "eqIndex"), 0), t)).Where(s => s.HoleCount > 0).ToList()
            }));
            api.MapPost("equipment", (HttpContext c, List<SelectedEquipmentItem> items) => Results.Ok(store.UpdateBag(Me(c), items)));
            api.MapGet("list", (HttpContext c) => Results.Ok(store.Manufacturers.Where(m => Q(c, "type") == "manufacturers").Select(m => new { name = m.Name, value = m.BusinessId.ToString() }).ToList()));

            // Statistics
            api.MapGet("analysis", (HttpContext c) =>
            {
                var course = G(Q(c, "courseId"));
                var period = Q(c, "period");
                var since = period switch
                {
                    "last_month" => DateTime.Now.AddMonths(-1), "last_3_months" => DateTime.Now.AddMonths(-3), "last_6_months" => DateTime.Now.AddMonths(-6),
                    "last_year" => DateTime.Now.AddYears(-1), "last_5_years" => DateTime.Now.AddYears(-5), _ => DateTime.MinValue
                };
                var rounds = store.RoundsOf(G(Q(c, "personId"))).Reverse().Where(r => (course == Guid.Empty || r.CourseId == course) && r.RoundDate >= since)
                    .Take(period == "last_10" ? 10 : period == "last_20" ? 20 : int.MaxValue).ToList();
                var totals = new List<ScoringTotals> { store.Totals("All", rounds) };
                totals.AddRange(rounds.GroupBy(r => r.RoundDate.ToString("MMM yyyy", CultureInfo.InvariantCulture)).Select(g => store.Totals(g.Key, g)));
                return Results.Ok(new
                {
                    report = Q(c, "report"), courseId = course, period, roundResults = None, scoreResults = None, scoreTotals = totals, simpleStatTotals = None,
                    fullStatTotals = None, scoringRecords = (object)null, equipment = None, clubPerformance = None, scoreByHoleTotals = None
                });
            });
            api.MapGet("analysis/played", (HttpContext c) => Results.Ok(store.RoundsOf(G(Q(c, "personId"))).GroupBy(r => r.CourseId)
                .Select(g => new { name = g.Last().CourseName, value = g.Key.ToString() }).OrderBy(x => x.name).ToList()));
            api.MapGet("handicap", IResult (HttpContext c) =>
            {
                if (!store.Users.TryGetValue(G(Q(c, "personId")), out var u))
                {
                    return Results.NotFound();
                }
                var info = store.Info(u);
                return Results.Ok(new { handicapIndex = info.Handicap, handicapOverride = info.HandicapOverride, handicapMode = info.HandicapMode, handicapItems = store.HandicapItems(u.UserId, out _) });
            });

            // Plain pages, and the sign-in provider's stand-in: it signs in that provider's one account and redirects to the app's callback.
            foreach (var (page, text) in new[] { ("Privacy", "Accounts, rounds and photos are kept in memory only and are gone when this service stops."),
                ("Terms", "This is a local test service. Use it at your own risk."), ("ForgotPassword", "Passwords cannot be reset on this local test service; register a new account.") })
            {
                app.MapGet("Home/" + page, () => Results.Content($"<!DOCTYPE html><html><body><h1>{page}</h1><p>{text}</p></body></html>", "text/html"));
            }
            foreach (var provider in new[] { "Google", "Apple" })
            {
                app.MapGet("Home/" + provider + "MobileAuth", () =>
                {
                    var u = store.Provider(provider, out var created);
                    return Results.Redirect(store.AuthCallback + "?newUser=" + created + "&session=" + store.NewSession(u));
                });
            }

            // Images: uploaded portraits by key, a blank PNG for stock images and missing keys; photos by id.
            app.MapGet(portraitPath + "{**path}", (string path) => Results.File(store.Portraits.GetValueOrDefault(path.Split('/').Last()) ?? store.BlankPng, "image/png"));
            app.MapGet(photoPath + "{size}/{id}.jpg", IResult (string size, Guid id) => store.Photos.TryGetValue(id, out var b) ? Results.File(b, "image/jpeg") : Results.NotFound());
        }
    }
}
