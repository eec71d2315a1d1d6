/*
 * Shows an image downloaded from a URL in a popup, drawn on a SkiaSharp canvas that can be zoomed
 * by pinching, moved by panning and refitted by tapping. While the page is shown it asks, by
 * MessagingCenter, for free rotation, and for portrait again when it goes away. Gesture handlers
 * and size changes compute a new scale and offset and pass them to UpdateImageProperties, which
 * stores them and invalidates the canvas so PaintSurface redraws. A null scale means the next
 * paint fits and centers the image again.
 */
using ZaldeTra.Components;
using ZaldeTra.Messages;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZaldeTra.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewImageModalPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Stays null until a download decodes; until then the canvas is only cleared.
        /// </summary>
        SKBitmap viewImage;
        string url;
        SKImageInfo screenInfo;
        /// <summary>
        /// Null asks the next paint for a fit-to-screen scale and a centered position; any other
        /// value is the canvas zoom factor.
        /// </summary>
        float? scale = 0;
        /// <summary>
        /// Offsets are in unscaled bitmap units because the canvas is scaled before drawing, so on
        /// screen the bitmap starts at xPos * scale.
        /// </summary>
        float xPos;
        float yPos;

        /// <summary>
        /// Offset when a pan starts; the gesture's running totals are added to it.
        /// </summary>
        float xStart, yStart;
        /// <summary>
        /// Fractions of the image width and height under the screen center when a pinch starts, so
        /// that point can stay centered while zooming.
        /// </summary>
        float xPosPct, yPosPct;
        /// <summary>
        /// Running pan updates are applied only after a Started has been seen.
        /// </summary>
        bool panStart;


        public ViewImageModalPage(string imageUrl)
        {
            url = imageUrl;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A rotation changes the page size, which reaches OnSizeAllocated and refits the
            // image.
            MessagingCenter.Send<ScreenOrientationMessage>(new ScreenOrientationMessage() { RequestedOrientation = ScreenOrientationEnum.Unspecified }, "ScreenOrientationMode");

            LoadImageFromUrl();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Send<ScreenOrientationMessage>(new ScreenOrientationMessage() { RequestedOrientation = ScreenOrientationEnum.Portrait }, "ScreenOrientationMode");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The null scale makes the next paint refit for the new size, overwriting these zero
            // coordinates.
            UpdateImageProperties(0, 0);
        }

        async void LoadImageFromUrl()
        {
            try
            {
                if (!string.IsNullOrEmpty(url))
                {
                    // Loading popup shown for the download; on any failure the catch clears the
                    // whole popup stack, not only this indicator.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ActivityModalPage(), true);
                    var client = new HttpClient();
                    var imageBytes = await client.GetByteArrayAsync(url);
                    // An empty response leaves viewImage unchanged and only removes the indicator.
                    if (imageBytes.Length > 0)
                    {
                        using (var imageStream = new System.IO.MemoryStream(imageBytes))
                        {
                            viewImage = SKBitmap.Decode(imageStream);
                            UpdateImageProperties(0, 0);
                        }
                    }
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
            }
            catch
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
            }
        }

        void screenCanvas_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);

            screenInfo = args.Info;

            if (viewImage != null)
            {
                if (!scale.HasValue)
                {
                    scale = GetDefaultScale(screenInfo, viewImage);
                    // Screen 1000x800, image 2000x1000: scale 0.5, xPos (500 - 500) / 0.5 = 0,
                    // yPos (400 - 250) / 0.5 = 300, so the image spans screen rows 150 to 650.
                    xPos = (float)((screenInfo.Width / 2 - (viewImage.Width / 2 * scale)) / scale);
                    yPos = (float)((screenInfo.Height / 2 - (viewImage.Height / 2 * scale)) / scale);
                }
                
                // The scale multiplies the offset as well as the bitmap, which is why offsets are
                // kept divided by scale.
                canvas.Scale(scale.Value);
                canvas.DrawBitmap(viewImage, xPos, yPos);
                canvas.ResetMatrix();
            }
        }

        private float GetDefaultScale(SKImageInfo info, SKBitmap srcImage)
        {
            float result = 0;
            float scaleX = (float)info.Width / srcImage.Width;
            float scaleY = (float)info.Height / srcImage.Height;
            // The smaller ratio makes the whole image fit; the other axis gets empty margins.
            if (scaleY < scaleX)
            {
                result = scaleY;
            }
            else
                result = scaleX;
            return result;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Refits and recenters on the next paint, undoing zoom and pan.
            UpdateImageProperties(0, 0);
            System.Console.WriteLine("TapGestureRecognizer_Tapped");
        }

        private void PinchGestureRecognizer_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    if (scale.HasValue)
                    {
                        // Screen width 1000, xPos 0, scale 0.5, image 2000: (500 - 0) / 1000 =
                        // 0.5, the middle of the image.
                        xPosPct = (float)(((screenInfo.Width * 0.5) - (xPos * scale.Value)) / (viewImage.Width * scale.Value));
                        yPosPct = (float)(((screenInfo.Height * 0.5) - (yPos * scale.Value)) / (viewImage.Height * scale.Value));
                    }
                    System.Console.WriteLine("PinchGestureRecognizer_PinchUpdated Start");
                    break;
                case GestureStatus.Running:
                    if (scale.HasValue)
                    {
                        float screenCenterX = screenInfo.Width / 2;
                        float screenCenterY = screenInfo.Height / 2;

                        // In Xamarin.Forms e.Scale is the change since the previous update, so
                        // multiplying it into the stored scale accumulates the zoom.
                        float newScale = scale.Value  *(float)e.Scale;

                        float deltaX = xPosPct * viewImage.Width * newScale;
                        float deltaY = yPosPct * viewImage.Height * newScale;

                        // Width 1000, fraction 0.5, image 2000, newScale 1: deltaX 1000, newX (500
                        // - 1000) / 1 = -500, keeping the image middle at screen x 500.
                        float newX = (screenCenterX - deltaX) / newScale;
                        float newY = (screenCenterY - deltaY) / newScale;

                        UpdateImageProperties(newX, newY, newScale);
                    }
                    System.Console.WriteLine("PinchGestureRecognizer_PinchUpdated Running");
                    break;
                case GestureStatus.Completed:
                    System.Console.WriteLine("PinchGestureRecognizer_PinchUpdated Completed");
                    break;
            }
        }

        void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    xStart = xPos;
                    yStart = yPos;
                    panStart = true;
                    System.Console.WriteLine("PanGestureRecognizer_PanUpdated Start");
                    break;
                case GestureStatus.Running:
                    if (scale.HasValue && panStart)
                    {
                        // TotalX and TotalY count from the start of the gesture, so they are added
                        // to the start position, not to the current one. They are in
                        // device-independent units: the canvas's pixels per unit turn them into
                        // canvas pixels, and dividing by scale into bitmap units.
                        float pixelsPerUnit = screenInfo.Width / (float)screenCanvas.Width;
                        UpdateImageProperties((float)e.TotalX * pixelsPerUnit / scale.Value + xStart, (float)e.TotalY * pixelsPerUnit / scale.Value + yStart, scale);
                    }
                    System.Console.WriteLine("PanGestureRecognizer_PanUpdated Running");
                    break;
                case GestureStatus.Completed:
                    panStart = false;
                    System.Console.WriteLine("PanGestureRecognizer_PanUpdated Completed");
                    break;
            }
        }

        void UpdateImageProperties(float x, float y, float? newScale = null)
        {
            xPos = x;
            yPos = y;
            // A call without a scale stores null, so the next paint replaces x and y with the
            // fitted, centered values.
            scale = newScale;

            // Schedules PaintSurface, which draws with the values just stored.
            screenCanvas.InvalidateSurface();
        }

        async void btnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            // Removes the topmost popup from the popup stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
