/*
 * Lets the user load a photo from the gallery or camera, move and zoom it under a fixed crop frame
 * on a SkiaSharp canvas, and save a cropped bitmap that is passed to ImageUpdated subscribers. The
 * shared state is editImage plus scale, xPos and yPos. The image is drawn on a canvas scaled by
 * scale, at offset xPos/yPos in image units, so its on-screen left edge sits at xPos × scale. The
 * load, tap, pinch and pan handlers change that state through UpdateImageProperties and ask for a
 * repaint. PaintSurface fills in a fit-to-screen default whenever scale is null, draws the crop
 * frame, and records screenInfo and yOffset. Saving replays the same transform at DesiredWidth
 * resolution and cuts out the frame, so it relies on a paint having run with an image loaded.
 */
using ZaldeTra.Components;
using ZaldeTra.Messages;
using ZaldeTra.Models;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditImageModalPage : PopupPage
    {
        /// <summary>
        /// Raised once per save, even when no image was loaded; in that case EditedImage is null.
        /// </summary>
        public event EventHandler<EditImageModalPageResult> ImageUpdated;

        SKBitmap editImage;
        SKRect cropRect;
        SKImageInfo screenInfo;
        /// <summary>
        /// Null means "not yet fitted": the next paint replaces it and both offsets with the
        /// default fit-and-center values.
        /// </summary>
        float? scale = 0;
        float xPos;
        float yPos;

        /// <summary>
        /// Pan and pinch bookkeeping: the offsets at pan start, and the fraction of the image that
        /// sat at the screen center when a pinch began.
        /// </summary>
        private float xStart;
        private float yStart;
        private float xPosPct;
        private float yPosPct;
        private bool panStart;
        /// <summary>
        /// Top edge of the crop frame in canvas pixels, written by each paint that has an image and
        /// read when saving.
        /// </summary>
        private float? yOffset;
        public EditImageMode Mode { get; set; }
        /// <summary>
        /// Width in pixels of the saved image; the saved height follows from Mode.
        /// </summary>
        public int DesiredWidth { get; set; }

        public EditImageModalPage()
        {
            cropRect = new SKRect();
            DesiredWidth = 2048;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Asks subscribers of "ScreenOrientationMode" to lift the orientation lock while the
            // editor is shown; OnDisappearing asks for portrait again.
            MessagingCenter.Send(new ScreenOrientationMessage()
            {
                RequestedOrientation = ScreenOrientationEnum.Unspecified
            }, "ScreenOrientationMode");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The canvas size changes, so the image is refitted: scale goes back to null.
            UpdateImageProperties(0, 0);
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            var result = new EditImageModalPageResult();
            result.EditedImage = null;

            if (editImage != null)
            {
                 //First, scale and position image onto a bitmap based on the user input

                //Scale ratio of screen showing : image being cropped
                var screenCropRatio = (float)DesiredWidth / screenInfo.Width;

                //Padding added based on the crop area's vertical offset on screen
                var yPad = yOffset.Value * screenCropRatio;

                //Dims of new 'screen-cropped' bitmap
                var width = DesiredWidth;
                // Renders the whole visible canvas at output resolution. For example, 2048 / 1080
                // ≈ 1.896, so a 1920-pixel-high screen becomes about 3640 pixels.
                var height = (int)(screenInfo.Height * screenCropRatio);

                using var screenCrop = new SKBitmap(width, height);

                using (var canvas = new SKCanvas(screenCrop))
                {
                    // White fills any part of the frame that the image does not cover.
                    canvas.Clear(SKColors.White);

                    // Same transform as the preview, multiplied by the resolution ratio, so the
                    // output matches what the user saw.
                    canvas.Scale(scale.Value * screenCropRatio);
                    canvas.DrawBitmap(editImage, xPos, yPos);
                }

                // Crop the 'screen-cropped' image according to crop type
                int imageWidth;
                int imageHeight;
                // Circular output is square; otherwise the 1.78 aspect applies, e.g. 2048 / 1.78 =
                // 1150.56, truncated to 1150.
                if (Mode == EditImageMode.Circular)
                {
                    imageWidth = width;
                    imageHeight = width;
                }
                else
                {
                    imageWidth = width;
                    imageHeight = (int)(width / 1.78);
                }

                // The bitmap belongs to the result and is not disposed here, unlike screenCrop.
                result.EditedImage = new SKBitmap(imageWidth, imageHeight);
                using (var canvas = new SKCanvas(result.EditedImage))
                {
                    using (var path = new SKPath())
                    {
                        if (Mode == EditImageMode.Circular)
                        {
                            // A corner radius of half the side turns the square into a full
                            // circle, and the clip masks everything outside it.
                            var roundRect = new SKRoundRect(new SKRect(0, 0, imageWidth, imageHeight), imageWidth / 2);
                            path.AddRoundRect(roundRect);
                            canvas.ClipPath(path, SKClipOperation.Intersect, false);
                        }

                        // Shifting up by the scaled frame offset puts the frame's top edge at row
                        // 0; anything below imageHeight is cut off.
                        canvas.DrawBitmap(screenCrop, 0, -yPad);
                    }
                }
            }

            if (ImageUpdated != null)
            {
                ImageUpdated(this, result);
            }

            // The popup closes after the event has fired, so handlers see the result before the
            // page goes away.
            await PopupNavigation.Instance.PopAsync();
        }

        async void btnPickImage_Clicked(object sender, EventArgs e)
        {
            try
            {
                var result = await MediaPicker.PickPhotoAsync(new MediaPickerOptions
                {
                    Title = ZaldeTra.Resources.Language.please_select_a_photo
                });

                if (result != null)
                {
                    // The picked file is buffered whole in memory, passed through
                    // ImageHelpers.Reorient, and the returned bytes are decoded.
                    using var stream = await result.OpenReadAsync();
                    using (var origStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(origStream);

                        var bytes = origStream.ToArray();

                        var rotatedBytes = ImageHelpers.Reorient(bytes);
                        using (var rotatedStream = new MemoryStream(rotatedBytes))
                        {
                            editImage = SKBitmap.Decode(rotatedStream);
                        }
                    }

                    // Resets scale to null so the new image is fitted and centered on the next
                    // paint.
                    UpdateImageProperties(0, 0);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged to the console; the page stays open.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as btnPickImage_Clicked, but the photo comes from the camera.
        /// </summary>
        async void btnTakeImage_Clicked(object sender, EventArgs e)
        {
            try
            {
                var result = await MediaPicker.CapturePhotoAsync();

                if (result != null)
                {
                    using var stream = await result.OpenReadAsync();
                    using (var origStream = new MemoryStream())
                    {
                        await stream.CopyToAsync(origStream);

                        var bytes = origStream.ToArray();

                        var rotatedBytes = ImageHelpers.Reorient(bytes);
                        using (var rotatedStream = new MemoryStream(rotatedBytes))
                        {
                            editImage = SKBitmap.Decode(rotatedStream);
                        }
                    }

                    UpdateImageProperties(0, 0);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        void screenCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var canvas = args.Surface.Canvas;

            canvas.Clear(SKColors.LightGray);
            // Kept for the gesture handlers and for saving, which all work in these canvas pixels
            // rather than view units.
            screenInfo = args.Info;

            if (editImage == null) return;


            if (scale == null)
            {
                scale = GetDefaultScale(screenInfo, editImage);

                // Centers the image. For a 1080×1920 canvas and a 4000×3000 image, scale = 0.27,
                // so xPos = (540 − 540) / 0.27 = 0 and yPos = (960 − 405) / 0.27 ≈ 2056. The
                // divisions by 2 are integer divisions.
                xPos = (screenInfo.Width / 2 - ((editImage.Width / 2) * scale.Value)) / scale.Value;
                yPos = (screenInfo.Height / 2 - ((editImage.Height / 2) * scale.Value)) / scale.Value;
            }

            canvas.Scale(scale.Value);
            canvas.DrawBitmap(editImage, xPos, yPos);

            // The crop frame and grid are drawn in raw canvas pixels, unaffected by the image
            // zoom.
            canvas.ResetMatrix();

            using var paint = new SKPaint();
            paint.Color = SKColors.White;
            paint.StrokeWidth = 10;
            paint.Style = SKPaintStyle.Stroke;
            // Dashes of 20 pixels with gaps of 10, with a phase of 25.
            paint.PathEffect = SKPathEffect.CreateDash(new float[] { 20, 10 }, 25);

            if (Mode == EditImageMode.Circular)
            {
                
                // Vertically centers a frame about one screen width tall; e.g. 960 − 540 = 420 on
                // a 1080×1920 canvas.
                yOffset = (screenInfo.Height / 2) - (screenInfo.Width / 2);
                cropRect = new SKRect
               {
                   Left = 5,
                   Top = (float)yOffset,
                   Right = screenInfo.Width - 10,
                   Bottom = (float)yOffset + screenInfo.Width - 10
               };

                var roundRect = new SKRoundRect(cropRect, cropRect.Width / 2f);

                canvas.Save();
                // With Difference, the grid appears only outside the frame, so the area that will
                // be saved shows the image without lines.
                canvas.ClipRoundRect(roundRect, SKClipOperation.Difference, false);
                DrawGridlines(canvas, screenInfo);
                canvas.Restore();

                canvas.DrawRoundRect(roundRect, paint);
            }
            else
            {
                // Centers a 1.78-aspect frame; for 1080×1920, 960 − 303.37 = 656.63, truncated to
                // 656.
                yOffset = (int)((screenInfo.Height / 2) - ((screenInfo.Width / 1.78) / 2));
                cropRect = new SKRect
                {
                    Left = 5,
                    Top = (float)yOffset,
                    Right = screenInfo.Width - 10,
                    Bottom = (float)(yOffset + (screenInfo.Width / 1.78))
                };

                canvas.Save();
                canvas.ClipRect(cropRect, SKClipOperation.Difference, false);
                DrawGridlines(canvas, screenInfo);
                canvas.Restore();

                canvas.DrawRect(cropRect, paint);
            }
        }

        /// <summary>
        /// Takes the smaller of the two ratios, so the whole image fits inside the canvas. A
        /// 4000×3000 image on 1080×1920 gets min(0.27, 0.64) = 0.27.
        /// </summary>
        private float GetDefaultScale(SKImageInfo info, SKBitmap srcImage)
        {
            var wScale = (float)info.Width / srcImage.Width;
            var hScale = (float)info.Height / srcImage.Height;

            return hScale < wScale ? hScale : wScale;
        }

        private void DrawGridlines(SKCanvas canvas, SKImageInfo info)
        {
            //Draw a grid behind the avatar to make it easier to see the position difference
            using var paint = new SKPaint
            {
                TextSize = 100,
                IsAntialias = true,
                StrokeWidth = 2,
                Color = SKColor.Parse("#C1C1C1"),
            };

            paint.StrokeWidth = 1;

            paint.Style = SKPaintStyle.Stroke;
            // Lines every 20 canvas pixels, in both directions, across the whole canvas.
            for (int h = 0; h < info.Height; h += 20)
            {
                canvas.DrawLine(new SKPoint { X = 0, Y = h }, new SKPoint { X = info.Width, Y = h }, paint);
            }

            for (int w = 0; w < info.Width; w += 20)
            {
                canvas.DrawLine(new SKPoint { X = w, Y = 0 }, new SKPoint { X = w, Y = info.Height }, paint);
            }
        }

        /// <summary>
        /// The (0, 0) values are discarded; the reset comes from the null scale, which the next
        /// paint replaces with the fitted defaults.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            //Reset position & scale to default
            UpdateImageProperties(0, 0);
        }

        private void PinchGestureRecognizer_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    if (scale != null)
                    {
                        // Stores which fraction of the image width and height lies under the
                        // screen center, so zooming keeps that point fixed.
                        xPosPct = (float)(((screenInfo.Width * 0.5) - (xPos * scale.Value)) / (editImage.Width * scale.Value));
                        yPosPct = (float)(((screenInfo.Height * 0.5) - (yPos * scale.Value)) / (editImage.Height * scale.Value));
                    }

                    Console.WriteLine("PinchGestureRecognizer_PinchUpdated Start");
                    break;

                case GestureStatus.Running:
                    //Perform preview output

                    if (scale != null)
                    {
                        var centerX = screenInfo.Width / 2;
                        var centerY = screenInfo.Height / 2;

                        // Multiplied into the stored scale on every update, so the zoom builds up
                        // across the gesture.
                        var newScale = scale.Value * (float)e.Scale;

                        var newXPos = xPosPct * editImage.Width * newScale;
                        var newYPos = yPosPct * editImage.Height * newScale;


                        // Solves for the offset that puts the stored fraction back at the center.
                        // With fraction 0.5, a 4000-pixel width and scale 0.54: (540 − 1080) /
                        // 0.54 = −1000, and −1000 × 0.54 + 1080 = 540.
                        float newXOffset = (centerX - newXPos) / newScale;
                        float newYOffset = (centerY - newYPos) / newScale;

                        UpdateImageProperties(newXOffset, newYOffset, newScale);
                    }

                    Console.WriteLine("PinchGestureRecognizer_PinchUpdated Running");
                    break;

                case GestureStatus.Completed:
                    Console.WriteLine("PinchGestureRecognizer_PinchUpdated Completed");
                    break;
            }
        }

        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Totals in Running are relative to the gesture start, so the offsets are
                    // taken from here each time rather than added to step by step.
                    xStart = xPos;
                    yStart = yPos;

                    panStart = true;
                    break;
                case GestureStatus.Running:

                    // The panStart guard ignores Running updates that arrive without a preceding
                    // Started.
                    if (scale != null && panStart)
                    {
                        // Finger movement is in device-independent units. The canvas's pixels per
                        // unit turn it into screen pixels, and dividing by scale into image-space
                        // offset.
                        float pixelsPerUnit = screenInfo.Width / (float)screenCanvas.Width;
                        // For example, 1080 canvas pixels on a 360-unit view gives 3; a 10-unit
                        // drag at scale 0.5 moves the image 60 image units. The scale is passed
                        // through so it is not reset.
                        UpdateImageProperties((float)e.TotalX * pixelsPerUnit / scale.Value + xStart, (float)e.TotalY * pixelsPerUnit / scale.Value + yStart, scale);
                    }
                    break;

                case GestureStatus.Completed:
                    panStart = false;
                    Console.WriteLine("PanGestureRecognizer_PanUpdated Completed");
                    break;

            }
        }


        private void UpdateImageProperties(float x, float y, float? newScale = null)
        {
            xPos = x;
            yPos = y;
            // Leaving newScale out sets scale to null, so the next paint overwrites x and y with
            // the fitted defaults.
            scale = newScale;

            screenCanvas.InvalidateSurface();
        }

        private void btnRotateImage_Clicked(object sender, EventArgs e)
        {
            if (editImage != null)
            {
                // The current scale and offsets are kept, so the rotated image is not refitted.
                editImage = ImageHelpers.Rotate(editImage, 90);
                screenCanvas.InvalidateSurface();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Send(new ScreenOrientationMessage()
            {
                RequestedOrientation = ScreenOrientationEnum.Portrait
            }, "ScreenOrientationMode");
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
