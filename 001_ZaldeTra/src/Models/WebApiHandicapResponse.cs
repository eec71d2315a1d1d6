/*
 * Describes a handicap result: an optional index, an override flag, a mode and a list of items,
 * each tied to one round and optionally a second. Item getters derive display values: the
 * difference text, whether the second-round row is shown and how tall it is, and portrait image
 * sources built from the PortraitPath setting.
 */
using System;
using System.Collections.Generic;
using ZaldeTra.Components;
using Xamarin.Forms;

namespace ZaldeTra.Models
{
    public class WebApiHandicapResponse
    {
        public double? HandicapIndex { get; set; }

        public bool HandicapOverride { get; set; }

        public string HandicapMode { get; set; }

        public List<WebApiHandicapItem> HandicapItems { get; set; }
    }

    public class WebApiHandicapItem
    {
        public int HandicapIndex { get; set; }

        public Guid RoundId1 { get; set; }

        public Guid? RoundId2 { get; set; }

        public double? HandicapDiff { get; set; }

        public bool ScaledUp { get; set; }

        public bool IsUsed { get; set; }

        public Guid? CourseID1 { get; set; }

        public string CourseName1 { get; set; }

        public string CountryCode1 { get; set; }

        public DateTime? RoundDate1 { get; set; }

        public double? CourseRating1 { get; set; }

        public int? Slope1 { get; set; }

        public int? TotalAdjScore1 { get; set; }

        public int? TotalScaledScore1 { get; set; }

        public string PortraitKey1 { get; set; }

        public Guid? CourseID2 { get; set; }

        public string CourseName2 { get; set; }

        public string CountryCode2 { get; set; }

        public DateTime? RoundDate2 { get; set; }

        public double? CourseRating2 { get; set; }

        public int? Slope2 { get; set; }

        public int? TotalAdjScore2 { get; set; }

        public int? TotalScaledScore2 { get; set; }

        public string PortraitKey2 { get; set; }

        public string HandicapDiffDisplay
        {
            get
            {
                // Shows a null difference as 0 and marks a used item with a trailing asterisk, so
                // 12.3 with IsUsed becomes "12.3*"; Convert.ToString follows the current culture.
                if (IsUsed)
                    return Convert.ToString(HandicapDiff.GetValueOrDefault()) + "*";

                return Convert.ToString(HandicapDiff.GetValueOrDefault());
            }
        }

        public bool ShowRound2Info
        {
            get
            {
                return (CourseID2.HasValue);
            }
        }

        /// <summary>
        /// Gives 50 when a second course exists and 0 otherwise, matching ShowRound2Info so the
        /// second-round row collapses for single-round items.
        /// </summary>
        public int Round2RowHeight
        {
            get
            {
                if (CourseID2.HasValue)
                    return 50;

                return 0;

            }
        }

        /// <summary>
        /// Appends "Portraits/Small/" and the key to the PortraitPath setting. The result must form
        /// an absolute URI or the Uri constructor throws, and a null key leaves only the folder
        /// path.
        /// </summary>
        public ImageSource PortraitUri1
        {
            get
            {
                return Xamarin.Forms.ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Small/" + PortraitKey1));
            }
        }

        public ImageSource PortraitUri2
        {
            get
            {
                return Xamarin.Forms.ImageSource.FromUri(new Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Small/" + PortraitKey2));
            }
        }
    }

    public class ListDataItem
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
