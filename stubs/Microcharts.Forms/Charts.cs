// Stand-in for the Microcharts and Microcharts.Forms packages: charts hold their entries and draw plain donut segments or radar spokes with SkiaSharp.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Microcharts
{
    public enum LabelMode
    {
        None, LeftAndRight, RightOnly
    }

    public enum Orientation
    {
        Default, Horizontal, Vertical
    }

    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; } = SKColors.Black;
        public SKColor ValueLabelColor { get; set; }
        public SKColor TextColor { get; set; }
    }

    public abstract class Chart
    {
        public SKColor BackgroundColor { get; set; } = SKColors.White;
        public float LabelTextSize { get; set; } = 16;
        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();

        public void Draw(SKCanvas canvas, int width, int height)
        {
            canvas.Clear(BackgroundColor);
            if (Entries.Any())
                DrawContent(canvas, width, height);
        }

        protected abstract void DrawContent(SKCanvas canvas, int width, int height);
    }

    public class DonutChart : Chart
    {
        public LabelMode LabelMode { get; set; }
        public bool DrawLabelsOnGraph { get; set; }
        public float MinimumLabelOnGraphValue { get; set; }
        public ChartEntry HoleText { get; set; }

        /// <summary>
        /// Draws only the coloured ring segments. LabelMode, DrawLabelsOnGraph,
        /// MinimumLabelOnGraphValue and HoleText are never read, whereas Microcharts draws labels
        /// and hole text from them.
        /// </summary>
        protected override void DrawContent(SKCanvas canvas, int width, int height)
        {
            float total = Entries.Sum(e => Math.Abs(e.Value)), r = Math.Min(width, height) * 0.4f, start = -90;
            if (total <= 0)
                return;
            var rect = new SKRect(width / 2f - r, height / 2f - r, width / 2f + r, height / 2f + r);
            foreach (var e in Entries)
            {
                float sweep = Math.Abs(e.Value) / total * 360;
                using (var paint = new SKPaint { Color = e.Color, Style = SKPaintStyle.Stroke, StrokeWidth = r / 2, IsAntialias = true })
                {
                    canvas.DrawArc(rect, start, sweep, false, paint);
                }
                start += sweep;
            }
        }
    }

    public class RadarChart : Chart
    {
        public Orientation LabelOrientation { get; set; }

        /// <summary>
        /// Draws one line per entry and ignores LabelOrientation; Microcharts' RadarChart also
        /// draws the filled shape between the points and the entry labels.
        /// </summary>
        protected override void DrawContent(SKCanvas canvas, int width, int height)
        {
            var list = Entries.ToList();
            float max = Math.Max(list.Max(e => Math.Abs(e.Value)), 1), r = Math.Min(width, height) * 0.4f, cx = width / 2f, cy = height / 2f;
            for (int i = 0; i < list.Count; i++)
            {
                double a = 2 * Math.PI * i / list.Count - Math.PI / 2;
                float l = r * Math.Abs(list[i].Value) / max;
                using (var paint = new SKPaint { Color = list[i].Color, StrokeWidth = 4, IsAntialias = true })
                {
                    canvas.DrawLine(cx, cy, cx + (float)Math.Cos(a) * l, cy + (float)Math.Sin(a) * l, paint);
                }
            }
        }
    }
}

namespace Microcharts.Forms
{
    public class ChartView : SKCanvasView
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView), null,
            propertyChanged: (b, o, n) => ((ChartView)b).InvalidateSurface());

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            Chart?.Draw(e.Surface.Canvas, e.Info.Width, e.Info.Height);
            base.OnPaintSurface(e);
        }
    }
}
