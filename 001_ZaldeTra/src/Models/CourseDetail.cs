/*
 * Plain data classes describe one course in full. A CourseDetail aggregates general information,
 * per-tee rating entries, per-hole scorecard data, mapped hole geometry and point features. Each
 * mapped hole can also carry a loaded SkiaSharp bitmap and the stencil settings for drawing it.
 * Holes, features and hole details are linked only by a shared integer hole number, not by
 * references, so consumers must match on HoleNumber themselves.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace ZaldeTra.Models
{
    /// <summary>
    /// Root of a course's full detail; the lists are not initialised here, so each stays null until
    /// assigned and callers must check before iterating.
    /// </summary>
    public class CourseDetail
    {
        /// <summary>
        /// Guid here, while CourseSearchResult and CourseDBRecord key on a string CourseID, so
        /// moving between the two needs a conversion such as Guid.Parse or ToString.
        /// </summary>
        public Guid CourseId { get; set; }

        public CourseInformation Information { get; set; }

        public DateTime CourseMapChangeDate { get; set; }

        public List<CourseRatingEntry> CourseRatings { get; set; }

        public List<HoleDetailItem> HoleDetails { get; set; }

        /// <summary>
        /// Map geometry per hole; HoleDetails holds the scorecard side of the same holes, matched
        /// by HoleNumber.
        /// </summary>
        public List<CourseMapHole> Holes { get; set; }

        public List<CourseMapFeature> Features { get; set; }

    }

    /// <summary>
    /// Flat set of descriptive and amenity fields; unlike CourseSearchResult it keeps CourseId as a
    /// Guid and holds marker coordinates separate from MapLatitude, MapLongitude and MapZoomLevel.
    /// </summary>
    public class CourseInformation
    {
        public Guid CourseId { get; set; }
        public string CourseName { get; set; }
        public string CourseTypeCode { get; set; }
        public string CourseTypeName { get; set; }
        public int Holes { get; set; }
        public int Yardage { get; set; }
        public int Par { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string RegionCode { get; set; }
        public string RegionName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string PostCode { get; set; }
        public string PostExt { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string URL { get; set; }
        public string TeeTimeURL { get; set; }
        public string Summary { get; set; }
        public string CourseStyleCode { get; set; }
        public string CourseStyleName { get; set; }
        public string Season { get; set; }
        public int YearOpened { get; set; }
        public string Attire { get; set; }
        public bool Spikeless { get; set; }
        public bool ReciprocalPlay { get; set; }
        public bool CartRental { get; set; }
        public bool PullCartRental { get; set; }
        public bool ClubRental { get; set; }
        public bool CartGPS { get; set; }
        public bool Caddies { get; set; }
        public bool PracticeRange { get; set; }
        public bool LightedRange { get; set; }
        public bool PracticeBunker { get; set; }
        public bool ChippingGreen { get; set; }
        public bool PuttingGreen { get; set; }
        public bool Restaurant { get; set; }
        public bool FullBar { get; set; }
        public bool SnackBar { get; set; }
        public bool SnackCart { get; set; }
        public bool Banquet { get; set; }
        public string MeasurementUnit { get; set; }
        public string HandicapSystemCode { get; set; }
        public string URLPath { get; set; }
        public string PortraitKey { get; set; }
        public bool AllowsTeeTimes { get; set; }
        public bool WalkingAllowed { get; set; }
        public bool SellsEquipment { get; set; }
        public bool SellsApparel { get; set; }
        public bool SellsAccessories { get; set; }
        public double Rating { get; set; }
        public bool PermanentlyClosed { get; set; }
        /// <summary>
        /// Nullable, so a course without this id holds null rather than zero.
        /// </summary>
        public int? UsgaCourseId { get; set; }
        public double MarkerLatitude { get; set; }
        public double MarkerLongitude { get; set; }
        public int Accuracy { get; set; }
        public double MapLatitude { get; set; }
        public double MapLongitude { get; set; }
        public int MapZoomLevel { get; set; }
    }

    /// <summary>
    /// Par and handicap are nullable per gender, so a hole missing values for one set keeps null
    /// instead of a misleading zero.
    /// </summary>
    public class HoleDetailItem
    {
        public int HoleNumber { get; set; }
        public string HoleName { get; set; }
        public int? MensPar { get; set; }
        public int? MensHandicap { get; set; }
        public int? LadiesPar { get; set; }
        public int? LadiesHandicap { get; set; }
    }

    public class CourseRatingEntry
    {
        public string TeeName { get; set; }
        /// <summary>
        /// Nullable, so an entry can exist without a tee Guid, leaving TeeName as its only label.
        /// </summary>
        public Guid? TeeId { get; set; }
        public string GenderTypeCode { get; set; }
        public int Par { get; set; }
        public double TCR { get; set; }
        public double TBR { get; set; }
        public int TSL { get; set; }
        public double F9CR { get; set; }
        public int F9SL { get; set; }
        public double B9CR { get; set; }
        public int B9SL { get; set; }

    }

    public class CourseMapHole
    {
        public int HoleNumber { get; set; }
        public double TeeLatitude { get; set; }
        public double TeeLongitude { get; set; }
        public double HoleLatitude { get; set; }
        public double HoleLongitude { get; set; }
        public double ExtraLatitude { get; set; }
        public double ExtraLongitude { get; set; }
        public double GreenLatitude { get; set; }
        public double GreenLongitude { get; set; }
        public double GreenDepth { get; set; }
        public double HoleLength { get; set; }
        public int Par { get; set; }

        /// <summary>
        /// SKBitmap is IDisposable, so whoever loads it must dispose it once the hole is no longer
        /// drawn.
        /// </summary>
        public SKBitmap HoleImage { get; set; }

        /// <summary>
        /// Drawing settings for HoleImage: source Path, integer X and Y offsets and a zoom factor.
        /// </summary>
        public CourseStencilImageInfo StencilInfo { get; set; }
    }

    public class CourseMapFeature
    {
        public int HoleNumber { get; set; }
        public string FeatureType { get; set; }
        public int ShowMarker { get; set; }
        public double FrontLatitude { get; set; }
        public double FrontLongitude { get; set; }
        public double BackLatitude { get; set; }
        public double BackLongitude { get; set; }
        public string Description { get; set; }
    }

    public class CourseStencilImageInfo
    {
        /// <summary>
        /// SQLite primary key, so storing a second record with the same key conflicts with or
        /// replaces the first, depending on the insert call used.
        /// </summary>
        [SQLite.PrimaryKey]
        public string StencilKey { get; set; }
        public bool DefaultImage { get; set; }
        public string Path { get; set; }
        public int XOffset { get; set; }
        public int YOffset { get; set; }
        public double Zoom { get; set; }
        public string Type { get; set; }
    }
}
