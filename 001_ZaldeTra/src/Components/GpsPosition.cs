/*
 * Geographic helpers for a golf map view. MapPositionInfo holds pan and zoom state, the front,
 * middle and back green positions with their distances, and theme colours chosen from
 * App.CurrentTheme at construction. GpsPosition stores latitude and longitude in degrees. It
 * computes great-circle bearing, destination point and haversine distance on a sphere of radius
 * 6371 km, and finds the nearest point on a polyline using flat latitude/longitude arithmetic.
 */
using System;
using System.Collections.Generic;

namespace ZaldeTra.Components
{
	public class MapPositionInfo
	{
		public float xPos { get; set; }
		public float yPos { get; set; }
		public float Scale { get; set; }

		public float? FullScale { get; set; }
		public float xGestureStart { get; set; }
		public float yGestureStart { get; set; }
		public float xPosPct { get; set; }
		public float yPosPct { get; set; }
		public bool panStart { get; set; }

		public GpsPosition GreenFront { get; set; }
		public GpsPosition GreenMiddle { get; set; }
		public GpsPosition GreenBack { get; set; }

		public double FrontDistance { get; set; }
		public double MiddleDistance { get; set; }
		public double BackDistance { get; set; }
		public double CenterToGreen { get; set; }
		public double CenterToCurrent { get; set; }
		public string BackgroundColor { get; set; }
		public string GridColor { get; set; }
		public string TextColor { get; set; }
		public string MapTextColor { get; set; }
		public string TextBackgroundColor { get; set; }
		public string TextShadowColor { get; set; }
		public string MapTextBackgroundColor { get; set; }

		public MapPositionInfo()
		{
			// Scale starts at 1. The colours are fixed here, so a later theme change does not
			// alter an existing instance.
			Scale = 1;
			if (App.CurrentTheme == Xamarin.Forms.OSAppTheme.Dark)
			{
				TextColor = "#FAFAFA";
				TextBackgroundColor = "#A1A1A1";
				TextShadowColor = "#88222222";
				MapTextColor = "#222222";
				MapTextBackgroundColor = "#FFFFFF";
				GridColor = "#222222";
				BackgroundColor = "#000000";
			}
			else
			{
				TextColor = "#222222";
				TextBackgroundColor = "#88222222";
				TextShadowColor = "#88222222";
				MapTextColor = "#222222";
				MapTextBackgroundColor = "#F7F7F7";
				GridColor = "#F7F7F7";
				BackgroundColor = "#FFFFFF";
			}
		}
	}

	public class GpsPosition
	{
		#region Constants

		// Using a yard as base unit because most golfer's work in yards
		public const double YARDS_PER_METER = 1.0936133;                // Yards for One Meter
		/// <summary>
		/// 0.0009144 km is 0.9144 m, which is one yard.
		/// </summary>
		public const double KILOMETERS_PER_YARD = 0.0009144;           // Km for 1 Yard        

		#endregion

		#region Properties

		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Accuracy { get; set; }

		#endregion

		#region Class Functions

		public GpsPosition()
		{
			Latitude = 0;
			Longitude = 0;
		}

		public GpsPosition(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		/// <summary>
		/// Returns the bearing or heading between this location and 
		/// the one provided.
		/// </summary>
		/// <param name="destLoc"></param>
		/// <returns></returns>
		public double Bearing(GpsPosition destLoc)
		{
			// Initial great-circle bearing in degrees, in the range -180 to 180, clockwise from
			// north; for example a point due east along the equator gives atan2(sin dLon, 0) = 90.
			double lat1 = DegreeToRadians(Latitude);
			double lat2 = DegreeToRadians(destLoc.Latitude);
			double dLon = DegreeToRadians(destLoc.Longitude - Longitude);

			double y = Math.Sin(dLon) * Math.Cos(lat2);
			double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);

			return RadianToDegree(Math.Atan2(y, x));
		}

		/// <summary>
		/// Returns a new GpsPosition the specified distance and at the provided
		/// bearing from the current position. Returns a zero position if a value
		/// can't be calculated.
		/// </summary>
		/// <param name="bearing"></param>
		/// <param name="depth"></param>
		/// <returns></returns>
		public GpsPosition GetDestinationPoint(double bearing, double depth)
		{
			GpsPosition retVal = null;
			// depth is divided by this radius in kilometres, so depth must be in kilometres as
			// well.
			double R = 6371; // Radius of the Earth

			double lat1 = DegreeToRadians(Latitude);
			double lon1 = DegreeToRadians(Longitude);
			double brng = DegreeToRadians(bearing);

			double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(depth / R) + Math.Cos(lat1) * Math.Sin(depth / R) * Math.Cos(brng));
			double lon2 = lon1 + Math.Atan2(Math.Sin(brng) * Math.Sin(depth / R) * Math.Cos(lat1), Math.Cos(depth / R) - Math.Sin(lat1) * Math.Sin(lat2));
			// Normalizes the longitude into [-π, π); for example 190° (about 3.316 rad) plus 3π,
			// mod 2π, minus π comes out at -170°.
			lon2 = (lon2 + 3 * Math.PI) % (Math.PI * 2) - Math.PI;
			// If either computed coordinate is exactly zero, a default 0,0 position is returned
			// instead of the computed point.
			if (lat2 == 0.0 || lon2 == 0.0)
			{
				retVal = new GpsPosition();
			}
			else
			{
				retVal = new GpsPosition(RadianToDegree(lat2), RadianToDegree(lon2));
			}
			return retVal;

		}

