/*
 * Small value holders for map drawing. GeoPoint keeps a latitude and longitude as lat and lng,
 * PixPoint a float X/Y point, and Bounds a rectangle given by its X/Y origin, width and height.
 * Each class has a parameterless constructor that leaves every value at zero and another that sets
 * them all.
 */
namespace ZaldeTra.Components
{
    public class GeoPoint
    {
        public double lat { get; set; }
        public double lng { get; set; }

        public GeoPoint()
        {

        }

        public GeoPoint(double latitude, double longitude)
        {
            lat = latitude;
            lng = longitude;
        }
    }

    public class PixPoint
    {
        public float X { get; set; }
        public float Y { get; set; }

        public PixPoint()
        {

        }

        public PixPoint(float xPos, float yPos)
        {
            X = xPos;
            Y = yPos;
        }
    }

    public class Bounds
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public Bounds()
        {
        }

        public Bounds(float xPos, float yPos, float width, float height)
        {
            X = xPos;
            Y = yPos;
            Width = width;
            Height = height;
        }

    }
}
