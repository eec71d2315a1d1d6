/*
 * Draws the GPS page's two SkiaSharp canvases and handles its buttons and hole picker. The map
 * canvas fits the current hole's image to the screen and applies pan and zoom. It then marks the
 * player and feature distances in image space and adds a screen-space panel with front/middle/back
 * green distances, GPS accuracy and a crosshair. The distance canvas shows either the green
 * distances or one hazard feature's carry/reach distances, chosen by currentFeature. Both paint
 * handlers write the shared screenInfo field. The map handler reads CenterToGreen and
 * CenterToCurrent after DecorateHoleImage has updated them earlier in the same paint.
 */
namespace ZaldeTra.Forms
{
    using ZaldeTra.Components;
    using ZaldeTra.Messages;
    using ZaldeTra.Models;
    using Microcharts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class GpsPage : ContentPage
    {
        /// <summary>
        /// Shuts down GPS tracking and leaves the page; async void, so a failure after an await
        /// surfaces on the synchronization context rather than to a caller.
        /// </summary>
        private async void Close_Page()
        {
            // When GPS is already disabled, the stop message and all unsubscribes are skipped and
            // the page is only popped.
            var gpsStatus = await ZaldeTra.Components.Utilities.GetCurrentGpsStatus();
            if (gpsStatus != GpsStatus.Disabled)
            {
                // The stop request goes out while this page is still subscribed to GpsStopService,
                // then every GPS and resume subscription is removed so the popped page receives no
                // further location or error messages.
                MessagingCenter.Send<GpsStopServiceMessage>(new GpsStopServiceMessage(), "GpsStopService");
                MessagingCenter.Unsubscribe<GpsUpdateLocationMessage>(this, "GpsUpdateLocation");
                MessagingCenter.Unsubscribe<GpsStartServiceMessage>(this, "GpsStartService");
                MessagingCenter.Unsubscribe<GpsStopServiceMessage>(this, "GpsStopService");
                MessagingCenter.Unsubscribe<GpsErrorMessage>(this, "GpsError");
                MessagingCenter.Unsubscribe<OnResumeNotificationMessage>(this, "OnResumeNotificationMessage");
            }

            // Popping runs in every case, with animation, after any stop handling above.
            await Navigation.PopAsync(true);
        }

        /// <summary>
        /// Opens the hole chooser as an Rg.Plugins popup and receives the choice through an event
        /// rather than a return value.
        /// </summary>
        private async void btnHoleNumber_Clicked(object sender, EventArgs e)
        {
            // Event Handler for the hole selection to get Modal Return Data
            ChooseHoleModalPage popup = new ChooseHoleModalPage();
            // Each click builds a fresh popup and attaches the handler only to that instance, so
            // handlers do not pile up on one popup.
            popup.ChooseHoleSelected += GpsPage_ChooseHoleSelected;
            // The popup gets the whole round's sequence so it can show the current position among
            // the holes in play.
            popup.SetCurrent(holeSequence);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);
        }
        /// <summary>
        /// Turns the popup's result into a position in the round (a HoleOrder) and passes it to
        /// UpdateHoleNumber; despite its name, holeNumber holds that order in both branches.
        /// </summary>
        private void GpsPage_ChooseHoleSelected(object sender, ChooseHoleModalPageResult selectedHole)
        {
            // A null result, such as a dismissed popup, leaves the current hole unchanged.
            if (selectedHole != null)
            {
                int holeNumber;
                if (selectedHole.Detect)
                {
                    // The closest hole number becomes its order in the round, the first at or after the current one;
                    // a closest hole outside the round keeps the current one.
                    int closestHole = GetClosestHole();
                    int currentOrder = GetSelectedHole().HoleOrder;
                    // OrderBy on a bool puts false (order at or after current) before true, and
                    // the sort is stable. Example: hole 3 appears at orders 3 and 12 and the
                    // current order is 5; order 12 sorts first and is chosen.
                    holeNumber = holeSequence.Where(h => h.HoleNumber == closestHole).OrderBy(h => h.HoleOrder < currentOrder).Select(h => h.HoleOrder).DefaultIfEmpty(currentOrder).First();
                }
                else
                {
                    // A manual pick already carries its order in the round, so it is used
                    // directly.
                    holeNumber = selectedHole.HoleOrder;
                }

                UpdateHoleNumber(holeNumber);
            }
        }
        /// <summary>
        /// Finds the course hole whose tee-to-green polyline passes nearest the current position
        /// and returns its HoleNumber, or 0 when the course has no holes.
        /// </summary>
        private int GetClosestHole()
        {
            int closestHoleNumber = 0;
            Double closestDistance = 99999;

            if (courseDetail.Holes != null)
            {
                if (courseDetail.Holes.Count > 0)
                {
                    // The running best starts as the first hole's pin distance instead of the
                    // 99999 placeholder, so a later hole wins only by being nearer than that.
                    closestHoleNumber = courseDetail.Holes[0].HoleNumber;
                    closestDistance = currentPosition.HaversineDistanceMeters(new GpsPosition(courseDetail.Holes[0].HoleLatitude, courseDetail.Holes[0].HoleLongitude));

                    // Each hole is reduced to a polyline of tee, pin, optional extra point and
                    // green, in that order, and the player's nearest point on it is measured.
                    foreach (CourseMapHole courseHole in courseDetail.Holes)
                    {
                        List<GpsPosition> line = new List<GpsPosition>();
                        line.Add(new GpsPosition(courseHole.TeeLatitude, courseHole.TeeLongitude));
                        line.Add(new GpsPosition(courseHole.HoleLatitude, courseHole.HoleLongitude));

                        // A zero latitude or longitude is treated as no extra point; both must be
                        // non-zero for the extra point to join the line.
                        if (courseHole.ExtraLatitude != 0 && courseHole.ExtraLongitude != 0)
                        {
                            line.Add(new GpsPosition(courseHole.ExtraLatitude, courseHole.ExtraLongitude));
                        }

                        line.Add(new GpsPosition(courseHole.GreenLatitude, courseHole.GreenLongitude));

                        // A null closest point leaves this hole out of the comparison.
                        GpsPosition p = GpsPosition.GetClosestPointOnLines(currentPosition, line);
                        if (p != null)
                        {
                            Double dist = currentPosition.HaversineDistanceMeters(p);
                            // The strict less-than means that on equal distances the earlier hole
                            // in courseDetail.Holes keeps the win.
                            if (dist < closestDistance)
                            {
                                closestHoleNumber = courseHole.HoleNumber;
                                closestDistance = dist;
                            }
                        }
                    }
                }
            }

            return closestHoleNumber;
        }

