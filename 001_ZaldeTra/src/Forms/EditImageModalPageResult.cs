/*
 * Wraps one settable SkiaSharp bitmap as a result object.
 */
using SkiaSharp;

namespace ZaldeTra.Forms
{
    public class EditImageModalPageResult
    {
        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public SKBitmap EditedImage { get; set; }
    }
}
