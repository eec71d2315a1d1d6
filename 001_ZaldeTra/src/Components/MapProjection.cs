using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeTra.Components
{
    /// <summary>
    /// Web-Mercator pixel projection at a zoom level with 256-pixel tiles: X grows east and Y
    /// south, so zoom 18 gives a world 256 * 2^18 pixels wide. Angles are in degrees and a
    /// positive rotation turns clockwise on screen, as SKCanvas.RotateDegrees does.
    /// </summary>
    public class MapProjection
    {
        private readonly double size;

        public MapProjection(double zoom)
        {
            size = 256 * Math.Pow(2, zoom);
        }

        public PixPoint FromCoordinatesToPixel(GeoPoint point)
        {
            double sinLat = Math.Sin(GpsPosition.DegreeToRadians(point.lat));
            return new PixPoint((float)((point.lng + 180) / 360 * size), (float)((0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size));
        }

        public GeoPoint FromPixelToCoordinates(PixPoint point)
        {
            return new GeoPoint(GpsPosition.RadianToDegree(Math.Atan(Math.Sinh(Math.PI * (1 - 2 * point.Y / size)))), point.X / size * 360 - 180);
        }

        /// <summary>
        /// Initial great-circle bearing from the first point to the second, 0 to 360 clockwise
        /// from north.
        /// </summary>
        public static double GetBearing(double lat1, double lng1, double lat2, double lng2)
        {
            return (new GpsPosition(lat1, lng1).Bearing(new GpsPosition(lat2, lng2)) + 360) % 360;
        }

        public static PixPoint RotatePoint(PixPoint point, PixPoint center, double degrees)
        {
            double angle = GpsPosition.DegreeToRadians(degrees), dx = point.X - center.X, dy = point.Y - center.Y;
            return new PixPoint((float)(center.X + dx * Math.Cos(angle) - dy * Math.Sin(angle)), (float)(center.Y + dx * Math.Sin(angle) + dy * Math.Cos(angle)));
        }

        public static Bounds GetBounds(List<PixPoint> points)
        {
            float minX = points.Min(p => p.X), minY = points.Min(p => p.Y);
            return new Bounds(minX, minY, points.Max(p => p.X) - minX, points.Max(p => p.Y) - minY);
        }
    }
}