        /// <summary>
        /// The par/info button opens the scorecard only when scoring is enabled and does nothing
        /// otherwise.
        /// </summary>
        private void btnParInfo_Clicked(object sender, EventArgs e)
        {
            if (scoringEnabled)
            {
                ViewScorecard();
            }
        }

        /// <summary>
        /// Accepting the auto-advance prompt moves straight to the next hole.
        /// </summary>
        private void btnAutoAdvanceHoleNext_Clicked(object sender, EventArgs e)
        {
            MoveNextHole();
        }

        /// <summary>
        /// Cancelling clears the auto-advance start marker and hides the prompt panel.
        /// </summary>
        private void btnAutoAdvanceHoleCancel_Clicked(object sender, EventArgs e)
        {
            autoAdvanceStart = null;
            ContentViewAutoAdvanceHole.IsVisible = false;
        }

        /// <summary>
        /// Paints the hole map: background and grid first, then, when the selected hole has an
        /// image, the zoomed and panned image with its markers, then screen-space overlays.
        /// </summary>
        private void screenCanvas_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs args)
        {
            SkiaSharp.SKCanvas canvas = args.Surface.Canvas;
            // The clear and the grid below are drawn even when no hole image is available, so the
            // canvas never shows stale content.
            canvas.Clear(SkiaSharp.SKColor.Parse(mapPosition.BackgroundColor));

            DrawGridlines(canvas, args.Info);

            HoleSequenceItem currentHole = GetSelectedHole();

            if (courseDetail != null && currentHole != null)
            {
                CourseMapHole gpsHole = courseDetail.Holes.FirstOrDefault(h => h.HoleNumber == currentHole.HoleNumber);
                if (gpsHole != null)
                {
                    // Without an image nothing more is drawn, and screenInfo and the zoom are left
                    // as they were.
                    if (gpsHole.HoleImage == null)
                    {
                        return;
                    }

                    // screenInfo is shared with gridDistanceCanvas_PaintSurface and
                    // DrawHomeBackground, so it holds the size of whichever canvas painted last.
                    screenInfo = args.Info;

                    // FullScale is computed once per null reset, so later paints keep the user's
                    // Scale instead of refitting.
                    if (mapPosition.FullScale == null)
                    {
                        // set the initial zoom based on the size of the device and
                        // degree to which we want to fill it

                        float zoomAmtHoriz = (float)screenInfo.Width / gpsHole.HoleImage.Width;
                        float zoomAmtVert = (float)screenInfo.Height / gpsHole.HoleImage.Height;

                        // The smaller ratio fits the whole image on screen. Example: a 1080x1920
                        // screen and a 540x1280 image give 2.0 horizontally and 1.5 vertically, so
                        // 1.5 is used.
                        if (zoomAmtVert < zoomAmtHoriz)
                        {
                            mapPosition.FullScale = zoomAmtVert;
                        }
                        else
                        {
                            mapPosition.FullScale = zoomAmtHoriz;
                        }

                        mapPosition.Scale = (float)mapPosition.FullScale;
                    }

                    // These two translations centre the scaled image on the screen: move to the
                    // screen centre, then back by half the image's scaled width and height.
                    canvas.Translate(screenInfo.Width / 2, screenInfo.Height / 2);
                    canvas.Translate(-(gpsHole.HoleImage.Width * mapPosition.Scale) / 2, -(gpsHole.HoleImage.Height * mapPosition.Scale) / 2);

                    // The pan offset is applied before Scale, so xPos and yPos are in screen
                    // pixels and do not grow with zoom.
                    canvas.Translate(mapPosition.xPos, mapPosition.yPos);

                    // From here on drawing uses image-pixel coordinates, which DecorateHoleImage
                    // relies on.
                    canvas.Scale(mapPosition.Scale);

                    canvas.DrawBitmap(gpsHole.HoleImage, 0, 0);

                    // Markers are drawn under the same matrix as the image so they stay aligned
                    // with it. This call also refreshes CenterToGreen and CenterToCurrent, which
                    // are read further down.
                    DecorateHoleImage(canvas, gpsHole);
                    // The overlay that follows is placed in raw screen pixels, unaffected by pan
                    // or zoom.
                    canvas.ResetMatrix();

                    System.Console.WriteLine($"ScreenInfo.Width {screenInfo.Width}");

                    // Overlay sizes are scaled against a 1080-pixel-wide reference. Example: a
                    // 720-pixel screen gives about 0.667, so the 280x520 panel becomes about
                    // 187x347.
                    float uiScale = (float)screenInfo.Width / 1080;
                    using SkiaSharp.SKPaint panelPaint = new SkiaSharp.SKPaint
                    {
                        Style = SkiaSharp.SKPaintStyle.Fill,
                        IsAntialias = true,
                        Color = SkiaSharp.SKColor.Parse("#44222222")
                    };

                    // The panel's 10-pixel margin and 20-pixel corner radius are fixed and do not
                    // follow uiScale.
                    canvas.DrawRoundRect(10, 10, 280 * uiScale, 520 * uiScale, 20, 20, panelPaint);

                    DrawOutlinedText(canvas,
                            "GREEN",
                            42 * uiScale,
                            mapPosition.MapTextBackgroundColor,
                            mapPosition.MapTextColor,
                            new PixPoint(140 * uiScale + 10, 25 * uiScale + 10),
                            TextPointPosition.CenterMiddle);

                    // Each distance of 1000 or more, meters or yards, hides both its number and
                    // its letter, so far-away readings leave a gap in the panel.
                    if (mapPosition.BackDistance < 1000)
                    {
                        DrawOutlinedText(canvas,
                            mapPosition.BackDistance.ToString("0"),
                            135 * uiScale,
                            mapPosition.MapTextBackgroundColor,
                            mapPosition.MapTextColor,
                            new PixPoint(140 * uiScale + 10, 120 * uiScale + 10),
                            TextPointPosition.CenterMiddle);

                        DrawOutlinedText(canvas,
                            "B",
                            42 * uiScale,
                            mapPosition.MapTextBackgroundColor,
                            mapPosition.MapTextColor,
                            new PixPoint(20 * uiScale + 10, 120 * uiScale + 10),
                            TextPointPosition.CenterMiddle);
                    }

                    if (mapPosition.MiddleDistance < 1000)
                    {
                        DrawOutlinedText(canvas,
                            mapPosition.MiddleDistance.ToString("0"),
                            135 * uiScale,
                            mapPosition.MapTextBackgroundColor,
                            mapPosition.MapTextColor,
                            new PixPoint(140 * uiScale + 10, 270 * uiScale + 10),
                            TextPointPosition.CenterMiddle);

                        DrawOutlinedText(canvas,
                            "M",
                            42 * uiScale,
                            mapPosition.MapTextBackgroundColor,
                            mapPosition.MapTextColor,
                            new PixPoint(20 * uiScale + 10, 270 * uiScale + 10),
                            TextPointPosition.CenterMiddle);
                    }

                    if (mapPosition.FrontDistance < 1000)
                    {
                        DrawOutlinedText(canvas,
                            mapPosition.FrontDistance.ToString("0"),
                            135 * uiScale,
                            mapPosition.MapTextBackgroundColor,
                            mapPosition.MapTextColor,
                            new PixPoint(140 * uiScale + 10, 420 * uiScale + 10),
                            TextPointPosition.CenterMiddle);

                        DrawOutlinedText(canvas,
                            "F",
                            42 * uiScale,
                            mapPosition.MapTextBackgroundColor,
                            mapPosition.MapTextColor,
                            new PixPoint(20 * uiScale + 10, 420 * uiScale + 10),
                            TextPointPosition.CenterMiddle);

                    }

                    // GPS accuracy is drawn top right with a ± prefix, coloured by
                    // GetAccuracyColor, and only once a position exists.
                    if (currentPosition != null)
                    {
                        DrawOutlinedText(canvas,
                            "±" + currentPosition.Accuracy.ToString("0"),
                            80 * uiScale,
                            mapPosition.BackgroundColor,
                            this.GetAccuracyColor(currentPosition.Accuracy),
                            new PixPoint(screenInfo.Width - (80 * uiScale), 50 * uiScale),
                            TextPointPosition.CenterMiddle);
                    }

                    using SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint
                    {
                        TextSize = 100.0f,
                        IsAntialias = true,
                        Color = SkiaSharp.SKColor.Parse("#FF6A00")
                    };

                    // The crosshair stroke width follows uiScale, so it keeps the same weight
                    // relative to screen width.
                    paint.StrokeWidth = 6 * uiScale;
                    paint.Style = SkiaSharp.SKPaintStyle.Stroke;

                    // The crosshair marks the screen centre, which is the map point that
                    // CenterToGreen and CenterToCurrent measure from.
                    canvas.DrawLine(new SkiaSharp.SKPoint(0, screenInfo.Height / 2), new SkiaSharp.SKPoint(screenInfo.Width, screenInfo.Height / 2), paint);
                    canvas.DrawLine(new SkiaSharp.SKPoint(screenInfo.Width / 2, screenInfo.Height / 2 - (50 * uiScale)), new SkiaSharp.SKPoint(screenInfo.Width / 2, screenInfo.Height / 2 + (50 * uiScale)), paint);
                    canvas.DrawCircle(screenInfo.Width / 2, screenInfo.Height / 2, 30 * uiScale, paint);

                    paint.Style = SkiaSharp.SKPaintStyle.Fill;

                    // Centre-to-green is drawn above the crosshair and centre-to-player below it,
                    // each hidden at 1000 or more.
                    if (mapPosition.CenterToGreen < 1000)
                    {
                        DrawOutlinedText(canvas,
                            mapPosition.CenterToGreen.ToString("0"),
                            100 * uiScale,
                            "#FFFFFF",
                            "#FF6A00",
                            new PixPoint(screenInfo.Width - 100 * uiScale, screenInfo.Height / 2 - 70 * uiScale),
                            TextPointPosition.CenterMiddle);
                    }

                    if (mapPosition.CenterToCurrent < 1000)
                    {
                        DrawOutlinedText(canvas,
                            mapPosition.CenterToCurrent.ToString("0"),
                            100 * uiScale,
                            "#FFFFFF",
                            "#FF6A00",
                            new PixPoint(screenInfo.Width - 100 * uiScale, screenInfo.Height / 2 + 70 * uiScale),
                            TextPointPosition.CenterMiddle);
                    }

                    paint.Dispose();
                    canvas.ResetMatrix();
                }
            }
        }

        /// <summary>
        /// Paints the distance-only view: a translucent circle plus large numbers for either the
        /// green or the hazard feature selected by currentFeature.
        /// </summary>
        private void gridDistanceCanvas_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs args)
        {
            SkiaSharp.SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear(SkiaSharp.SKColor.Parse(mapPosition.BackgroundColor));
            // Setting screenInfo here is required before DrawHomeBackground, which reads the field
            // and not the event args.
            screenInfo = args.Info;

            HoleSequenceItem currentHole = GetSelectedHole();

            if (currentHole != null)
            {
                if (mapPosition != null)
                {
                    // The row spacing, which is also the circle radius, is the smaller of 45% of
                    // width and 37.5% of height. Example: 1080x1920 gives 486 against 720, so 486.
                    float difference = screenInfo.Width * .45f;
                    if (screenInfo.Width * .45f > screenInfo.Height * .375f)
                    {
                        difference = screenInfo.Height * .375f;
                    }

                    // The query is deferred and runs again at each Count and ElementAt below,
                    // against the current contents of courseDetail.Features.
                    IEnumerable<CourseMapFeature> features = courseDetail.Features.Where(f => { return f.HoleNumber == currentHole.HoleNumber; });

                    if (features != null)
                    {
                        // The count includes one extra page for the green view, which is shown
                        // when currentFeature is -1.
                        currentFeatureCount = features.Count() + 1;
                    }
                    else
                    {
                        currentFeatureCount = 1;
                    }

                    // currentFeature -1 selects the green view with back, middle and front rows;
                    // "--" stands for a missing or out-of-range distance.
                    if (currentFeature == -1)
                    {
                        string F_Value = "--";
                        string M_Value = "--";
                        string B_Value = "--";

                        // These distances come precomputed on mapPosition, so this view shows the
                        // same green numbers as the map panel.
                        if (mapPosition.BackDistance < 1000)
                        {
                            B_Value = mapPosition.BackDistance.ToString("0");
                        }

                        if (mapPosition.MiddleDistance < 1000)
                        {
                            M_Value = mapPosition.MiddleDistance.ToString("0");
                        }

                        if (mapPosition.FrontDistance < 1000)
                        {
                            F_Value = mapPosition.FrontDistance.ToString("0");
                        }

                        // "GR" is not a case in DrawHomeBackground, so it falls to the default
                        // green tint.
                        this.DrawHomeBackground(canvas, "GR", difference);
                        DrawDropshadowText(canvas,
                                "B",
                                screenInfo.Height * 0.1f,
                                mapPosition.TextShadowColor,
                                mapPosition.TextColor,
                                new PixPoint(screenInfo.Width * 0.125f, (screenInfo.Height * 0.5f) - difference),
                                TextPointPosition.CenterMiddle);

                        DrawDropshadowText(canvas,
                                B_Value,
                                screenInfo.Height * 0.2f,
                                mapPosition.TextShadowColor,
                                mapPosition.TextColor,
                                new PixPoint(screenInfo.Width / 2f, (screenInfo.Height * 0.5f) - difference),
                                TextPointPosition.CenterMiddle);

                        DrawDropshadowText(canvas,
                                "M",
                                screenInfo.Height * 0.1f,
                                mapPosition.TextShadowColor,
                                mapPosition.TextColor,
                                new PixPoint(screenInfo.Width * 0.125f, (screenInfo.Height * 0.5f)),
                                TextPointPosition.CenterMiddle);

                        DrawDropshadowText(canvas,
                                M_Value,
                                screenInfo.Height * 0.225f,
                                mapPosition.TextShadowColor,
                                mapPosition.TextColor,
                                new PixPoint(screenInfo.Width / 2f, (screenInfo.Height * 0.5f)),
                                TextPointPosition.CenterMiddle);


                        DrawDropshadowText(canvas,
                                "F",
                                screenInfo.Height * 0.1f,
                                mapPosition.TextShadowColor,
                                mapPosition.TextColor,
                                new PixPoint(screenInfo.Width * 0.125f, (screenInfo.Height * 0.5f) + difference),
                                TextPointPosition.CenterMiddle);

                        DrawDropshadowText(canvas,
                                F_Value,
                                screenInfo.Height * 0.2f,
                                mapPosition.TextShadowColor,
                                mapPosition.TextColor,
                                new PixPoint(screenInfo.Width / 2f, (screenInfo.Height * 0.5f) + difference),
                                TextPointPosition.CenterMiddle);
                    }
                    else if (currentFeature < features.Count())
                    {
                        // Reached only for an index inside the feature list; an index at or past
                        // the end leaves just the cleared background.
                        CourseMapFeature feature = features.ElementAt(currentFeature);

                        if (feature != null)
                        {
                            if (currentPosition != null)
                            {
                                Double front;
                                Double back;

                                // Distances are recomputed from the live position, converted from
                                // meters to yards by 1.09361 when the unit is "YD". With no
                                // position nothing is drawn but the background.
                                if (measurementUnit == "YD")
                                {
                                    front = currentPosition.HaversineDistanceMeters(new GpsPosition(feature.FrontLatitude, feature.FrontLongitude)) * 1.09361;
                                    back = currentPosition.HaversineDistanceMeters(new GpsPosition(feature.BackLatitude, feature.BackLongitude)) * 1.09361;
                                }
                                else
                                {
                                    front = currentPosition.HaversineDistanceMeters(new GpsPosition(feature.FrontLatitude, feature.FrontLongitude));
                                    back = currentPosition.HaversineDistanceMeters(new GpsPosition(feature.BackLatitude, feature.BackLongitude));
                                }

                                string F_Value = "--";
                                string B_Value = "--";

                                // The 1000 cutoff is tested after any conversion to yards, so it
                                // applies in the displayed unit.
                                if (back < 1000.0)
                                {
                                    B_Value = back.ToString("0");
                                }

                                if (front < 1000.0)
                                {
                                    F_Value = front.ToString("0");
                                }

                                // The circle is tinted by the feature type so the view matches
                                // that feature's colour on the map.
                                this.DrawHomeBackground(canvas, feature.FeatureType, difference);

                                // ShowMarker 0 shows both rows: C with the back distance above and
                                // R with the front distance below. 1 shows only the R row and 2
                                // only the C row, as DecorateHoleImage does on the map.
                                if (feature.ShowMarker == 0)
                                {
                                    DrawDropshadowText(canvas,
                                        "C",
                                        screenInfo.Width * 0.1f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width * 0.15f, (screenInfo.Height * 0.5f) - difference),
                                        TextPointPosition.CenterMiddle);

                                    DrawDropshadowText(canvas,
                                        B_Value,
                                        screenInfo.Height * 0.2f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width / 2f, (screenInfo.Height * 0.5f) - difference),
                                        TextPointPosition.CenterMiddle);

                                    DrawDropshadowText(canvas,
                                        "R",
                                        screenInfo.Width * 0.1f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width * 0.15f, (screenInfo.Height * 0.5f) + difference),
                                        TextPointPosition.CenterMiddle);

                                    DrawDropshadowText(canvas,
                                        F_Value,
                                        screenInfo.Height * 0.2f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width / 2f, (screenInfo.Height * 0.5f) + difference),
                                        TextPointPosition.CenterMiddle);
                                }
                                else if (feature.ShowMarker == 1)
                                {
                                    // ShowMarker 1 is the front-only case.
                                    DrawDropshadowText(canvas,
                                        "R",
                                        screenInfo.Width * 0.1f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width * 0.15f, (screenInfo.Height * 0.5f) + difference),
                                        TextPointPosition.CenterMiddle);

                                    DrawDropshadowText(canvas,
                                        F_Value,
                                        screenInfo.Height * 0.2f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width / 2f, (screenInfo.Height * 0.5f) + difference),
                                        TextPointPosition.CenterMiddle);
                                }
                                else if (feature.ShowMarker == 2)
                                {
                                    // ShowMarker 2 is the back-only case; any other value draws no
                                    // text.
                                    DrawDropshadowText(canvas,
                                        "C",
                                        screenInfo.Width * 0.1f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width * 0.15f, (screenInfo.Height * 0.5f) - difference),
                                        TextPointPosition.CenterMiddle);

                                    DrawDropshadowText(canvas,
                                        B_Value,
                                        screenInfo.Height * 0.2f,
                                        mapPosition.TextShadowColor,
                                        mapPosition.TextColor,
                                        new PixPoint(screenInfo.Width / 2f, (screenInfo.Height * 0.5f) - difference),
                                        TextPointPosition.CenterMiddle);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the centre circle with a translucent tint chosen by the feature type code.
        /// </summary>
        private void DrawHomeBackground(SkiaSharp.SKCanvas canvas, String featureType, float difference)
        {
            string color = "";
            // Each colour is #AARRGGBB with alpha 0x22, and its RGB matches the label colour
            // DecorateHoleImage gives the same type.
            switch (featureType)
            {
                case "BK":
                    {
                        color = "#22FFE97F";
                        break;
                    }
                case "WT":
                    {
                        color = "#220026FF";
                        break;
                    }
                case "TR":
                    {
                        color = "#227D3607";
                        break;
                    }
                case "LM":
                    {
                        color = "#22E9C6AF";
                        break;
                    }
                // Every other code, including "GR", gets the green tint.
                default:
                    {
                        color = "#22267F00";
                        break;
                    }
            }

            using SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint
            {
                Style = SkiaSharp.SKPaintStyle.Fill,
                IsAntialias = true,
                Color = SkiaSharp.SKColor.Parse(color)
            };
            // The circle is centred on the canvas with radius difference, so the top and bottom
            // text rows sit on its edge.
            canvas.DrawCircle(screenInfo.Width / 2, screenInfo.Height / 2, difference, paint);
        }

        /// <summary>
        /// Draws a 50-pixel grid in device pixels before any transform, so it does not pan or zoom
        /// with the map.
        /// </summary>
        private void DrawGridlines(SkiaSharp.SKCanvas canvas, SkiaSharp.SKImageInfo info)
        {
            using SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint
            {
                TextSize = 100.0f,
                IsAntialias = true,
                StrokeWidth = 2,
                Color = SkiaSharp.SKColor.Parse(mapPosition.GridColor)
            };

            // The stroke width of 2 set in the initializer is replaced here, so grid lines are
            // drawn 1 pixel wide.
            paint.StrokeWidth = 1;
            paint.Style = SkiaSharp.SKPaintStyle.Stroke;

            // Lines start at 0 and step by 50 while below the size, so no line is drawn on the far
            // edge.
            for (int j = 0; j < info.Height; j += 50)
            {
                canvas.DrawLine(new SkiaSharp.SKPoint(0, j), new SkiaSharp.SKPoint(info.Width, j), paint);
            }

            for (int i = 0; i < info.Width; i += 50)
            {
                canvas.DrawLine(new SkiaSharp.SKPoint(i, 0), new SkiaSharp.SKPoint(i, info.Height), paint);
            }
        }

        /// <summary>
        /// Runs inside the map's image-space transform: draws the player icon and feature distance
        /// labels, and stores the distances from the screen centre to the green and to the player
        /// on mapPosition.
        /// </summary>
        private void DecorateHoleImage(SkiaSharp.SKCanvas canvas, CourseMapHole gpsHole)
        {
            if (currentPosition != null)
            {
                if (gpsHole != null)
                {
                    if (gpsHole.HoleImage != null)
                    {
                        // Positions are projected to world pixels at the stencil's zoom, and the
                        // stencil's X/Y offset converts between world pixels and this image's
                        // pixels.
                        MapProjection projection = new MapProjection(gpsHole.StencilInfo.Zoom);
                        // Bearing from tee to green sets how far every point is turned to match
                        // the rotated hole image.
                        Double bearing = MapProjection.GetBearing(gpsHole.TeeLatitude, gpsHole.TeeLongitude, gpsHole.GreenLatitude, gpsHole.GreenLongitude);
                        PixPoint holeCenterPixel = this.GetHoleCenterPointPixel(projection, gpsHole);
                        this.DrawHoleCenterline(canvas, gpsHole, projection, bearing, holeCenterPixel);

                        // Each drawn point is rotated by 360 minus the bearing around the hole
                        // centre pixel and then shifted by the stencil offset; the icon is centred
                        // on that point.
                        PixPoint p = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(currentPosition.Latitude, currentPosition.Longitude)), holeCenterPixel, 360 - bearing);
                        canvas.DrawBitmap(currentPositionIcon, p.X - gpsHole.StencilInfo.XOffset - (currentPositionIcon.Width / 2), p.Y - gpsHole.StencilInfo.YOffset - (currentPositionIcon.Height / 2));

                        // Finds the image pixel under the screen centre. The pan in screen pixels
                        // is divided by Scale to get image pixels, taken from the image centre,
                        // then the offset is added back to reach world pixels. Example: pan 100 at
                        // Scale 2 moves it 50 image pixels.
                        PixPoint centerInfo = new PixPoint { X = Convert.ToInt32((gpsHole.StencilInfo.XOffset) + ((gpsHole.HoleImage.Width / 2) - (mapPosition.xPos / mapPosition.Scale))), Y = Convert.ToInt32((gpsHole.StencilInfo.YOffset) + ((gpsHole.HoleImage.Height / 2) - (mapPosition.yPos / mapPosition.Scale))) };
                        // Rotating by bearing undoes the display rotation applied to drawn points,
                        // so the centre pixel can be turned back into a latitude/longitude.
                        PixPoint centerRotated = MapProjection.RotatePoint(centerInfo, holeCenterPixel, bearing);
                        GeoPoint geoCenter = projection.FromPixelToCoordinates(centerRotated);
                        GpsPosition centerPos = new GpsPosition(geoCenter.lat, geoCenter.lng);

                        GpsPosition greenPos = new GpsPosition(gpsHole.GreenLatitude, gpsHole.GreenLongitude);
                        // The stored values are in the display unit; the panel and crosshair text
                        // in screenCanvas_PaintSurface show them as they are.
                        if (measurementUnit == "YD")
                        {
                            mapPosition.CenterToGreen = centerPos.HaversineDistanceMeters(greenPos) * 1.09361;
                            mapPosition.CenterToCurrent = centerPos.HaversineDistanceMeters(currentPosition) * 1.09361;
                        }
                        else
                        {
                            mapPosition.CenterToGreen = centerPos.HaversineDistanceMeters(greenPos);
                            mapPosition.CenterToCurrent = centerPos.HaversineDistanceMeters(currentPosition);
                        }

                        // Labels are drawn in image space and so grow with Scale; the font shrinks
                        // as zoom rises. Example: Scale 2 picks 60, which shows at about 120
                        // screen pixels.
                        int textSizeDisplay = 32;
                        if (mapPosition.Scale < 1.5)
                        {
                            textSizeDisplay = 72;
                        }
                        else if (mapPosition.Scale < 2.5)
                        {
                            textSizeDisplay = 60;
                        }
                        else if (mapPosition.Scale < 3.5)
                        {
                            textSizeDisplay = 48;
                        }
                        else
                        {
                            textSizeDisplay = 32;
                        }

                        // Without features only the icon and the centre distances are produced.
                        if (courseDetail.Features != null)
                        {
                            // The same list is passed to every label call for this hole, so all of
                            // them share its state.
                            List<SkiaSharp.SKRect> cutoutList = new List<SkiaSharp.SKRect>();
                            PixPoint offsetInfo = new PixPoint(gpsHole.StencilInfo.XOffset, gpsHole.StencilInfo.YOffset);

                            // Only features of the hole being drawn are labelled.
                            foreach (CourseMapFeature holeFeature in courseDetail.Features.Where(f => { return f.HoleNumber == gpsHole.HoleNumber; }))
                            {
                                string drawColor = "#FFFFFF";
                                string cutColor = "#000000";

                                // Unknown types keep white text with a black outline.
                                switch (holeFeature.FeatureType)
                                {
                                    case "BK":
                                        {
                                            drawColor = "#FFE97F";
                                            break;
                                        }
                                    case "WT":
                                        {
                                            drawColor = "#0026FF";
                                            break;
                                        }
                                    case "TR":
                                        {
                                            drawColor = "#7D3607";
                                            // TR is the one type whose outline becomes white, set
                                            // here together with its text colour.
                                            cutColor = "#FFFFFF";
                                            break;
                                        }
                                    case "LM":
                                        {
                                            drawColor = "#E9C6AF";
                                            break;
                                        }
                                }

                                // ShowMarker 0 or 1 draws the front label, placed below its point.
                                if (holeFeature.ShowMarker == 0 || holeFeature.ShowMarker == 1)
                                {
                                    float front;
                                    PixPoint frontPoint = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(holeFeature.FrontLatitude, holeFeature.FrontLongitude)), holeCenterPixel, 360 - bearing);

                                    if (measurementUnit == "YD")
                                    {
                                        front = Convert.ToSingle(currentPosition.HaversineDistanceMeters(new GpsPosition(holeFeature.FrontLatitude, holeFeature.FrontLongitude)) * 1.09361);
                                    }
                                    else
                                    {
                                        front = Convert.ToSingle(currentPosition.HaversineDistanceMeters(new GpsPosition(holeFeature.FrontLatitude, holeFeature.FrontLongitude)));
                                    }

                                    // Labels at 1000 or more in the display unit are skipped, as
                                    // in the other views.
                                    if (front < 1000)
                                    {
                                        DrawOutlinedText(canvas,
                                            front.ToString("0"),
                                            textSizeDisplay,
                                            cutColor,
                                            drawColor,
                                            frontPoint,
                                            offsetInfo,
                                            TextPointPosition.CenterBelow,
                                            cutoutList);
                                    }
                                }

                                // ShowMarker 0 or 2 draws the back label, placed above its point
                                // so it does not overlap the front label of a feature showing
                                // both.
                                if (holeFeature.ShowMarker == 0 || holeFeature.ShowMarker == 2)
                                {
                                    float back;
                                    PixPoint backPoint = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(holeFeature.BackLatitude, holeFeature.BackLongitude)), holeCenterPixel, 360 - bearing);
                                    if (measurementUnit == "YD")
                                    {
                                        back = Convert.ToSingle(currentPosition.HaversineDistanceMeters(new GpsPosition(holeFeature.BackLatitude, holeFeature.BackLongitude)) * 1.09361);
                                    }
                                    else
                                    {
                                        back = Convert.ToSingle(currentPosition.HaversineDistanceMeters(new GpsPosition(holeFeature.BackLatitude, holeFeature.BackLongitude)));
                                    }

                                    if (back < 1000)
                                    {
                                        DrawOutlinedText(canvas,
                                            back.ToString("0"),
                                            textSizeDisplay,
                                            cutColor,
                                            drawColor,
                                            backPoint,
                                            offsetInfo,
                                            TextPointPosition.CenterAbove,
                                            cutoutList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
