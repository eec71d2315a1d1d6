/*
 * Renders hole map graphics onto SkiaSharp canvases and turns pinch, pan, tap and button input
 * into map and view changes. The drawing methods share one point pipeline: each geo point (tee,
 * hole, optional extra point, green) is projected to pixels, rotated about the hole's center pixel
 * by 360 minus a bearing, and then shifted back by the hole's stencil offset, so all shapes line
 * up. The gesture handlers write into the shared mapPosition state (xPos, yPos, Scale) through
 * UpdateImageProperties, which invalidates screenCanvas so the next paint uses the new values. The
 * hazard and view buttons cycle a counter or a stored preference and then refresh the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using ZaldeTra.Components;
using ZaldeTra.Models;
using ZaldeTra.Resources;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using Console = System.Diagnostics.Debug;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Device = Xamarin.Forms.Device;
using Label = Xamarin.Forms.Label;

namespace ZaldeTra.Forms
{
    public partial class GpsPage : ContentPage
    {
        /// <summary>
        /// Draws a red overlay: a polyline from tee to hole, through the extra point when there is
        /// one, to the green, then a circle at the green and a rectangle at the tee. The whole
        /// overlay is skipped when the "show_hole_overlay" preference is false, and it is drawn
        /// when the preference was never set.
        /// </summary>
        private void DrawHoleCenterline(SKCanvas canvas, CourseMapHole gpsHole, MapProjection projection, double bearing, PixPoint pixCenter)
        {
            if (Preferences.Get("show_hole_overlay", true))
            {
                // Every point goes through the same projection, rotation and offset steps, so the
                // segments meet at their shared ends.
                PixPoint teePixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.TeeLatitude, gpsHole.TeeLongitude)), pixCenter, 360 - bearing);
                PixPoint holePixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.HoleLatitude, gpsHole.HoleLongitude)), pixCenter, 360 - bearing);
                PixPoint extraPixel = null;
                // The extra point is used only when both of its coordinates are nonzero, so a zero
                // on either axis counts as no extra point.
                if (gpsHole.ExtraLatitude != 0 && gpsHole.ExtraLongitude != 0)
                {
                    extraPixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.ExtraLatitude, gpsHole.ExtraLongitude)), pixCenter, 360 - bearing);
                }

                PixPoint greenPixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.GreenLatitude, gpsHole.GreenLongitude)), pixCenter, 360 - bearing);

                using SKPaint paint = new SKPaint
                {
                    Color = SKColor.Parse("#FF0000"),
                    StrokeWidth = 1f,
                    Style = SKPaintStyle.Stroke
                };

                // Stroke width shrinks as the map zooms in: a Scale below 1.5 gives 8, below 2.5
                // gives 4, and below 3.5 gives 2. At 3.5 and above, the width of 1 from the
                // initializer is kept. For example, Scale 2.0 gives a width of 4.
                if (mapPosition.Scale < 1.5)
                {
                    paint.StrokeWidth = 8;
                }
                else if (mapPosition.Scale < 2.5)
                {
                    paint.StrokeWidth = 4;
                }
                else if (mapPosition.Scale < 3.5)
                {
                    paint.StrokeWidth = 2;
                }
                else if (mapPosition.Scale < 3.5)
                {
                    paint.StrokeWidth = 1;
                }

                // Subtracting StencilInfo's X and Y offsets moves the rotated pixel coordinates
                // into the canvas's own space, and the same shift is applied to every shape below.
                canvas.DrawLine(teePixel.X - gpsHole.StencilInfo.XOffset, teePixel.Y - gpsHole.StencilInfo.YOffset, holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, paint);

                // With an extra point the path runs hole, then extra point, then green. Without
                // one it goes straight from the hole to the green.
                if (extraPixel != null)
                {
                    canvas.DrawLine(holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, extraPixel.X - gpsHole.StencilInfo.XOffset, extraPixel.Y - gpsHole.StencilInfo.YOffset, paint);
                    canvas.DrawLine(extraPixel.X - gpsHole.StencilInfo.XOffset, extraPixel.Y - gpsHole.StencilInfo.YOffset, greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, paint);
                }
                else
                {
                    canvas.DrawLine(holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, paint);
                }

                // GreenDepth is used directly as the pixel radius, and with the stroke style only
                // the circle's outline is drawn.
                canvas.DrawCircle(greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, Convert.ToSingle(gpsHole.GreenDepth), paint);

                // The tee marker is turned by undoing the map rotation (360 minus bearing) and
                // then turning by the tee-to-hole bearing. Save and Restore keep this translate
                // and rotate from affecting anything drawn later on the canvas.
                double bearingTeeToHole = MapProjection.GetBearing(gpsHole.TeeLatitude, gpsHole.TeeLongitude, gpsHole.HoleLatitude, gpsHole.HoleLongitude);
                canvas.Save();
                canvas.Translate(teePixel.X - gpsHole.StencilInfo.XOffset, teePixel.Y - gpsHole.StencilInfo.YOffset);
                canvas.RotateDegrees(Convert.ToSingle(360 - bearing));
                canvas.RotateDegrees(Convert.ToSingle(bearingTeeToHole));

                // The rectangle spans x from -10 to 10 and y from -15 to 15, so it is centered on
                // the tee after the translate.
                canvas.DrawRect(-10, -15, 20, 30, paint);
                canvas.Restore();
            }
        }

        /// <summary>
        /// Paints a generated fairway and green for a hole. It builds its own projection at the
        /// stencil zoom, uses the tee-to-green bearing, and pivots on the tee/green midpoint. It
        /// then layers a wide dark stroke, a narrower lighter stroke, two filled circles and a tee
        /// rectangle, in that order.
        /// </summary>
        private void DrawHoleDefaultBackground(SKCanvas canvas, CourseMapHole gpsHole)
        {
            MapProjection projection = new MapProjection(gpsHole.StencilInfo.Zoom);
            // The rotation bearing runs from tee to green, which differs from the tee-to-hole
            // bearing used for the tee marker below.
            double bearing = MapProjection.GetBearing(gpsHole.TeeLatitude, gpsHole.TeeLongitude, gpsHole.GreenLatitude, gpsHole.GreenLongitude);
            PixPoint pixCenter = GetHoleCenterPointPixel(projection, gpsHole);

            PixPoint teePixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.TeeLatitude, gpsHole.TeeLongitude)), pixCenter, 360 - bearing);
            PixPoint holePixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.HoleLatitude, gpsHole.HoleLongitude)), pixCenter, 360 - bearing);
            PixPoint extraPixel = null;
            if (gpsHole.ExtraLatitude != 0 && gpsHole.ExtraLongitude != 0)
            {
                extraPixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.ExtraLatitude, gpsHole.ExtraLongitude)), pixCenter, 360 - bearing);
            }

            PixPoint greenPixel = MapProjection.RotatePoint(projection.FromCoordinatesToPixel(new GeoPoint(gpsHole.GreenLatitude, gpsHole.GreenLongitude)), pixCenter, 360 - bearing);

            using SKPaint paint = new SKPaint
            {
                Color = SKColor.Parse("#4F7F53"),
                StrokeWidth = 100,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round
            };

            canvas.DrawLine(teePixel.X - gpsHole.StencilInfo.XOffset, teePixel.Y - gpsHole.StencilInfo.YOffset, holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, paint);
            if (extraPixel != null)
            {
                canvas.DrawLine(holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, extraPixel.X - gpsHole.StencilInfo.XOffset, extraPixel.Y - gpsHole.StencilInfo.YOffset, paint);
                canvas.DrawLine(extraPixel.X - gpsHole.StencilInfo.XOffset, extraPixel.Y - gpsHole.StencilInfo.YOffset, greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, paint);
            }
            else
            {
                canvas.DrawLine(holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, paint);
            }

            // The second layer is 80 px wide over the 100 px base, so a 10 px band of the darker
            // color stays visible on each side.
            paint.StrokeWidth = 80;
            paint.Color = SKColor.Parse("#7CA45B");
            // The lighter band starts at the rounded midpoint of tee and hole, leaving the first
            // half of that segment dark only. For example, tee (100,400) and hole (100,200) give a
            // midpoint of (100,300).
            PixPoint midPoint = new PixPoint(Convert.ToInt32((teePixel.X + holePixel.X) / 2f), Convert.ToInt32((teePixel.Y + holePixel.Y) / 2f));
            canvas.DrawLine(midPoint.X - gpsHole.StencilInfo.XOffset, midPoint.Y - gpsHole.StencilInfo.YOffset, holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, paint);
            if (extraPixel != null)
            {
                canvas.DrawLine(holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, extraPixel.X - gpsHole.StencilInfo.XOffset, extraPixel.Y - gpsHole.StencilInfo.YOffset, paint);
                canvas.DrawLine(extraPixel.X - gpsHole.StencilInfo.XOffset, extraPixel.Y - gpsHole.StencilInfo.YOffset, greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, paint);
            }
            else
            {
                canvas.DrawLine(holePixel.X - gpsHole.StencilInfo.XOffset, holePixel.Y - gpsHole.StencilInfo.YOffset, greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, paint);
            }

            // With a fill style, the outer circle of radius GreenDepth+10 is painted in the
            // current lighter color. The inner circle of radius GreenDepth is then painted over
            // it, leaving a 10 px ring.
            paint.StrokeWidth = 4;
            paint.Style = SKPaintStyle.Fill;
            canvas.DrawCircle(greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, Convert.ToSingle(gpsHole.GreenDepth + 10), paint);

            paint.Color = SKColor.Parse("#ACC260");
            canvas.DrawCircle(greenPixel.X - gpsHole.StencilInfo.XOffset, greenPixel.Y - gpsHole.StencilInfo.YOffset, Convert.ToSingle(gpsHole.GreenDepth), paint);

            // The tee rectangle below is filled in this color, using the same translate and rotate
            // steps as the overlay marker.
            paint.Color = SKColor.Parse("#7BA728");

            double bearingTeeToHole = MapProjection.GetBearing(gpsHole.TeeLatitude, gpsHole.TeeLongitude, gpsHole.HoleLatitude, gpsHole.HoleLongitude);
            canvas.Save();
            canvas.Translate(teePixel.X - gpsHole.StencilInfo.XOffset, teePixel.Y - gpsHole.StencilInfo.YOffset);
            canvas.RotateDegrees(Convert.ToSingle(360 - bearing));
            canvas.RotateDegrees(Convert.ToSingle(bearingTeeToHole));
            canvas.DrawRect(-10, -15, 20, 30, paint);
            canvas.Restore();
        }

        /// <summary>
        /// Convenience overload that passes a zero offset and no collision list, so the text is
        /// always drawn.
        /// </summary>
        private void DrawOutlinedText(SKCanvas holeCanvas, string text, float textSize, string strokeColor, string fillColor,
            PixPoint position, TextPointPosition textPos)
        {
            DrawOutlinedText(holeCanvas, text, textSize, strokeColor, fillColor, position, new PixPoint(0, 0), textPos, null);
        }

        /// <summary>
        /// Draws text with an outline: first a thick StrokeAndFill pass in strokeColor, then a Fill
        /// pass in fillColor on top. When labels is given, the text is skipped if its rectangle
        /// intersects any rectangle already in the list. Drawn text adds its rectangle to the list,
        /// so later calls that share the same list avoid overlapping it.
        /// </summary>
        private void DrawOutlinedText(SKCanvas holeCanvas, string text, float textSize, string strokeColor, string fillColor,
            PixPoint position, PixPoint offsetPos, TextPointPosition textPos, List<SKRect> labels)
        {
            // The outline is 10 px by default. On Android it is 10% of textSize with a minimum of
            // 5, so a textSize of 80 gives 8 and a textSize of 30 gives 5.
            float strokeWidth = 10;
            if (Device.RuntimePlatform == Device.Android)
            {
                strokeWidth = Math.Max(textSize * 0.1f, 5);
            }
            using SKPaint paint = new SKPaint
            {
                TextSize = textSize,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High,
                Typeface = SKTypeface.FromFamilyName("Vazirmatn", SKFontStyle.Bold),
                Color = SKColor.Parse(strokeColor),
                Style = SKPaintStyle.StrokeAndFill,
                StrokeWidth = strokeWidth
            };

            SKRect textRect = new SKRect();
            // MeasureText fills textRect with the text's bounds, and its width and height are used
            // to place the text and to build the collision rectangle.
            paint.MeasureText(text, ref textRect);

            PixPoint rotatedPosition = null;
            // Only the three cases below set rotatedPosition. Each one centers the text
            // horizontally on position.X and subtracts offsetPos. CenterMiddle moves the baseline
            // down by half the text height, CenterBelow by the full height, and CenterAbove leaves
            // it at position.Y. For example, position (200,100), width 60, height 20 and a zero
            // offset give (170,110) for CenterMiddle.
            switch (textPos)
            {
                case TextPointPosition.CenterMiddle:
                    rotatedPosition = new PixPoint(position.X - Convert.ToInt32(offsetPos.X + (textRect.Width / 2)), position.Y + Convert.ToInt32(textRect.Height / 2) - offsetPos.Y);
                    break;
                case TextPointPosition.CenterBelow:
                    rotatedPosition = new PixPoint(position.X - Convert.ToInt32(offsetPos.X + (textRect.Width / 2)), position.Y + Convert.ToInt32(textRect.Height) - offsetPos.Y);
                    break;
                case TextPointPosition.CenterAbove:
                    rotatedPosition = new PixPoint(position.X - Convert.ToInt32(offsetPos.X + (textRect.Width / 2)), position.Y - offsetPos.Y);
                    break;
            }

            // The collision rectangle starts at the draw point and extends right by the measured
            // width and down by the measured height.
            SKRect textRectPositioned = new SKRect(rotatedPosition.X, rotatedPosition.Y, rotatedPosition.X + textRect.Width, rotatedPosition.Y + textRect.Height);
            bool drawText = true;
            if (labels != null)
            {
                foreach (SKRect rectItem in labels)
                {
                    // One overlap is enough to suppress the text. Later matches in the loop leave
                    // drawText false.
                    if (textRectPositioned.IntersectsWith(rectItem))
                    {
                        drawText = false;
                    }
                }
            }

            if (drawText)
            {
                // The stroke pass must come first so that the fill pass covers the inner half of
                // the stroke, leaving only an outline around the glyphs.
                holeCanvas.DrawText(text, rotatedPosition.X, rotatedPosition.Y, paint);
                paint.Color = SKColor.Parse(fillColor);
                paint.Style = SKPaintStyle.Fill;
                holeCanvas.DrawText(text, rotatedPosition.X, rotatedPosition.Y, paint);
                if (labels != null)
                {
                    // The caller owns this list, and it grows with each label placed during the
                    // same drawing pass.
                    labels.Add(textRectPositioned);
                }
            }
            
            paint.Dispose();
        }

        /// <summary>
        /// Draws text in a single StrokeAndFill pass in strokeColor, with a drop shadow offset by
        /// 5,5 and blurred by 6 in shadowColor. It has no position offset and does no collision
        /// check, and it anchors the text the same way as DrawOutlinedText.
        /// </summary>
        private void DrawDropshadowText(SKCanvas holeCanvas, string text, float textSize, string shadowColor, string strokeColor,
            PixPoint position, TextPointPosition textPos)
        {
            // The stroke is 7 px by default. On Android it is 5% of textSize with no minimum, so a
            // textSize of 60 gives 3.
            float strokeWidth = 7;
            if (Device.RuntimePlatform == Device.Android)
            {
                strokeWidth = textSize * 0.05f;
            }
            using SKPaint paint = new SKPaint
            {
                TextSize = textSize,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High,
                Typeface = SKTypeface.FromFamilyName("Vazirmatn", SKFontStyle.Bold),
                Color = SKColor.Parse(strokeColor),
                Style = SKPaintStyle.StrokeAndFill,
                StrokeWidth = strokeWidth,
                ImageFilter = SKImageFilter.CreateDropShadow(5, 5, 6, 6, SKColor.Parse(shadowColor), SKDropShadowImageFilterShadowMode.DrawShadowAndForeground)
            };

            SKRect textRect = new SKRect();
            paint.MeasureText(text, ref textRect);

            PixPoint rotatedPosition = null;
            switch (textPos)
            {
                case TextPointPosition.CenterMiddle:
                    rotatedPosition = new PixPoint(position.X - Convert.ToInt32(textRect.Width / 2), position.Y + Convert.ToInt32(textRect.Height / 2));
                    break;
                case TextPointPosition.CenterBelow:
                    rotatedPosition = new PixPoint(position.X - Convert.ToInt32(textRect.Width / 2), position.Y + Convert.ToInt32(textRect.Height));
                    break;
                case TextPointPosition.CenterAbove:
                    rotatedPosition = new PixPoint(position.X - Convert.ToInt32(textRect.Width / 2), position.Y);
                    break;
            }

            SKRect textRectPositioned = new SKRect(rotatedPosition.X, rotatedPosition.Y, rotatedPosition.X + textRect.Width, rotatedPosition.Y + textRect.Height);

            holeCanvas.DrawText(text, rotatedPosition.X, rotatedPosition.Y, paint);
            paint.Dispose();
        }

        /// <summary>
        /// The center is the plain average of the tee and green coordinates, projected to pixels,
        /// and it serves as the rotation pivot for the hole's points.
        /// </summary>
        private PixPoint GetHoleCenterPointPixel(MapProjection projection, CourseMapHole gpsHole)
        {
            GeoPoint holeCenter = new GeoPoint()
            {
                lat = (gpsHole.TeeLatitude + gpsHole.GreenLatitude) / 2,
                lng = (gpsHole.TeeLongitude + gpsHole.GreenLongitude) / 2
            };
            return projection.FromCoordinatesToPixel(holeCenter);
        }

        /// <summary>
        /// A tap clears FullScale, moves the map back to position 0,0 at scale 1, and redraws it.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            mapPosition.FullScale = null;
            UpdateImageProperties(0f, 0f, 1f);
        }

        /// <summary>
        /// Pinch only acts when course data is loaded and the selected hole is found in it. On
        /// Started it stores the current offset as a fraction of the unscaled image size. On each
        /// Running event the scale is multiplied by e.Scale and the offset is rebuilt from those
        /// fractions, so the image keeps its relative position. For example, xPos 300 at Scale 2
        /// with a width of 500 stores 0.3. Then e.Scale 1.5 gives a new scale of 3 and an xPos of
        /// 0.3 × 500 × 3 = 450.
        /// </summary>
        private void PinchGestureRecognizer_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            HoleSequenceItem selectedHole = GetSelectedHole();
            if (courseDetail != null && selectedHole != null )
            {
                CourseMapHole courseHole = courseDetail.Holes.FirstOrDefault(h => h.HoleNumber == selectedHole.HoleNumber);

                if (courseHole != null)
                {
                    switch (e.Status)
                    {
                        case GestureStatus.Started:
                            mapPosition.xPosPct = (mapPosition.xPos / mapPosition.Scale) / courseHole.HoleImage.Width;
                            mapPosition.yPosPct = (mapPosition.yPos / mapPosition.Scale) / courseHole.HoleImage.Height;
                            break;
                        case GestureStatus.Running:
                            float newScale = mapPosition.Scale * (float)e.Scale;
                            float xPos = mapPosition.xPosPct * courseHole.HoleImage.Width * newScale;
                            float yPos = mapPosition.yPosPct * courseHole.HoleImage.Height * newScale;
                            
                            UpdateImageProperties(xPos, yPos, newScale);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Started records the pan's start position and sets panStart. Each Running event sets the
        /// position to that start plus the total drag times Scale times 0.8, so a TotalX of 50 at
        /// Scale 2 adds 80. Running events that arrive before a Started are ignored. Completed
        /// clears the flag.
        /// </summary>
        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    mapPosition.xGestureStart = mapPosition.xPos;
                    mapPosition.yGestureStart = mapPosition.yPos;
                    mapPosition.panStart = true;
                    break;
                case GestureStatus.Running:
                    if (mapPosition.panStart)
                    {
                        float newX = ((float)e.TotalX * mapPosition.Scale * 0.8f) + mapPosition.xGestureStart;
                        float newY = ((float)e.TotalY * mapPosition.Scale * 0.8f) + mapPosition.yGestureStart;
                        UpdateImageProperties(newX, newY);
                    }
                    break;
                case GestureStatus.Completed:
                    mapPosition.panStart = false;
                    break;
            }
        }

        /// <summary>
        /// A null newScale keeps the current scale. InvalidateSurface makes screenCanvas repaint
        /// with the updated mapPosition values.
        /// </summary>
        private void UpdateImageProperties(float x, float y, float? newScale = null)
        {
            mapPosition.xPos = x;
            mapPosition.yPos = y;
            mapPosition.Scale = newScale ?? mapPosition.Scale;

            screenCanvas.InvalidateSurface();
        }

        /// <summary>
        /// currentFeature cycles from -1 through currentFeatureCount-2. With a count of 4 it goes
        /// -1, 0, 1, 2 and then wraps back to -1.
        /// </summary>
        private void btnHazardUp_Clicked(object sender, EventArgs e)
        {
            currentFeature++;
            if (currentFeature > currentFeatureCount-2)
            {
                currentFeature = -1;
            }
            RefreshHomeView();
        }

        /// <summary>
        /// Stepping below -1 wraps to the last index, currentFeatureCount-2.
        /// </summary>
        private void btnHazardDown_Clicked(object sender, EventArgs e)
        {
            currentFeature--;
            if (currentFeature < -1)
            {
                currentFeature = currentFeatureCount - 2;
            }
            RefreshHomeView();
        }

        private void AppPermissionsLabel_Tapped(object sender, EventArgs e)
        {
            // Opens the system settings page for this app, where the user can change its
            // permissions.
            AppInfo.ShowSettingsUI();
        }

        /// <summary>
        /// Cycles the stored view from map to home to list to equipment and back to map, and
        /// gps_data also moves on to map. Any other stored value is saved back unchanged. The
        /// preference is written before SetCurrentView is called.
        /// </summary>
        private void btnChangeView_Clicked(object sender, EventArgs e)
        {
            string currentView = Preferences.Get("gps_current_view", Language.map_view);
            if (currentView == Language.map_view)
            {
                currentView = Language.home_view;
            }
            else if (currentView == Language.home_view)
            {
                currentView = Language.list_view;
            }
            else if (currentView == Language.list_view)
            {
                currentView = Language.equip_view;
            }
            else if (currentView == Language.equip_view || currentView == Language.gps_data)
            {
                currentView = Language.map_view;
            }
            
            Preferences.Set("gps_current_view", currentView);
            SetCurrentView();
        }

        /// <summary>
        /// Accuracy up to 5 gives the green color, up to 10 gives amber, and anything higher gives
        /// red. For example, 7.5 returns "#FFB600". A NaN fails both comparisons and also gives
        /// red.
        /// </summary>
        private string GetAccuracyColor(double accuracy)
        {
            if (accuracy <= 5)
            {
                return "#267F00";
            }

            if (accuracy <= 10)
            {
                return "#FFB600";
            }

            return "#FF0000";
        }
    }
}
