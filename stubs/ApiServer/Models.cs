// Replacement for the app's web service: the records it stores and sends, named as the app's models read them (JSON fields, camelCase).
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace ApiServer
{
    public class UserInformation
    {
        public Guid UserId;
        public string Email, FirstName, LastName, PortraitKey = "", GenderTypeCode = "MA", CountryCode = "", CountryName = "", RegionCode = "", RegionName = "", City = "", Birthday = "";
        public bool Administrator, Active = true, Hidden;
        public DateTime HandicapStartDate;
        public string HandicapNumber = "", HandicapMode = "GF";
        public bool HandicapOverride;
        public double? Handicap;
        public string GhinPassword = "";
        public bool PostScoresToGhin;
        public DateTime EnrollDate, LastVisitedDate;
        public string Summary = "";
        public bool Private, ShowStatPutts = true, ShowStatFairways = true, ShowStatGIR = true, ShowStatDriveDistance = true, ShowStatDriveClub = true, ShowStatApproachClub = true,
            ShowStatPuttDistance = true, ShowStatChipping = true, ShowStatSandSaves = true, ShowStatPenaltys = true, ShowStatStableford = true;
        public bool EmailSiteUpdates, EmailFriendAddScores, EmailFriendAddComments, VendorNotify, AcceptTerms = true, ValidEmail = true;
        public int LicenseLevel, Followers, Following;
    }

    public class User : UserInformation
    {
        [JsonIgnore] public byte[] Salt, Hash;
        [JsonIgnore] public List<SelectedEquipmentItem> Bag = new List<SelectedEquipmentItem>();
    }

    public class StatisticsItem
    {
        public int TotalHoles, TotalRounds, StrokePlayHoles, TotalScore, Greens, Fairways, Putts, PuttsHoles, SandSaves, SandSaveAttempts, UpAndDowns, PenaltyStrokes,
            Eagles, Birdies, Pars, Bogeys, DoubleBogeys, Others, NotRecorded, GIRHoles, GIRPutts, FairwayHoles, FairwayHits, FairwayLeft, FairwayRight,
            PuttsLess2, PuttsEqual2, PuttsGreater2, DriveHoles, DriveDistance, PuttDistanceHoles, PuttDistance, ScramblingHoles, ScramblingScore,
            ChipPitchSand, ChipPitchSandHoles, TotalCostRounds, StablefordPoints;
        public double TotalCost;
    }

    public class StablefordFormat
    {
        public int FormatID = 1;
        public string FormatName = "Standard";
        public int TripleEagle = 6, DoubleEagle = 5, Eagle = 4, Birdie = 3, Par = 2, Bogey = 1, Other = 0;
    }

    public class SelectedEquipmentItem
    {
        public int EqIndex;
        public Guid EquipmentID, BusinessID;
        public string EquipmentName, BusinessName, EquipmentTypeCode, EquipmentTypeName, EquipmentSubType;
        public int Distance;
        public bool Deleted;
        public string PortraitKey = "";
    }

    public class EquipmentSearchResult
    {
        public int RecordCount;
        public Guid EquipmentId, BusinessId;
        public string EquipmentName, BusinessName, EquipmentTypeCode, EquipmentTypeName, PortraitKey = "";
        public double Rating;
    }

    public class Manufacturer
    {
        public Guid BusinessId;
        public string Name;
    }

    public class ScoreInformation
    {
        public Guid RoundId, PersonId, CourseId, TeeId;
        public string CourseName, CourseCity, CourseRegion, PortraitKey;
        public DateTime RoundDate;
        public string HoleTypeCode, HoleTypeName, ScoreTypeCode, ScoreTypeName, PlayTypeCode, PlayTypeName;
        public int Front9Score, Back9Score, TotalScore, Front9AdjScore, Back9AdjScore, TotalAdjScore, TotalPutts, PuttsLess2, PuttsEqual2, PuttsGreater2,
            TotalChipPitchSand, Fairways, FairwayLeft, FairwayRight, FairwayHoles, Greens, SandSaves, SandSaveAttempts, UpAndDowns, PenaltyStrokes,
            Eagles, Birdies, Pars, Bogeys, DoubleBogeys, Others, NotRecorded;
        public bool Used, GroupScoring;
        public string Player2Name, Player3Name, Player4Name;
        public double Player2Handicap, Player3Handicap, Player4Handicap;
        public int StablefordFormatID, Front9Points, Back9Points, TotalPoints;
        public int? CourseHandicap;
        public string Notes;
        public double Cost;
        public string TeeName, ColorCode;
        public bool HandicapEligible;
        public double? CourseRating;
        public int? Slope;
        public double? HandicapDifferential;
        public int PlayingConditionsCalc;
        public Guid PhotoS3ID;
        public int Holes;
        public int? GhinScoreId;
        public string GhinMessage, GhinScoreType;
        public List<ScoreListItem> Scores = new List<ScoreListItem>();
    }

    public class ScoreListItem
    {
        public int HoleNumber, HoleOrder;
        public int? Par, Handicap, Score;
        public int Match, AdjustedScore;
        public int? Putts;
        public int DriveClub;
        public int? DriveDistance;
        public int ApproachClub;
        public int? PenaltyStrokes;
        public int Fairway, Green, SandSave;
        public int? PuttDistance, ChipPitchSand, Player2Score, Player2Putts, Player3Score, Player3Putts, Player4Score, Player4Putts;
        public int StablefordPoints;
        public bool Entered;
    }

    public class ScoreComment
    {
        public int CommentID;
        public Guid RoundID, SubmitID;
        public string Comment, FirstName, LastName, Email, PortraitKey;
        public DateTime SubmitDate;
    }

    public class ScoreLike
    {
        public Guid RoundID, SubmitID;
        public string SubmitName, FirstName, LastName, PortraitKey;
        public DateTime SubmitDate;
    }

    public class Follow
    {
        public Guid Follower, Followee;
        public bool Pending, Notify = true, PostScore, Muted;
    }

    public class FollowerItem
    {
        public int MemIndex;
        public Guid UserID;
        public string FirstName, LastName, Email, PortraitKey, CountryName, RegionName, City;
        public bool EmailFriendAddScores, EmailFriendAddComments, Private, Editor, Notify, PostScore, Deleted, Pending, Mutual;
        public DateTime LastVisitedDate;
    }

    public class FollowingItem
    {
        public int MemIndex;
        public Guid UserID;
        public string FirstName, LastName, Email, PortraitKey, CountryName, RegionName, City;
        public double? Handicap;
        public bool Private, Pending, Deleted;
        public DateTime LastVisitedDate;
    }

    public class FriendResult
    {
        public int RecordCount;
        public Guid UserId;
        public string FirstName, LastName, PortraitKey, GenderTypeCode, CountryCode, CountryName, RegionCode, RegionName, City;
        public bool IsExisting, IsPending, Private;
    }

    public class Course
    {
        public Guid CourseId;
        public DateTime CourseMapChangeDate;
        public CourseInformation Information;
        public JsonArray CourseRatings, HoleDetails, Holes, Features;
    }

    public class CourseInformation
    {
        public string CourseName, CourseTypeName, Address, City, RegionCode, RegionName, CountryCode, CountryName, PostCode, Phone, MeasurementUnit, URLPath, PortraitKey;
        public int Holes, Yardage, Par;
        public double Rating, MapLatitude, MapLongitude;
        public bool PermanentlyClosed;
        [JsonExtensionData] public Dictionary<string, JsonElement> Other { get; set; }
    }

    public class CourseSearchResult
    {
        public int RecordCount;
        public string CourseID, UrlPath, PortraitKey, CourseName, CourseType, Address, City, RegionCode, RegionName, CountryCode, CountryName, PostCode, Phone, MeasurementUnit;
        public double Rating, Ranking, MapLatitude, MapLongitude;
        public int Holes, Yardage, Par;
        public bool PermanentlyClosed;
    }

    // Every request body the app sends, as one shape: each call fills only its own members.
    public class Body
    {
        public string UserId, Password, GhinNumber, AuthCode, Email, FirstName, LastName, Comments, CourseName, Message;
        public Guid RoundId, FollowId, FollowerId, CourseId;
        public bool Unfollow, Notify, PostScore, Delete;
        public int Amenities, Price, Playability, Conditions, Overall;
        public List<Guid> CourseIds = new List<Guid>();
        public UserInformation Information;
        public ScoreInformation ScoreInformation;
    }

    public class ClubStatisticsItem
    {
        public int EqIndex;
        public string Type;
        public int ShotCount, TeeShotCountScored, StrokeCount, Par, Distance, DistanceCount, FairwayCount, FairwayLeft, FairwayRight, FairwayHoles, PuttCount,
            PuttsLess2, PuttsEqual2, PuttsGreater2, GIRPutts, GIRCount, GIRDistanceCount, EagleCount, BirdieCount, ParCount, BogeyCount, DoubleBogeyCount,
            OtherCount, NotScoredCount, HoleCount;
    }

    public class ScoringTotals
    {
        public string Period;
        public int Count, Holes, RoundPar, TotalScore, TotalAdjScore, TotalPoints, TotalPutts, Eagles, Birdies, Pars, Bogeys, DoubleBogeys, Others, NotRecorded;
        public double RoundDiff;
    }

    public class HandicapItem
    {
        public int HandicapIndex;
        public Guid RoundId1;
        public Guid? RoundId2, CourseID1, CourseID2;
        public double? HandicapDiff, CourseRating1, CourseRating2;
        public bool ScaledUp, IsUsed;
        public string CourseName1, CountryCode1, PortraitKey1, CourseName2, CountryCode2, PortraitKey2;
        public DateTime? RoundDate1, RoundDate2;
        public int? Slope1, TotalAdjScore1, TotalScaledScore1, Slope2, TotalAdjScore2, TotalScaledScore2;
    }
}
