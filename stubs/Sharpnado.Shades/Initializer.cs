// Stand-in for the Sharpnado.Shades package: no shadows are drawn here, so initializing does nothing.
namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static void Initialize(bool loggerEnable, bool debugLogEnable = false)
        {
        }
    }
}
