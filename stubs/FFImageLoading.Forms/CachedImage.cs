// Stand-in for the FFImageLoading.Forms package: CachedImage is a plain Xamarin.Forms Image.
namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}

namespace FFImageLoading
{
    public static class ImageService
    {
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
    }
}

namespace FFImageLoading.Transformations
{
    public class CircleTransformation
    {
    }
}
