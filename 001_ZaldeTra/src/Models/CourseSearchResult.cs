/*
 * Summary of one course as returned by a search and stored locally through sqlite-net, with
 * computed display values for a thumbnail, a city-and-region label and a distance string.
 */
using System;
using Xamarin.Forms;
using SQLite;
using ZaldeTra.Components;
using ZaldeTra.Resources;

namespace ZaldeTra.Models
{
    public class CourseSearchResult
    {
        public int RecordCount { get; set; }


        /// <summary>
        /// Table key inherited by CourseDBRecord, so each course id appears at most once per table.
        /// </summary>
        [PrimaryKey]
        public string CourseID { get; set; }

        public string UrlPath { get; set; }

        public string PortraitKey { get; set; }

        public string CourseName { get; set; }

        public string CourseType { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string RegionCode { get; set; }

        public string RegionName { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string PostCode { get; set; }

        public string Phone { get; set; }

        public double Rating { get; set; }

        public int Holes { get; set; }

        public int Yardage { get; set; }

        public int Par { get; set; }

        /// <summary>
        /// DistanceDisplay reads this as a distance in kilometres.
        /// </summary>
        public double Ranking { get; set; }

        public bool PermanentlyClosed { get; set; }

        public double MapLatitude { get; set; }

        public double MapLongitude { get; set; }

        public string MeasurementUnit { get; set; }


        public ImageSource CoursePortraitUri
        {
            get
            {
                if (!string.IsNullOrEmpty(this.PortraitKey))
                {
                    // The PortraitPath setting is joined directly with the fixed segment, so it
                    // must end with a separator; System.Uri throws if the result is not a valid
                    // absolute URI.
                    return ImageSource.FromUri(new System.Uri(AppSettingsManager.Settings["PortraitPath"] + "Portraits/Thumb/" + this.PortraitKey));
                }
                else
                {
                    // A null or empty PortraitKey falls back to a fixed stock thumbnail.
                    return ImageSource.FromUri(new System.Uri("https://images.example/Stock/Thumb/StockCourse.png"));
                }
            }
        }

        public string CourseLocation
        {
            get
            {
                // Null parts concatenate as empty, so a missing City gives ", Region".
                return this.City + ", " + this.RegionName;
            }
        }

        public string DistanceDisplay
        {
            get
            {
                // Exact, case-sensitive match; any other unit, including null, shows kilometres.
                // For example Ranking 10 with "YD" gives 6.21371, shown as "6.2" miles.
                if (this.MeasurementUnit == "YD")
                {
                    return (this.Ranking * 0.621371).ToString("0.0") + " " + Language.miles;
                }
                else
                {
                    return this.Ranking.ToString("0.0") + " " + Language.kilometers;
                }
            }
        }
    }
}