		/// <summary>
		/// Returns the distance in meters between two locations
		/// </summary>
		/// <param name="destLoc"></param>
		/// <returns></returns>
		public double HaversineDistanceMeters(GpsPosition destLoc)
		{
			// A null destination gives a distance of 0.
			if (destLoc != null)
			{
				double R = 6371 * 1000; // Radius of earth in Meters

				double dLat = DegreeToRadians(destLoc.Latitude - Latitude);
				double dLon = DegreeToRadians(destLoc.Longitude - Longitude);
				double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
						Math.Cos(DegreeToRadians(Latitude)) * Math.Cos(DegreeToRadians(destLoc.Latitude)) *
						Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
				// Min(1, …) keeps Asin within its domain when rounding pushes sqrt(a) slightly
				// above 1.
				double c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
				// For example, two points 0.001° of latitude apart give c ≈ 1.745e-5 rad, which is
				// about 111 m.
				return R * c;
			}
			return 0;
		}

		/// <summary>
		/// Convert degrees to radians
		/// </summary>
		/// <param name="angle"></param>
		/// <returns></returns>
		public static double DegreeToRadians(double angle)
		{
			return Math.PI * angle / 180.0;
		}

		/// <summary>
		/// Convert radians to degrees
		/// </summary>
		/// <param name="angle"></param>
		/// <returns></returns>
		public static double RadianToDegree(double angle)
		{
			return (angle * (180.0 / Math.PI));
		}

		/// <summary>
		/// Treats latitude as x and longitude as y on a flat plane and returns the point on the
		/// polyline closest to position. Each segment is scored by its distance to position and the
		/// closest one is interpolated; with fewer than two locations the result is 0,0.
		/// </summary>
		public static GpsPosition GetClosestPointOnLines(GpsPosition position, List<GpsPosition> locations)
		{
			double? RangeMin = null; // Anything infront of the userpoint or behind the first leg line is out of play
			double ratio = 0.0;
			double lat = 0.0;
			double lng = 0.0;
			int index = 0;

			if (locations != null && locations.Count > 1)
			{
				// skip the first position since we need two to define a line
				for (int i = 1; i < locations.Count; i++)
				{
					double distanceToLine;
					// For a segment that is not vertical in this plane, this is the perpendicular
					// distance to the infinite line through it, with longitude expressed as slope
					// times latitude plus intercept.
					if (locations[i].Latitude != (locations[i - 1].Latitude))
					{
						var slope = ((locations[i].Longitude - locations[i - 1].Longitude) /
							(locations[i].Latitude - locations[i - 1].Latitude));
						var intercept = locations[i].Longitude - (slope * locations[i].Latitude);
						distanceToLine = Math.Abs((slope * position.Latitude) + intercept - position.Longitude) / Math.Sqrt((slope * slope) + 1);
					}
					else
					{
						// Both endpoints share a latitude, so the line is latitude = constant and
						// the distance is the latitude difference.
						distanceToLine = Math.Abs(position.Latitude - locations[i].Latitude);
					}

					// LineMag, U1 and U2 are squared lengths: the segment itself, and position to
					// locations[i] and to locations[i-1].
					var LineMag = Math.Pow(locations[i].Longitude - locations[i - 1].Longitude, 2) + Math.Pow(locations[i].Latitude - locations[i - 1].Latitude, 2);
					var U1 = Math.Pow(locations[i].Longitude - position.Longitude, 2) + Math.Pow(locations[i].Latitude - position.Latitude, 2);
					var U2 = Math.Pow(locations[i - 1].Longitude - position.Longitude, 2) + Math.Pow(locations[i - 1].Latitude - position.Latitude, 2);

					var Du2 = Math.Pow(distanceToLine, 2);
					// With a and b the along-line distances from the foot of the perpendicular to
					// the endpoints, dU is a²+b². Inside the segment a+b=L, so dU = L²−2ab ≤ L².
					// dU exceeds LineMag only when the foot lies beyond an endpoint.
					var dU = U1 - Du2 + U2 - Du2;

					if (dU > LineMag)
					{
						// When the foot lies outside the segment, the distance becomes that to the
						// nearer endpoint.
						distanceToLine = Math.Sqrt(Math.Min(U1, U2));
					}

					// Only a segment strictly closer than the best so far replaces it; on a tie
					// the earlier segment is kept.
					if (RangeMin != null && RangeMin <= distanceToLine)
					{
						continue;
					}

					if (dU > LineMag)
					{
						// Ratio 0 snaps to locations[i-1], whose squared distance is U2, and ratio
						// 1 snaps to locations[i].
						if (U2 < U1)
						{
							ratio = 0;
						}
						else
						{
							ratio = 1;
						}
					}
					else
					{
						// Along-line distance from locations[i-1] to the foot, divided by the
						// segment length, which gives a value between 0 and 1.
						ratio = (Math.Sqrt(U2 - Du2) / Math.Sqrt(LineMag));
					}

					RangeMin = distanceToLine;
					index = i;
				}

				// Interpolates from locations[index-1] toward locations[index]; for example ratio
				// 0.25 between (0,0) and (4,8) gives (1,2).
				double latdiff = locations[index - 1].Latitude - locations[index].Latitude;
				double lngdiff = locations[index - 1].Longitude - locations[index].Longitude;
				lat = locations[index - 1].Latitude - (latdiff * ratio);
				lng = locations[index - 1].Longitude - (lngdiff * ratio);

			}

			return new GpsPosition(lat, lng);

		}


		#endregion

	}
}
