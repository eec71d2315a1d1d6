/*
 * Static helpers shared by the app's pages: device location and permission lookups, color and
 * stock-image selection, handicap math, SQLite reads and writes of the current user, current score
 * and stored courses, and Microcharts donut charts for scoring and putting statistics. The class
 * holds no state of its own; it reads App.DB_PATH, App.CurrentTheme and App.IdealWidth/IdealHeight
 * on each call. Each database helper opens its own short-lived SQLiteConnection and calls
 * CreateTable before reading or writing, so none of them depends on another having run first. The
 * chart builders turn hole counts into percentages through FormatStat, and GetChartFontSize, built
 * on GetScaleFactor, supplies a label size a caller can pass to them.
 */
using Microcharts;
using Newtonsoft.Json;
using SkiaSharp;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ZaldeTra.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using MonkeyCache.FileStore;
using Xamarin.Forms.Internals;
using System.Diagnostics.Contracts;
using FFImageLoading.Work;

namespace ZaldeTra.Components
{
    public enum CourseSearchState
    {
        /// <summary>
        /// Each member has an explicit integer value, so its number does not shift if members are
        /// reordered.
        /// </summary>
        Stored = 0,
        Name = 1,
        Location = 2
    }

    public class Utilities
    {
        /// <summary>
        /// Hex color string in the same "#RRGGBB" form that the color helpers below return.
        /// </summary>
        public const string LIKE_COLOR = "#F4A721";

        /// <summary>
        /// Returns the cached last-known fix when the platform has one, which avoids waiting for a
        /// new reading; only when that is null does it request a fresh medium-accuracy fix. Any
        /// exception from either call is swallowed and the method returns null, so callers must
        /// handle a null Location as well as a null from a device with no fix.
        /// </summary>
        public static async Task<Location> GetLocation()
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location == null)
                {
                    location = await Geolocation.GetLocationAsync(
                        new GeolocationRequest(GeolocationAccuracy.Medium));
                }

