/*
 * Turns one ScoreDetail into a two-part scorecard grid. PopulateFromScoreDetail sets the title
 * and, based on the round's hole-type code, builds a front table for hole orders 1 to 9 and a back
 * table for orders 10 to 18, each a list of ScoreTableRow. The play-type code, the user's ShowStat
 * switches and which extra player names are filled in decide which rows each table gets.
 * CreateTableRow builds one row from a row key: a title cell, one cell per hole placed by
 * reflection into Hole1 to Hole9, a nine-hole subtotal and a whole-round total.
 * FormatCourseHandicapForDisplay and GetHandicapStrokes supply the handicap text and per-hole
 * stroke marks for score rows.
 */
using ZaldeTra.Components;
using ZaldeTra.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeTra.Models
{
    /// <summary>
    /// Holds scorecard data for display. PopulateFromScoreDetail must run before the tables are
    /// read, because FrontNine and BackNine start as null and both Enabled flags start false.
    /// </summary>
    public class ViewScorecardModel
    {
        /// <summary>
        /// Fixed hex colours for the index row's title, hole cells, subtotal and total. These make
        /// that row look the same on every course, unlike the par row, which takes its colours from
        /// the course ColorCode.
        /// </summary>
        public const string SCORECARD_TEXT_COLOR = "#3A3A3A";
        public const string SCORECARD_BACKGROUND_COLOR = "#F7F7F7";

        public String Title { get; set; }

        /// <summary>
        /// Holds rows for hole orders 1 to 9 and 10 to 18. Each list is replaced, not appended to,
        /// on every populate call that builds it. A list stays null if the hole-type code never
        /// selects it.
        /// </summary>
        public List<ScoreTableRow> FrontNine { get; set; }
        public List<ScoreTableRow> BackNine { get; set; }

        /// <summary>
        /// Each flag is set to true when its matching list is built; nothing in this class sets it
        /// back to false.
        /// </summary>
        public Boolean FrontNineEnabled { get; set; }
        public Boolean BackNineEnabled { get; set; }

        /// <summary>
        /// Reads ScoreInfo and UserInfo from the detail, so both must be non-null, as must
        /// ScoreInfo.Scores, which CreateTableRow queries. The two tables are built by identical
        /// row sequences that differ only in the hole range passed down.
        /// </summary>
        public void PopulateFromScoreDetail(ScoreDetail scoreDetail)
        {
            // Course name, a spaced hyphen, then the round date as day, abbreviated month and
            // four-digit year; the month text follows the current culture's date names.
            Title = scoreDetail.ScoreInfo.CourseName + " - " + scoreDetail.ScoreInfo.RoundDate.ToString("dd MMM yyyy");

            // Codes 18, 18R, 9T, F9, B9 and 9O all get a front table, but only the first three
            // also get a back table below, so the other three show a single table. Any other code,
            // including null, builds neither. The front table is keyed on HoleOrder 1 to 9, so any
            // round whose entries carry those orders fills it whatever their HoleNumber.
            if (scoreDetail.ScoreInfo.HoleTypeCode == "18" || scoreDetail.ScoreInfo.HoleTypeCode == "18R" || scoreDetail.ScoreInfo.HoleTypeCode == "9T" || scoreDetail.ScoreInfo.HoleTypeCode == "F9" || scoreDetail.ScoreInfo.HoleTypeCode == "B9"  || scoreDetail.ScoreInfo.HoleTypeCode == "9O")
            {
                FrontNineEnabled = true;

                // A fresh list drops the rows from any earlier populate call.
                FrontNine = new List<ScoreTableRow>();

                // Hole and par rows always come first; the order of these Add calls fixes the row
                // order in the list.
                FrontNine.Add(CreateTableRow(scoreDetail, "hole", 1, 9));
                FrontNine.Add(CreateTableRow(scoreDetail, "par", 1, 9));
                // Only ST adds a score row and only MP adds a match row. Any other play-type code
                // gets neither, and the stableford row below also needs ST.
                if (scoreDetail.ScoreInfo.PlayTypeCode == "ST")
                {
                    FrontNine.Add(CreateTableRow(scoreDetail, "score", 1, 9));
                }
                else if (scoreDetail.ScoreInfo.PlayTypeCode == "MP")
                {
                    FrontNine.Add(CreateTableRow(scoreDetail, "match", 1, 9));
                }
                // Each optional stat row is added only when the user's matching ShowStat flag is
                // true.
                if (scoreDetail.UserInfo.ShowStatPutts) { FrontNine.Add(CreateTableRow(scoreDetail, "putts", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatFairways) { FrontNine.Add(CreateTableRow(scoreDetail, "fairway", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatGIR) { FrontNine.Add(CreateTableRow(scoreDetail, "gir", 1, 9)); }
                // The index row is added for every round that gets this table, between the green
                // and driving stats.
                FrontNine.Add(CreateTableRow(scoreDetail, "index", 1, 9));
                if (scoreDetail.UserInfo.ShowStatDriveDistance) { FrontNine.Add(CreateTableRow(scoreDetail, "drive_dist", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatDriveClub) { FrontNine.Add(CreateTableRow(scoreDetail, "drive_club", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatApproachClub) { FrontNine.Add(CreateTableRow(scoreDetail, "approach_club", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatPuttDistance) { FrontNine.Add(CreateTableRow(scoreDetail, "putt_dist", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatChipping) { FrontNine.Add(CreateTableRow(scoreDetail, "chips", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatSandSaves) { FrontNine.Add(CreateTableRow(scoreDetail, "sand_saves", 1, 9)); }
                // Stableford points need both the ST play type and the user's switch, so an MP
                // round never shows them.
                if (scoreDetail.ScoreInfo.PlayTypeCode == "ST" && scoreDetail.UserInfo.ShowStatStableford) { FrontNine.Add(CreateTableRow(scoreDetail, "stableford", 1, 9)); }
                if (scoreDetail.UserInfo.ShowStatPenaltys) { FrontNine.Add(CreateTableRow(scoreDetail, "penaltys", 1, 9)); }
                
                // An extra player gets two rows, score then putts, only when their name is
                // non-null and non-empty. A blank name drops that player's rows even if scores are
                // stored for them. Players are checked independently, so player 3 can appear
                // without player 2.
                if (!String.IsNullOrEmpty(scoreDetail.ScoreInfo.Player2Name))
                {
                    FrontNine.Add(CreateTableRow(scoreDetail, "player2_score", 1, 9));
                    FrontNine.Add(CreateTableRow(scoreDetail, "player2_putts", 1, 9));
                }
                if (!String.IsNullOrEmpty(scoreDetail.ScoreInfo.Player3Name))
                {
                    FrontNine.Add(CreateTableRow(scoreDetail, "player3_score", 1, 9));
                    FrontNine.Add(CreateTableRow(scoreDetail, "player3_putts", 1, 9));
                }
                if (!String.IsNullOrEmpty(scoreDetail.ScoreInfo.Player4Name))
                {
                    FrontNine.Add(CreateTableRow(scoreDetail, "player4_score", 1, 9));
                    FrontNine.Add(CreateTableRow(scoreDetail, "player4_putts", 1, 9));
                }
            }

            // Same row sequence as the front table, but with hole range 10 to 18. When adding a
            // row type, keep both blocks in step or the two tables will have different rows.
            if (scoreDetail.ScoreInfo.HoleTypeCode == "18" || scoreDetail.ScoreInfo.HoleTypeCode == "18R" || scoreDetail.ScoreInfo.HoleTypeCode == "9T")
            {
                BackNineEnabled = true;

                BackNine = new List<ScoreTableRow>();

                BackNine.Add(CreateTableRow(scoreDetail, "hole", 10, 18));
                BackNine.Add(CreateTableRow(scoreDetail, "par", 10, 18));
                if (scoreDetail.ScoreInfo.PlayTypeCode == "ST")
                {
                    BackNine.Add(CreateTableRow(scoreDetail, "score", 10, 18));
                }
                else if (scoreDetail.ScoreInfo.PlayTypeCode == "MP")
                {
                    BackNine.Add(CreateTableRow(scoreDetail, "match", 10, 18));
                }
                if (scoreDetail.UserInfo.ShowStatPutts) { BackNine.Add(CreateTableRow(scoreDetail, "putts", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatFairways) { BackNine.Add(CreateTableRow(scoreDetail, "fairway", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatGIR) { BackNine.Add(CreateTableRow(scoreDetail, "gir", 10, 18)); }
                BackNine.Add(CreateTableRow(scoreDetail, "index", 10, 18));
                if (scoreDetail.UserInfo.ShowStatDriveDistance) { BackNine.Add(CreateTableRow(scoreDetail, "drive_dist", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatDriveClub) { BackNine.Add(CreateTableRow(scoreDetail, "drive_club", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatApproachClub) { BackNine.Add(CreateTableRow(scoreDetail, "approach_club", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatPuttDistance) { BackNine.Add(CreateTableRow(scoreDetail, "putt_dist", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatChipping) { BackNine.Add(CreateTableRow(scoreDetail, "chips", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatSandSaves) { BackNine.Add(CreateTableRow(scoreDetail, "sand_saves", 10, 18)); }
                if (scoreDetail.ScoreInfo.PlayTypeCode == "ST" && scoreDetail.UserInfo.ShowStatStableford) { BackNine.Add(CreateTableRow(scoreDetail, "stableford", 10, 18)); }
                if (scoreDetail.UserInfo.ShowStatPenaltys) { BackNine.Add(CreateTableRow(scoreDetail, "penaltys", 10, 18)); }

                if (!String.IsNullOrEmpty(scoreDetail.ScoreInfo.Player2Name))
                {
                    BackNine.Add(CreateTableRow(scoreDetail, "player2_score", 10, 18));
                    BackNine.Add(CreateTableRow(scoreDetail, "player2_putts", 10, 18));
                }
                if (!String.IsNullOrEmpty(scoreDetail.ScoreInfo.Player3Name))
                {
                    BackNine.Add(CreateTableRow(scoreDetail, "player3_score", 10, 18));
                    BackNine.Add(CreateTableRow(scoreDetail, "player3_putts", 10, 18));
                }
                if (!String.IsNullOrEmpty(scoreDetail.ScoreInfo.Player4Name))
                {
                    BackNine.Add(CreateTableRow(scoreDetail, "player4_score", 10, 18));
                    BackNine.Add(CreateTableRow(scoreDetail, "player4_putts", 10, 18));
                }
            }


        }

        /// <summary>
        /// Builds one row for the key rowName across hole orders startHole to endHole. Keys are
        /// matched as exact strings in four switches: title, hole cell, subtotal and total. A key
        /// missing from a switch leaves that part at its defaults, so a new row type must be added
        /// to all four.
        /// </summary>
        private ScoreTableRow CreateTableRow(ScoreDetail scoreDetail, String rowName, int startHole, int endHole)
        {
            ScoreTableRow row = new ScoreTableRow();

            // The title cell defaults to font size 18; the longer stat labels below drop it to 14.
            row.Title = new ScoreTableColumn();
            row.Title.FontSize = 18;
            switch (rowName)
            {
                case "hole":
                    // Title texts come from the Language resource class; player score rows use the
                    // player's name instead.
                    row.Title.Text = Language.hole;
                    break;
                case "par":
                    row.Title.Text = Language.par;
                    // Par title, cells, subtotal and total all take their text and background
                    // colours from the course ColorCode, so the whole par row shares one colour
                    // pair.
                    row.Title.TextColor = Utilities.GetTextColor(scoreDetail.ScoreInfo.ColorCode);
                    row.Title.BackgroundColor = Utilities.GetBackgroundColor(scoreDetail.ScoreInfo.ColorCode);
                    break;
                case "score":
                    row.Title.Text = Language.score;
                    // The handicap subtext appears only for a set, non-zero course handicap. For
                    // example, -3 shows as +3 and 12 shows as 12.
                    if (scoreDetail.ScoreInfo.CourseHandicap != null && scoreDetail.ScoreInfo.CourseHandicap != 0)
                    {
                        row.Title.SubText = FormatCourseHandicapForDisplay(scoreDetail.ScoreInfo.CourseHandicap);
                    }
                    break;
                case "match":
                    row.Title.Text = Language.match_result;
                    break;
                case "putts":
                    row.Title.Text = Language.no_putts;
                    break;
                case "fairway":
                    row.Title.Text = Language.fairway;
                    break;
                case "gir":
                    row.Title.Text = Language.gir;
                    break;
                case "index":
                    row.Title.Text = Language.index;
                    row.Title.TextColor = SCORECARD_TEXT_COLOR;
                    row.Title.BackgroundColor = SCORECARD_BACKGROUND_COLOR;
                    break;
                case "drive_dist":
                    row.Title.Text = Language.drive_dist;
                    row.Title.FontSize = 14;
                    break;
                case "drive_club":
                    row.Title.Text = Language.drive_club;
                    row.Title.FontSize = 14;
                    break;
                case "approach_club":
                    row.Title.Text = Language.approach_club;
                    row.Title.FontSize = 14;
                    break;
                case "putt_dist":
                    row.Title.Text = Language.first_putt_dist;
                    row.Title.FontSize = 14;
                    break;
                case "chips":
                    row.Title.Text = Language.no_chip_shots;
                    row.Title.FontSize = 14;
                    break;
                case "sand_saves":
                    row.Title.Text = Language.sand_save;
                    row.Title.FontSize = 14;
                    break;
                case "stableford":
                    row.Title.Text = Language.stableford_pts;
                    row.Title.FontSize = 14;
                    break;
                case "penaltys":
                    row.Title.Text = Language.penaltys;
                    break;
                case "player2_score":
                    row.Title.Text = scoreDetail.ScoreInfo.Player2Name;
                    // The subtext is set for any non-zero player handicap after converting it to
                    // int, using the same plus-sign formatting as the main score row.
                    if (scoreDetail.ScoreInfo.Player2Handicap != 0) row.Title.SubText = FormatCourseHandicapForDisplay(Convert.ToInt32(scoreDetail.ScoreInfo.Player2Handicap));
                    break;
                case "player2_putts":
                    row.Title.Text = Language.putts;
                    break;
                case "player3_score":
                    row.Title.Text = scoreDetail.ScoreInfo.Player3Name;
                    if (scoreDetail.ScoreInfo.Player3Handicap != 0) row.Title.SubText = FormatCourseHandicapForDisplay(Convert.ToInt32(scoreDetail.ScoreInfo.Player3Handicap));
                    break;
                case "player3_putts":
                    row.Title.Text = Language.putts;
                    break;
                case "player4_score":
                    row.Title.Text = scoreDetail.ScoreInfo.Player4Name;
                    if (scoreDetail.ScoreInfo.Player4Handicap != 0) row.Title.SubText = FormatCourseHandicapForDisplay(Convert.ToInt32(scoreDetail.ScoreInfo.Player4Handicap));
                    break;
                case "player4_putts":
                    row.Title.Text = Language.putts;
                    break;
            }

            // Cells are looked up by HoleOrder, not HoleNumber. A hole order with no score entry
            // leaves that HoleN property unset rather than adding an empty cell.
            for (int hole_order = startHole; hole_order <= endHole; hole_order++)
            {
                // Each hole scans the whole Scores list. If two entries share an order, the first
                // one wins.
                var score_list_item = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder == hole_order).FirstOrDefault();
                if (score_list_item != null)
                {
                    var column = new ScoreTableColumn();
                    switch (rowName)
                    {
                        case "hole":
                            // The hole row prints HoleNumber, so the label shown can differ from
                            // the HoleOrder used to place the cell.
                            column.Text = score_list_item.HoleNumber.ToString();
                            break;
                        case "par":
                            column.Text = score_list_item.Par.ToString();
                            column.TextColor = Utilities.GetTextColor(scoreDetail.ScoreInfo.ColorCode);
                            column.BackgroundColor = Utilities.GetBackgroundColor(scoreDetail.ScoreInfo.ColorCode);
                            break;
                        case "score":
                            column.Text = score_list_item.Score.ToString();
                            // Colours come from comparing strokes with par. Stroke marks are added
                            // only when both the hole index and the course handicap are present; a
                            // course handicap of 0 still reaches GetHandicapStrokes, which then
                            // returns null for any positive index.
                            column.TextColor = Utilities.GetScoreTextColor(score_list_item.Score, score_list_item.Par);
                            column.BackgroundColor = Utilities.GetScoreBackgroundColor(score_list_item.Score, score_list_item.Par);
                            if (score_list_item.Handicap != null && scoreDetail.ScoreInfo.CourseHandicap != null)
                            {
                                column.Strokes = GetHandicapStrokes(score_list_item.Handicap, scoreDetail.ScoreInfo.CourseHandicap);
                            }
                            break;
                        case "match":
                            // Only Match values 1 and -1 get a glyph and colour; any other value,
                            // such as 0, leaves the cell without text. The subtotal and total sum
                            // these values, so two wins and one loss on the nine give 1.
                            column.FontFamily = "FA";
                            if (score_list_item.Match == 1)
                            {
                                column.Text = "\uf00c";
                                column.TextColor = "#267F00";
                            }
                            else if (score_list_item.Match == -1)
                            {
                                column.Text = "X";
                                column.TextColor = "#FF0000";
                            }
                            break;
                        case "putts":
                            column.Text = score_list_item.Putts.ToString();
                            break;
                        case "fairway":
                            // Fairway values 1, 2 and 3 each map to a different glyph and colour,
                            // and other values leave the cell blank. Only value 1 counts toward
                            // the subtotal and total.
                            column.FontFamily = "FA";
                            if (score_list_item.Fairway == 1)
                            {
                                column.Text = "\uf00c";
                                column.TextColor = "#267F00";
                            }
                            else if (score_list_item.Fairway == 2)
                            {
                                column.Text = "\uf060";
                                column.TextColor = "#FF0000";
                            }
                            else if (score_list_item.Fairway == 3)
                            {
                                column.Text = "\uf061";
                                column.TextColor = "#FF0000";
                            }
                            break;
                        case "gir":
                            // Only Green value 1 produces a mark. Other values leave the cell
                            // empty and without the FA font.
                            if (score_list_item.Green == 1)
                            {
                                column.FontFamily = "FA";
                                column.Text = "\uf00c";
                                column.TextColor = "#267F00";
                            }
                            break;
                        case "index":
                            // Shows the hole's Handicap value, the same value the score rows pass
                            // as holeIndex to GetHandicapStrokes. A null nullable int prints as
                            // empty text.
                            column.Text = score_list_item.Handicap.ToString();
                            column.TextColor = SCORECARD_TEXT_COLOR;
                            column.BackgroundColor = SCORECARD_BACKGROUND_COLOR;
                            break;
                        case "drive_dist":
                            // Distance, putt distance, chips, stableford and penalty cells show
                            // the raw value's text with no unit added.
                            column.Text = score_list_item.DriveDistance.ToString();
                            break;
                        case "drive_club":
                            // Club text is resolved against the detail's SelectedEquipment; the
                            // cell font size 14 matches the row title.
                            column.Text = Utilities.GetClubText(scoreDetail.SelectedEquipment, score_list_item.DriveClub);
                            column.FontSize = 14;
                            break;
                        case "approach_club":
                            column.Text = Utilities.GetClubText(scoreDetail.SelectedEquipment, score_list_item.ApproachClub);
                            column.FontSize = 14;
                            break;
                        case "putt_dist":
                            column.Text = score_list_item.PuttDistance.ToString();
                            break;
                        case "chips":
                            column.Text = score_list_item.ChipPitchSand.ToString();
                            break;
                        case "sand_saves":
                            column.FontFamily = "FA";
                            // SandSave values 1 and 2 get different marks. The subtotal and total
                            // read the same codes, counting 2 as a save and any positive value as
                            // an attempt.
                            if (score_list_item.SandSave == 1)
                            {
                                column.Text = "X";
                                column.TextColor = "#FF0000";
                            }
                            else if (score_list_item.SandSave == 2)
                            {
                                column.Text = "\uf00c";
                                column.TextColor = "#267F00";
                            }
                            break;
                        case "stableford":
                            column.Text = score_list_item.StablefordPoints.ToString();
                            break;
                        case "penaltys":
                            column.Text = score_list_item.PenaltyStrokes.ToString();
                            break;
                        case "player2_score":
                            column.Text = score_list_item.Player2Score.ToString();
                            column.TextColor = Utilities.GetScoreTextColor(score_list_item.Player2Score, score_list_item.Par);
                            column.BackgroundColor = Utilities.GetScoreBackgroundColor(score_list_item.Player2Score, score_list_item.Par);
                            // Player rows mark strokes only for a non-zero player handicap,
                            // whereas the main score row needs only a non-null course handicap.
                            if (score_list_item.Handicap != null && scoreDetail.ScoreInfo.Player2Handicap != 0)
                            {
                                column.Strokes = GetHandicapStrokes(score_list_item.Handicap, Convert.ToInt32(scoreDetail.ScoreInfo.Player2Handicap));
                            }
                            break;
                        case "player2_putts":
                            column.Text = score_list_item.Player2Putts.ToString();
                            break;
                        case "player3_score":
                            column.Text = score_list_item.Player3Score.ToString();
                            column.TextColor = Utilities.GetScoreTextColor(score_list_item.Player3Score, score_list_item.Par);
                            column.BackgroundColor = Utilities.GetScoreBackgroundColor(score_list_item.Player3Score, score_list_item.Par);
                            if (score_list_item.Handicap != null && scoreDetail.ScoreInfo.Player3Handicap != 0)
                            {
                                column.Strokes = GetHandicapStrokes(score_list_item.Handicap, Convert.ToInt32(scoreDetail.ScoreInfo.Player3Handicap));
                            }
                            break;
                        case "player3_putts":
                            column.Text = score_list_item.Player3Putts.ToString();
                            break;
                        case "player4_score":
                            column.Text = score_list_item.Player4Score.ToString();
                            column.TextColor = Utilities.GetScoreTextColor(score_list_item.Player4Score, score_list_item.Par);
                            column.BackgroundColor = Utilities.GetScoreBackgroundColor(score_list_item.Player4Score, score_list_item.Par);
                            if (score_list_item.Handicap != null && scoreDetail.ScoreInfo.Player4Handicap != 0)
                            {
                                column.Strokes = GetHandicapStrokes(score_list_item.Handicap, Convert.ToInt32(scoreDetail.ScoreInfo.Player4Handicap));
                            }
                            break;
                        case "player4_putts":
                            column.Text = score_list_item.Player4Putts.ToString();
                            break;
                    }

                    // Folds hole orders 10 to 18 onto columns 1 to 9, so order 13 goes into Hole4;
                    // orders 1 to 9 keep their number.
                    int colNumber = hole_order;
                    if (colNumber > 9) { colNumber = colNumber - 9; }

                    // Sets the cell by reflection on a property named Hole plus the column number.
                    // ScoreTableRow must expose writable Hole1 to Hole9 of type ScoreTableColumn;
                    // otherwise GetProperty returns null and this line throws.
                    typeof(ScoreTableRow).GetProperty("Hole" + colNumber.ToString()).SetValue(row, column);
                }
            }

            // The subtotal half is chosen only by whether startHole is 1. The front half always
            // covers HoleOrder 9 and below and the back half covers orders above 9, whatever
            // endHole is.
            row.Subtotal = new ScoreTableColumn();
            if (startHole == 1)
            {
                switch (rowName)
                {
                    case "hole":
                        // The hole row labels the subtotal Out on the front half and In on the
                        // back.
                        row.Subtotal.Text = "Out";
                        row.Subtotal.FontSize = 14;
                        break;
                    case "par":
                        // Sums Par over hole orders up to 9; front-half sums below follow the same
                        // filter.
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Par).ToString();
                        row.Subtotal.TextColor = Utilities.GetTextColor(scoreDetail.ScoreInfo.ColorCode);
                        row.Subtotal.BackgroundColor = Utilities.GetBackgroundColor(scoreDetail.ScoreInfo.ColorCode);
                        break;
                    case "score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Score).ToString();
                        break;
                    case "match":
                        // Sums the 1, -1 and other Match values, so the text is a net figure that
                        // can be negative.
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Match).ToString();
                        break;
                    case "putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Putts).ToString();
                        break;
                    case "fairway":
                        // Fairway and GIR subtotals count holes whose value is 1 rather than
                        // summing codes, so fairway values 2 and 3 add nothing.
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Count(s => s.Fairway == 1).ToString();
                        break;
                    case "gir":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Count(s => s.Green == 1).ToString();
                        break;
                    case "index":
                        // Index and the distance and club rows get empty subtotal text. Index
                        // still gets its fixed colours so the row stays evenly shaded.
                        row.Subtotal.Text = "";
                        row.Subtotal.TextColor = SCORECARD_TEXT_COLOR;
                        row.Subtotal.BackgroundColor = SCORECARD_BACKGROUND_COLOR;
                        break;
                    case "drive_dist":
                        row.Subtotal.Text = "";
                        break;
                    case "drive_club":
                        row.Subtotal.Text = "";
                        break;
                    case "approach_club":
                        row.Subtotal.Text = "";
                        break;
                    case "putt_dist":
                        row.Subtotal.Text = "";
                        break;
                    case "chips":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.ChipPitchSand).ToString();
                        break;
                    case "sand_saves":
                        // Shown as saves over attempts. SandSave values 2, 1, 0, 2 give saves 2
                        // and attempts 3, so the text is 2/3. With no attempts, the text is left
                        // unset.
                        var saves = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Count(s => s.SandSave == 2);
                        var attempts = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Count(s => s.SandSave > 0);
                        if (attempts > 0)
                        {
                            row.Subtotal.Text = saves.ToString() + "/" + attempts.ToString();
                        }
                        break;
                    case "stableford":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.StablefordPoints).ToString();
                        break;
                    case "penaltys":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.PenaltyStrokes).ToString();
                        break;
                    case "player2_score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Player2Score).ToString();
                        break;
                    case "player2_putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Player2Putts).ToString();
                        break;
                    case "player3_score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Player3Score).ToString();
                        break;
                    case "player3_putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Player3Putts).ToString();
                        break;
                    case "player4_score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Player4Score).ToString();
                        break;
                    case "player4_putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder <= 9).Sum(s => s.Player4Putts).ToString();
                        break;
                }
            }
            else
            {
                // Back-half subtotals mirror the front cases with HoleOrder above 9, and the two
                // switches must be kept matching.
                switch (rowName)
                {
                    case "hole":
                        // The back half's label differs from the front's Out.
                        row.Subtotal.Text = "In";
                        row.Subtotal.FontSize = 14;
                        break;
                    case "par":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Par).ToString();
                        row.Subtotal.TextColor = Utilities.GetTextColor(scoreDetail.ScoreInfo.ColorCode);
                        row.Subtotal.BackgroundColor = Utilities.GetBackgroundColor(scoreDetail.ScoreInfo.ColorCode);
                        break;
                    case "score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Score).ToString();
                        break;
                    case "match":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Match).ToString();
                        break;
                    case "putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Putts).ToString();
                        break;
                    case "fairway":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Count(s => s.Fairway == 1).ToString();
                        break;
                    case "gir":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Count(s => s.Green == 1).ToString();
                        break;
                    case "index":
                        row.Subtotal.Text = "";
                        row.Subtotal.TextColor = SCORECARD_TEXT_COLOR;
                        row.Subtotal.BackgroundColor = SCORECARD_BACKGROUND_COLOR;
                        break;
                    case "drive_dist":
                        row.Subtotal.Text = "";
                        break;
                    case "drive_club":
                        row.Subtotal.Text = "";
                        break;
                    case "approach_club":
                        row.Subtotal.Text = "";
                        break;
                    case "putt_dist":
                        row.Subtotal.Text = "";
                        break;
                    case "chips":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.ChipPitchSand).ToString();
                        break;
                    case "sand_saves":
                        // Saves and attempts over orders above 9 use the same codes and format as
                        // the front half.
                        var saves = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Count(s => s.SandSave == 2);
                        var attempts = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Count(s => s.SandSave > 0);
                        if (attempts > 0)
                        {
                            row.Subtotal.Text = saves.ToString() + "/" + attempts.ToString();
                        }
                        break;
                    case "stableford":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.StablefordPoints).ToString();
                        break;
                    case "penaltys":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.PenaltyStrokes).ToString();
                        break;
                    case "player2_score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Player2Score).ToString();
                        break;
                    case "player2_putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Player2Putts).ToString();
                        break;
                    case "player3_score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Player3Score).ToString();
                        break;
                    case "player3_putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Player3Putts).ToString();
                        break;
                    case "player4_score":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Player4Score).ToString();
                        break;
                    case "player4_putts":
                        row.Subtotal.Text = scoreDetail.ScoreInfo.Scores.Where(s => s.HoleOrder > 9).Sum(s => s.Player4Putts).ToString();
                        break;
                }
            }

            // Totals sum or count every entry in Scores regardless of HoleOrder. On a round with
            // only orders 1 to 9, each total equals the front subtotal.
            row.Total = new ScoreTableColumn();
            switch (rowName)
            {
                case "hole":
                    row.Total.Text = "Total";
                    row.Total.FontSize = 14;
                    break;
                case "par":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Par).ToString();
                    row.Total.TextColor = Utilities.GetTextColor(scoreDetail.ScoreInfo.ColorCode);
                    row.Total.BackgroundColor = Utilities.GetBackgroundColor(scoreDetail.ScoreInfo.ColorCode);
                    break;
                case "score":
                    // Adds raw strokes over the whole round; handicap strokes are not taken off.
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Score).ToString();
                    break;
                case "match":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Match).ToString();
                    break;
                case "putts":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Putts).ToString();
                    break;
                case "fairway":
                    // Counts whole-round holes with Fairway 1, as in the subtotals.
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Count(s => s.Fairway == 1).ToString();
                    break;
                case "gir":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Count(s => s.Green == 1).ToString();
                    break;
                case "index":
                    row.Total.Text = "";
                    row.Total.TextColor = SCORECARD_TEXT_COLOR;
                    row.Total.BackgroundColor = SCORECARD_BACKGROUND_COLOR;
                    break;
                case "drive_dist":
                    row.Total.Text = "";
                    break;
                case "drive_club":
                    row.Total.Text = "";
                    break;
                case "approach_club":
                    row.Total.Text = "";
                    break;
                case "putt_dist":
                    row.Total.Text = "";
                    break;
                case "chips":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.ChipPitchSand).ToString();
                    break;
                case "sand_saves":
                    // Uses the same saves-over-attempts format across the whole round: 3 entries
                    // at 2 among 5 positive entries give 3/5. No attempts leaves the text unset.
                    var saves = scoreDetail.ScoreInfo.Scores.Count(s => s.SandSave == 2);
                    var attempts = scoreDetail.ScoreInfo.Scores.Count(s => s.SandSave > 0);
                    if (attempts > 0)
                    {
                        row.Total.Text = saves.ToString() + "/" + attempts.ToString();
                    }
                    break;
                case "stableford":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.StablefordPoints).ToString();
                    break;
                case "penaltys":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.PenaltyStrokes).ToString();
                    break;
                case "player2_score":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Player2Score).ToString();
                    break;
                case "player2_putts":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Player2Putts).ToString();
                    break;
                case "player3_score":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Player3Score).ToString();
                    break;
                case "player3_putts":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Player3Putts).ToString();
                    break;
                case "player4_score":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Player4Score).ToString();
                    break;
                case "player4_putts":
                    row.Total.Text = scoreDetail.ScoreInfo.Scores.Sum(s => s.Player4Putts).ToString();
                    break;
            }

            return row;
        }

        /// <summary>
        /// Returns the handicap with a plus sign for values below zero and plain digits otherwise:
        /// -3 gives +3, 0 gives 0 and 12 gives 12. A null gives an empty string.
        /// </summary>
        private String FormatCourseHandicapForDisplay(int? handicap)
        {
            if (handicap != null)
            {
                if (handicap < 0)
                {
                    return "+" + Math.Abs((int)handicap).ToString();
                }
                else
                {
                    return ((int)handicap).ToString();
                }
            }
            return String.Empty;
        }
 
        /// <summary>
        /// Maps a hole's index and a handicap to the strokes on that hole. A handicap covering the
        /// index gives 1, and each further 18 it covers adds one, up to 4: index 5 with handicap 24
        /// passes 5 + 18 = 23 &lt;= 24, so it gets 2. A handicap far below the index gives a
        /// negative count: index 17 with handicap -2 passes 17 - 18 = -1 &gt; -2, so it gets -1. A
        /// null argument makes every lifted comparison false, so the result is null.
        /// </summary>
        private int? GetHandicapStrokes(int? holeIndex, int? courseHandicap)
        {
            // The tests run from most strokes down, so the first match is the largest count.
            // Reordering them would undercount: index 1 with handicap 40 fails 55 but passes 37,
            // so it must return 3 before the 19 test can return 2.
            if (holeIndex + 54 <= courseHandicap) { return 4; }
            if (holeIndex + 36 <= courseHandicap) { return 3; }
            if (holeIndex + 18 <= courseHandicap) { return 2; }
            if (holeIndex <= courseHandicap) { return 1; }
            // The -2 test must come before -1. For example, index 17 with handicap -20 passes -19
            // > -20 here, and it would also pass the -1 test.
            if (holeIndex - 36 > courseHandicap) { return -2; }
            if (holeIndex - 18 > courseHandicap) { return -1; }

            // Null means no stroke mark. Index 5 with handicap 3 fails all six tests and ends
            // here.
            return null;
        }
    }
}
