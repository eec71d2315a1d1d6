/*
 * SkiaSharp helpers that redraw images upright. Reorient decodes image bytes and reads the encoded
 * origin (EXIF orientation). It draws the bitmap onto a new surface with the matching flip or
 * rotation, swapping width and height for the four quarter-turn origins, and re-encodes the result
 * as JPEG at quality 90. Rotate draws a bitmap turned by any angle in degrees about its centre
 * onto a new bitmap sized to the rotated bounding box.
 */
using System;
using SkiaSharp;

namespace ZaldeTra.Components
{
    public class ImageHelpers
    {
        const int Quality = 90;
        public static byte[] Reorient(byte[] data)
        {
            using (var memoryStream = new SKMemoryStream(data))
            using (var codec = SKCodec.Create(memoryStream))
            using (var bitmap = SKBitmap.Decode(codec))
            {
                // These are the output surface dimensions. The transform lambdas capture these
                // variables rather than their current values, so they see the swapped sizes
                // assigned in the quarter-turn cases.
                int useWidth = bitmap.Width;
                int useHeight = bitmap.Height;

                // TopLeft and unrecognized origins keep this no-op, so the image is only
                // re-encoded.
                Action<SKCanvas> transform = canvas => { };

                switch (codec.EncodedOrigin)
                {
                    case SKEncodedOrigin.TopRight:
                        // Mirrors left to right about the centre.
                        transform = canvas => canvas.Scale(-1, 1, useWidth / 2, useHeight / 2);
                        break;

                    case SKEncodedOrigin.BottomRight:
                        // Turns the image upside down about the centre.
                        transform = canvas => canvas.RotateDegrees(180, useWidth / 2, useHeight / 2);
                        break;

                    case SKEncodedOrigin.BottomLeft:
                        // Mirrors top to bottom about the centre.
                        transform = canvas => canvas.Scale(1, -1, useWidth / 2, useHeight / 2);
                        break;

                    case SKEncodedOrigin.LeftTop:
                        useWidth = bitmap.Height;
                        useHeight = bitmap.Width;
                        // The bitmap is drawn stretched into the swapped rectangle. Scaling by
                        // useHeight/useWidth and useWidth/useHeight about the centre restores its
                        // proportions, the 90° rotation then lays it across the surface, and the
                        // signs of the two scale factors choose which of the four transposed
                        // orientations results.
                        transform = canvas =>
                        {
                            canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                            canvas.Scale(useHeight * 1f / useWidth, -useWidth * 1f / useHeight, useWidth / 2, useHeight / 2);
                        };
                        break;

                    case SKEncodedOrigin.RightTop:
                        useWidth = bitmap.Height;
                        useHeight = bitmap.Width;
                        transform = canvas =>
                        {
                            canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                            canvas.Scale(useHeight * 1f / useWidth, useWidth * 1f / useHeight, useWidth / 2, useHeight / 2);
                        };
                        break;

                    case SKEncodedOrigin.RightBottom:
                        useWidth = bitmap.Height;
                        useHeight = bitmap.Width;
                        transform = canvas =>
                        {
                            canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                            canvas.Scale(-useHeight * 1f / useWidth, useWidth * 1f / useHeight, useWidth / 2, useHeight / 2);
                        };
                        break;

                    case SKEncodedOrigin.LeftBottom:
                        useWidth = bitmap.Height;
                        useHeight = bitmap.Width;
                        transform = canvas =>
                        {
                            canvas.RotateDegrees(90, useWidth / 2, useHeight / 2);
                            canvas.Scale(-useHeight * 1f / useWidth, -useWidth * 1f / useHeight, useWidth / 2, useHeight / 2);
                        };
                        break;

                    case SKEncodedOrigin.TopLeft:
                    default:
                        break;
                }

                var rotatedInfo = new SKImageInfo(useWidth, useHeight);

                using (var surface = SKSurface.Create(rotatedInfo))
                using (var paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.FilterQuality = SKFilterQuality.High;

                    transform(surface.Canvas);
                    // Draws into the whole surface rectangle; for the unswapped origins this
                    // matches the bitmap's own size.
                    surface.Canvas.DrawBitmap(bitmap, rotatedInfo.Rect, paint);
                    surface.Canvas.Flush();
                    using (var image = surface.Snapshot())
                    {
                        return image.Encode(SKEncodedImageFormat.Jpeg, Quality).ToArray();
                    }
                }
            }
        }
        /// <summary>
        /// The new size is the bounding box of the rotated rectangle; for example a 100×50 bitmap
        /// gives 50×100 at 90° and about 106×106 at 45°.
        /// </summary>
        public static SKBitmap Rotate(SKBitmap bitmap, double angle)
        {
            double radians = Math.PI * angle / 180;
            float sine = (float)Math.Abs(Math.Sin(radians));
            float cosine = (float)Math.Abs(Math.Cos(radians));
            int originalWidth = bitmap.Width;
            int originalHeight = bitmap.Height;
            int rotatedWidth = (int)(cosine * originalWidth + sine * originalHeight);
            int rotatedHeight = (int)(cosine * originalHeight + sine * originalWidth);

            var rotatedBitmap = new SKBitmap(rotatedWidth, rotatedHeight);

            using (var canvas = new SKCanvas(rotatedBitmap))
            {
                // Moves the origin to the new centre, rotates about it, then shifts back by half
                // the original size so the bitmap is drawn centred; the halves use integer
                // division.
                canvas.Translate(rotatedWidth / 2, rotatedHeight / 2);
                canvas.RotateDegrees((float)angle);
                canvas.Translate(-originalWidth / 2, -originalHeight / 2);
                canvas.DrawBitmap(bitmap, new SKPoint());
            }
            return rotatedBitmap;
        }
    }
}