                return location;
            }
            catch
            {

            }

            return default;
        }

        public static async Task<GpsStatus> GetCurrentGpsStatus()
        {
            // LocationAlways is checked first, so a device granting both permissions reports
            // Always; if neither is granted the result is Disabled.
            if (await Permissions.CheckStatusAsync<Permissions.LocationAlways>() == PermissionStatus.Granted)
            {
                return GpsStatus.Always;
            }
            else if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
            {
                return GpsStatus.WhenInUse;
            }
            else
            {
                return GpsStatus.Disabled;
            }
        }

        /// <summary>
        /// Returns (numerator / denominator) * factor formatted with the given .NET format string,
        /// or "-" when the denominator is zero so nothing is divided by zero. With format "#0.0%"
        /// the formatter itself multiplies by 100, which is why callers pass factor 1 for percent
        /// labels: 3 birdies over 18 holes gives 0.1667, shown as "16.7%".
        /// </summary>
        public static string FormatStat(double numerator, double denominator, double factor, string format)
        {
            if (denominator == 0)
            {
                return "-";
            }
            else
            {
                return ((numerator / denominator) * factor).ToString(format);
            }
        }

        /// <summary>
        /// Numeric twin of the string overload, used for chart slice sizes: a zero denominator
        /// yields 0 rather than "-". Callers pass factor 100 here, so 3 over 18 holes gives 16.67f.
        /// </summary>
        public static float FormatStat(double numerator, double denominator, double factor)
        {
            if (denominator == 0)
            {
                return 0;
            }
            else
            {
                return (float)((numerator / denominator) * factor);
            }
        }

        public static string GetBackgroundColor(string colorCode)
        {
            // Maps the two-letter codes produced by GetColorCodeFromName to hex background colors;
            // any other code, including the "WH" fallback and null, falls to the default
            // "#C1C1C1".
            switch (colorCode)
            {
                case "BK":
                    return "#222222";
                case "BL":
                    return "#0059A9";
                case "BZ":
                    return "#D6B5A5";
                case "BR":
                    return "#A52A2A";
                case "BU":
                    return "#800020";
                case "CU":
                    return "#B87333";
                case "CR":
                    return "#FFFDD0";
                case "GD":
                    return "#D4AF37";
                case "GR":
                    return "#008000";
                case "GY":
                    return "#F1F1F1";
                case "JD":
                    return "#ADFF2F";
                case "MR":
                    return "#800000";
                case "OR":
                    return "#FFA500";
                case "PL":
                    return "#DDA0DD";
                case "RD":
                    return "#FF0000";
                case "SL":
                    return "#ABBEC5";
                case "TL":
                    return "#008080";
                case "YE":
                    return "#FFFF00";
                default:
                    return "#C1C1C1";
            }
        }

        public static string GetColorCodeFromName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The name is lowercased and trimmed, and each test below is a substring match, so
                // "Dark Green" yields "GR". Tests run in order and the first hit wins: "blue
                // green" returns "BL" because blue is tested before green, and "reddish brown"
                // returns "BR" because brown is tested before red.
                string value = name.ToLower().Trim();

                if (value.Contains("black"))
                {
                    return "BK";
                }

                if (value.Contains("blue"))
                {
                    return "BL";
                }

                if (value.Contains("bronze"))
                {
                    return "BZ";
                }

                if (value.Contains("brown"))
                {
                    return "BR";
                }

                if (value.Contains("burgundy"))
                {
                    return "BU";
                }

                if (value.Contains("copper"))
                {
                    return "CU";
                }

                if (value.Contains("cream"))
                {
                    return "CR";
                }

                if (value.Contains("gold"))
                {
                    return "GD";
                }

                if (value.Contains("green"))
                {
                    return "GR";
                }

                if (value.Contains("gray") || value.Contains("grey"))
                {
                    return "GY";
                }

                if (value.Contains("jade"))
                {
                    return "JD";
                }

                if (value.Contains("maroon"))
                {
                    return "MR";
                }

                if (value.Contains("orange"))
                {
                    return "OR";
                }

                if (value.Contains("plum") || value.Contains("purple"))
                {
                    return "PL";
                }

                if (value.Contains("red"))
                {
                    return "RD";
                }

                if (value.Contains("silver"))
                {
                    return "SL";
                }

                if (value.Contains("teal"))
                {
                    return "TL";
                }

                if (value.Contains("yellow"))
                {
                    return "YE";
                }

            }

            // "WH" has no case in GetBackgroundColor or GetTextColor, so an unmatched, empty or
            // null name ends up with the default gray background and dark text.
            return "WH"; // unknown color, return default
        }

        public static string GetTextColor(string colorCode)
        {
            // Codes listed here get white text; every other code, including unknown ones, gets
            // "#222222".
            switch (colorCode)
            {
                case "BK":
                case "BL":
                case "BR":
                case "BU":
                case "GR":
                case "RD":
                case "MR":
                    return "#FFFFFF";
                default:
                    return "#222222";
            }
        }

        public static string GetScoreBackgroundColor(int? score, int? par)
        {
            // A null or zero score means nothing has been entered, so the first case gives a
            // neutral color that depends on the app theme. The other cases compare the score with
            // par, a null par counting as 0. With par 4: a score of 2 or lower gives the first
            // color, 3 the second, 4 the third, 5 the fourth, 6 the fifth, and 7 or more falls to
            // the default "#FF0000". Case order matters, since the first guard that matches wins.
            switch (score ?? 0)
            {
                case 0:
                    if (App.CurrentTheme == OSAppTheme.Dark) return "#3A3A3A";
                    return "#F7F7F7";
                case int n when n <= ((par ?? 0) - 2):
                    return "#1C6397";
                case int n when n == ((par ?? 0) - 1):
                    return "#99D8E7";
                case int n when n == (par ?? 0):
                    return "#D8D8D8";
                case int n when n == ((par ?? 0) + 1):
                    return "#F9C877";
                case int n when n == ((par ?? 0) + 2):
                    return "#FC8341";
                default:
                    return "#FF0000";
            }
        }

        public static string GetScoreTextColor(int? score, int? par)
        {
            // Only an unentered score (theme-dependent) and the two-or-more-under-par bucket
            // differ from the default black text; with par 5, a score of 3 returns white.
            switch (score ?? 0)
            {
                case 0:
                    if (App.CurrentTheme == OSAppTheme.Dark) return "#FFFFFF";
                    return "#000000";
                case int n when n <= ((par ?? 0) - 2):
                    return "#ffffff";
                default:
                    return "#000000";
            }
        }

        public static string Get_StockImage(string DisplayType, string EntityTypeCode = "", string SubTypeCode = "")
        {
            // The path starts as the course image and is only replaced for a recognised entity
            // code, so an empty or unknown EntityTypeCode returns
            // "Stock/{DisplayType}/StockCourse.png".
            string imageString = $"Stock/{DisplayType}/{"StockCourse.png"}";

            if (!string.IsNullOrEmpty(EntityTypeCode))
            {
                switch (EntityTypeCode)
                {
                    // "PR" and "US" pick images the same way: "FE" selects the female user image,
                    // and any other sub-type, including empty, selects the male one.
                    case "PR":
                        switch (SubTypeCode)
                        {
                            case "FE":
                                imageString = $"Stock/{DisplayType}/{"StockUserFE.png"}";
                                break;
                            default:
                                // male
                                imageString = $"Stock/{DisplayType}/{"StockUserMA.png"}";
                                break;
                        }

                        break;

                    case "US":
                        switch (SubTypeCode)
                        {
                            case "FE":
                                imageString = $"Stock/{DisplayType}/{"StockUserFE.png"}";
                                break;
                            default:
                                // male
                                imageString = $"Stock/{DisplayType}/{"StockUserMA.png"}";
                                break;
                        }
                        break;

                    // Club sub-types map to their own images, and any unlisted sub-type falls back
                    // to the irons image; for example ("Thumb", "EQ", "PT") returns
                    // "Stock/Thumb/StockPutter.png".
                    case "EQ":
                        switch (SubTypeCode)
                        {
                            case "DR": // driver
                                imageString = $"Stock/{DisplayType}/{"StockDriver.png"}";
                                break;
                            case "FW": // fairway
                                imageString = $"Stock/{DisplayType}/{"StockFairway.png"}";
                                break;
                            case "HB": // Hybrids
                                imageString = $"Stock/{DisplayType}/{"StockHybrid.png"}";
                                break;
                            case "IR": // Iron
                                imageString = $"Stock/{DisplayType}/{"StockIrons.png"}";
                                break;
                            case "PT": // Putter
                                imageString = $"Stock/{DisplayType}/{"StockPutter.png"}";
                                break;
                            case "WG": // Wedge
                                imageString = $"Stock/{DisplayType}/{"StockWedge.png"}";
                                break;
                            default:
                                imageString = $"Stock/{DisplayType}/{"StockIrons.png"}";
                                break;
                        }
                        break;
                }
            }

            return imageString;
        }

        public static string GetClubText(List<SelectedEquipmentItem> equipment, int eqIndex)
        {
            // Returns an empty string when the list is null or no item has the requested EqIndex;
            // when several items share the index, the first one in list order is used.
            string clubText = "";

            if (equipment != null)
            {
                var eq = equipment.FirstOrDefault(e => e.EqIndex == eqIndex);

                if (eq != null)
                {
                    clubText = eq.ShortDescription;
                }
            }

            return clubText;
        }


        public static UserDetail GetUserDetail()
        {
            // CreateTable is called before the lookup so the query does not fail on a fresh
            // database without the table. The user is stored as JSON in a single row whose primary
            // key is "current_user"; null is returned when that row is missing or its JSON
            // deserializes to null.
            using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.CreateTable<UserDBRecord>();

                UserDBRecord current = conn.Find<UserDBRecord>("current_user");

                if (current != null)
                {
                    var userDetail = JsonConvert.DeserializeObject<UserDetail>(current.UserDetail);

                    if (userDetail != null)
                    {
                        return userDetail;
                    }
                }
            }

            return null;
        }

        public static ScoreDBRecord GetCurrentScore()
        {
            // Looks up the single row keyed "current_score"; Find returns null when it does not
            // exist, so callers get null for no score in progress.
            using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.CreateTable<ScoreDBRecord>();
                return conn.Find<ScoreDBRecord>("current_score");
            }
        }


        public static string LocationString(string Country, string Region, string City)
        {
            StringBuilder strResult = new StringBuilder();

            // For a country in the listed set with all three parts present, the result is "City,
            // Region", e.g. "Dayton, Ohio"; for any other country it is "City, Country". If the
            // city is missing it becomes "Region, Country", and if the region is missing as well
            // only the country is returned. Without a country the result is "", even when a city
            // and region are given.
            if (!string.IsNullOrEmpty(City) && !string.IsNullOrEmpty(Region) && !string.IsNullOrEmpty(Country))
            {
                if (Country == "United States" || Country == "Canada" || Country == "Australia")
                { strResult.Append(City + ", " + Region); }
                else { strResult.Append(City + ", " + Country); }
            }
            else if (!string.IsNullOrEmpty(Region) && !string.IsNullOrEmpty(Country))
            {
                strResult.Append(Region + ", " + Country);
            }
            else if (!string.IsNullOrEmpty(Country))
            {
                strResult.Append(Country);
            }

            if (strResult.Length > 0) return strResult.ToString();
            return "";
        }


        public static bool RemoveStoredCourse(string courseId)
        {
            // Deletes the course row, then the stencil-image row and the MonkeyCache entry for
            // each hole key "{courseId}_1" through "{courseId}_18". Hole numbers are fixed at 1 to
            // 18 whatever the course actually has. The method returns true in every case that does
            // not throw, whether or not any row existed.
            using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
            {
                conn.CreateTable<CourseDBRecord>();
                conn.Delete<CourseDBRecord>(courseId);

                conn.CreateTable<CourseStencilImageInfo>();
                List<string> cachedKeys = new List<string>();
                for (int i = 1; i <= 18; i++)
                {
                    string Key = $"{courseId}_{i}";
                    conn.Delete<CourseStencilImageInfo>(Key);

                    // Only keys that exist in the barrel are collected, and they are removed in
                    // one Empty call after the loop.
                    if (Barrel.Current.Exists(Key))
                    {
                        cachedKeys.Add(Key);
                    }
                }

                if (cachedKeys.Count > 0)
                {
                    Barrel.Current.Empty(cachedKeys.ToArray());
                }
            }

            return true;
        }

        public static async Task<CourseDetail> DownloadCourseToDevice(Guid sessionToken, Guid courseId)
        {
            // Fetches the course from the API and, if found, saves it as a CourseDBRecord that
            // copies a few summary fields for listing and keeps the whole response as JSON in
            // CourseDetail. NeedsUpdate is cleared and LastModifyDate takes the map change date
            // from the response. A null API result skips the database and returns null, and
            // exceptions from the API or SQLite propagate to the caller.
            var courseInfo = await ApiClient.GetCourseAsync(sessionToken, courseId);

            if (courseInfo != null)
            {
                var courseToInsert = new CourseDBRecord
                {
                    CourseID = courseInfo.CourseId.ToString(),
                    CourseName = courseInfo.Information.CourseName,
                    RegionCode = courseInfo.Information.RegionCode,
                    RegionName = courseInfo.Information.RegionName,
                    City = courseInfo.Information.City,
                    MapLatitude = courseInfo.Information.MapLatitude,
                    MapLongitude = courseInfo.Information.MapLongitude,
                    Phone = courseInfo.Information.Phone,
                    PortraitKey = courseInfo.Information.PortraitKey,
                    CourseDetail = JsonConvert.SerializeObject(courseInfo),
                    LastModifyDate = courseInfo.CourseMapChangeDate,
                    NeedsUpdate = false
                };

                using (SQLiteConnection conn = new SQLiteConnection(App.DB_PATH))
                {
                    conn.CreateTable<CourseDBRecord>();
                    // InsertOrReplace overwrites any earlier copy with the same CourseID; the
                    // downloaded course is returned only when at least one row was written,
                    // otherwise null.
                    if (conn.InsertOrReplace(courseToInsert) > 0)
                    {
                        return courseInfo;
                    }
                }
            }

            return null;
        }

        public static int Calculate_CourseHandicap(double? handicap, ScoreInformation scoreInfo)
        {
            // Starts from the handicap index rounded by Convert.ToInt32 (nearest integer, ties to
            // even), or 0 when there is none. That value is returned unchanged unless the rating
            // and slope are both present and positive, a handicap is given and the round is
            // handicap-eligible. scoreInfo and its Scores list are read without null checks, so
            // both must be non-null.
            int Answer = 0;
            if (handicap.HasValue)
            {
                Answer = Convert.ToInt32(handicap);
            }
            if (scoreInfo.CourseRating != null)
            {
                if (scoreInfo.CourseRating > 0)
                {
                    if (scoreInfo.Slope != null)
                    {
                        if (scoreInfo.Slope > 0)
                        {
                            // Par is summed over the holes in Scores, counting a null par as 0, so
                            // the rating-minus-par term reflects only the holes recorded in this
                            // score.
                            var parTotal = scoreInfo.Scores.Sum(s => s.Par ?? 0);
                            if ((handicap != null) && scoreInfo.HandicapEligible)
                            {
                                // For the three nine-hole type codes the index is halved first.
                                // Example: index 10.4, slope 130, rating 35.5, par 36 gives 5.2 *
                                // 130 / 113 = 5.98 plus -0.5 = 5.48, which rounds to 5.
                                if (scoreInfo.HoleTypeCode =="9O" || scoreInfo.HoleTypeCode =="F9" || scoreInfo.HoleTypeCode == "B9")
                                {
                                    double CommonPortion = ((handicap.Value / 2) * Convert.ToDouble(scoreInfo.Slope) / 113.0);
                                    double? DeltaPortion = scoreInfo.CourseRating - parTotal;
                                    Answer = Convert.ToInt32(CommonPortion + DeltaPortion);
                                }
                                else
                                {
                                    // Full-round case. Example: index 10.4, slope 130, rating
                                    // 72.1, par 72 gives 10.4 * 130 / 113 = 11.96 plus 0.1 =
                                    // 12.06, which rounds to 12.
                                    double CommonPortion = (handicap.Value * Convert.ToDouble(scoreInfo.Slope) / 113.0);
                                    double? DeltaPortion = scoreInfo.CourseRating - parTotal;
                                    Answer = Convert.ToInt32(CommonPortion + DeltaPortion);
                                }
                            }
                        }
                    }
                }
            }

            return Answer;
        }

        public static DonutChart GetScoringBreakdownChart(float? score, string scoreLabel, float minValue, int eagles, int birdies, int pars, int bogeys, int doubleBogeys, int others, int notRecorded, int holes, int labelTextSize)
        {
            SKColor backgroundColor;
            SKColor fontColor;

            // The dark theme gets light text on black, and any other theme gets dark text on
            // white; the same pair is used by the putting chart.
            if (App.CurrentTheme == OSAppTheme.Dark)
            {
                fontColor = SKColor.Parse("#FAFAFA");
                backgroundColor = SKColor.Parse("#000000");
            }
            else
            {
                fontColor = SKColor.Parse("#222222");
                backgroundColor = SKColor.Parse("#FFFFFF");
            }

            var chart = new DonutChart
            {
                BackgroundColor = backgroundColor,
                LabelMode = LabelMode.RightOnly,
                LabelTextSize = labelTextSize,

                DrawLabelsOnGraph = true,
                MinimumLabelOnGraphValue = minValue
            };

            // The hole text is only set when a score is given. Its value label projects the score
            // to 18 holes: 45 strokes over 9 holes shows "90.0", and a hole count of 0 shows "-".
            if (score != null)
            {
                chart.HoleText = new ChartEntry((float)score)
                {
                    Label = scoreLabel,
                    ValueLabel = Utilities.FormatStat((double)score, holes, 18.0, "#0.0"),
                    Color = fontColor,
                    ValueLabelColor = fontColor
                };
            }

            // Each slice's size is its share of holes as a percentage from the float FormatStat,
            // and its label is the same share formatted by the string overload. Eagles and birdies
            // are combined into one slice. Each fill color repeats the value label's RGB digits
            // behind a leading alpha byte, so the slice is drawn partly transparent.
            var entries = new List<ChartEntry>
            {
                    new ChartEntry(Utilities.FormatStat(eagles + birdies, holes, 100))
                    {
                        Label = ZaldeTra.Resources.Language.eagles_birdies,
                        TextColor = fontColor,
                        ValueLabel = Utilities.FormatStat(eagles + birdies, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#8099D8E7"),
                        ValueLabelColor = SKColor.Parse("#99D8E7")
                    },
                    new ChartEntry(Utilities.FormatStat(pars, holes, 100))
                    {
                        Label = ZaldeTra.Resources.Language.pars,
                        TextColor = fontColor,
                        ValueLabel =  Utilities.FormatStat(pars, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#80A8A8A8"),
                        ValueLabelColor = SKColor.Parse("#A8A8A8")
                    },
                    new ChartEntry(Utilities.FormatStat(bogeys, holes, 100))
                    {
                        Label = ZaldeTra.Resources.Language.bogeys,
                        TextColor = fontColor,
                        ValueLabel =  Utilities.FormatStat(bogeys, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#80F9C877"),
                        ValueLabelColor = SKColor.Parse("#F9C877")
                    },
                    new ChartEntry(Utilities.FormatStat(doubleBogeys, holes, 100))
                    {
                        Label = ZaldeTra.Resources.Language.double_bogeys,
                        TextColor = fontColor,
                        ValueLabel =  Utilities.FormatStat(doubleBogeys, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#80FC8341"),
                        ValueLabelColor = SKColor.Parse("#FC8341")
                    },
                    new ChartEntry(Utilities.FormatStat(others, holes, 100))
                    {
                        Label = ZaldeTra.Resources.Language.others,
                        TextColor = fontColor,
                        ValueLabel =  Utilities.FormatStat(others, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#80FF0000"),
                        ValueLabelColor = SKColor.Parse("#FF0000")
                    }
            };

            // The not-recorded slice is added only when some holes lack a score, and its label
            // also shows the count: 2 of 18 holes gives "11.1% (2)".
            if (notRecorded > 0)
            {
                entries.Add(new ChartEntry(Utilities.FormatStat(notRecorded, holes, 100))
                {
                    Label = ZaldeTra.Resources.Language.not_recorded,
                    TextColor = fontColor,
                    ValueLabel = Utilities.FormatStat(notRecorded, holes, 1, "#0.0%") + " (" + notRecorded.ToString() + ")",
                    Color = SKColor.Parse("#7F0000"),
                    ValueLabelColor = SKColor.Parse("#7F0000")
                });
            }

            chart.Entries = entries;

            return chart;
        }

        public static DonutChart GetPuttingBreakdownChart(float putts, string puttsLabel, float minValue, int lessThan2, int equal2, int greaterThan2, int holes, int labelTextSize)
        {
            SKColor backgroundColor;
            SKColor fontColor;

            if (App.CurrentTheme == OSAppTheme.Dark)
            {
                fontColor = SKColor.Parse("#FAFAFA");
                backgroundColor = SKColor.Parse("#000000");
            }
            else
            {
                fontColor = SKColor.Parse("#222222");
                backgroundColor = SKColor.Parse("#FFFFFF");
            }

            // Unlike the scoring chart, the putting total is always shown in the hole; its label
            // is the average per hole to two decimals, e.g. 30 putts over 18 holes shows "1.67".
            var chart = new DonutChart
            {
                BackgroundColor = backgroundColor,
                LabelMode = LabelMode.RightOnly,
                LabelTextSize = labelTextSize,

                DrawLabelsOnGraph = true,
                MinimumLabelOnGraphValue = minValue,

                HoleText = new ChartEntry(putts)
                {
                    Label = puttsLabel,
                    ValueLabel = Utilities.FormatStat(putts, holes, 1, "#0.00"),
                    Color = fontColor,
                    ValueLabelColor = fontColor
                }
            };

            // The three slices split holes into fewer than two putts, exactly two, and more than
            // two; each slice is its percentage of the hole count, and all are 0 when the count is
            // 0.
            var entries = new List<ChartEntry>
            {
                    new ChartEntry(Utilities.FormatStat(lessThan2, holes, 100))
                    {
                        Label = ZaldeTra.Resources.Language.less_2_putts,
                        TextColor = fontColor,
                        ValueLabel = Utilities.FormatStat(lessThan2, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#8099D8E7"),
                        ValueLabelColor = SKColor.Parse("#99D8E7")
                    },
                    new ChartEntry(Utilities.FormatStat(equal2, holes,100))
                    {
                        Label = ZaldeTra.Resources.Language._2_putts,
                        TextColor = fontColor,
                        ValueLabel = Utilities.FormatStat(equal2, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#80A8A8A8"),
                        ValueLabelColor = SKColor.Parse("#A8A8A8")
                    },
                    new ChartEntry(Utilities.FormatStat(greaterThan2, holes, 100))
                    {
                        Label = ZaldeTra.Resources.Language._2_plus_putts,
                        TextColor = fontColor,
                        ValueLabel = Utilities.FormatStat(greaterThan2, holes, 1, "#0.0%"),
                        Color = SKColor.Parse("#80FF0000"),
                        ValueLabelColor = SKColor.Parse("#FF0000")
                    }
            };

            chart.Entries = entries;

            return chart;
        }


        public static string FormatHandicapValue(string value)
        {
            // Empty input and input ending in a decimal separator are returned as typed, so a
            // value still being entered such as "12." is not reformatted to "12".
            if (string.IsNullOrEmpty(value) || value.EndsWith(".") || value.EndsWith(","))
                return value;

            try
            {

                // Parsing and ToString both use the current culture. A side effect is that the
                // text is normalised: "12.30" comes back as "12.3" and "60" as "54". Text that
                // fails to parse is caught and returned unchanged.
                double handicapIndex = Double.Parse(value, System.Globalization.CultureInfo.CurrentCulture);

                //If the handicap index exceeds 54, display and use a value of 54.0.
                if (handicapIndex > 54.0)
                    handicapIndex = 54.0;

                return handicapIndex.ToString();

            }
            catch
            {

            }

            return value;
        }


        public static float GetScaleFactor()
        {
            // Takes the smaller of the width and height ratios between the main display and App's
            // ideal size, so the result fits both dimensions. For example, if the display is 1080
            // by 2340 and the ideal is 1080 by 1920, the ratios are 1.0 and 1.22, and 1.0 is
            // returned.
            float scaleFactor = Math.Min(Convert.ToSingle(DeviceDisplay.MainDisplayInfo.Width / App.IdealWidth), Convert.ToSingle(DeviceDisplay.MainDisplayInfo.Height / App.IdealHeight));

            Console.WriteLine($"Scale Factor: {scaleFactor}");

            return scaleFactor;
        }

        /// <summary>
        /// Calculates the font size we should use based on the screen scale factor
        /// </summary>
        /// <returns>Font size to use in the charts</returns>
        public static int GetChartFontSize()
        {
            int chartFontSize = 42;
            float scaleFactor = Utilities.GetScaleFactor();

            // A scale factor below 0.5 gives 21, one below 0.75 gives 36, and anything else keeps
            // 42; for example, 0.6 gives 36.
            if (scaleFactor < 0.5)
                chartFontSize = 21;
            else if (scaleFactor < 0.75)
                chartFontSize = 36;

            return chartFontSize;
        }

    }
}
