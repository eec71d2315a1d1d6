// Stand-in for the SkiaSharp.Views.Forms package: SKCanvasView paints at once onto an offscreen SkiaSharp surface of its laid-out size.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKImage LastSnapshot { get; private set; }

        /// <summary>
        /// Paints synchronously into a new surface and keeps a snapshot; SkiaSharp's view only
        /// requests a redraw, which the platform performs later.
        /// </summary>
        public void InvalidateSurface()
        {
            int w = (int)Math.Round(Width), h = (int)Math.Round(Height);
            if (w <= 0 || h <= 0)
                return;
            var info = new SKImageInfo(w, h);
            using (var surface = SKSurface.Create(info))
            {
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                LastSnapshot?.Dispose();
                LastSnapshot = surface.Snapshot();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
