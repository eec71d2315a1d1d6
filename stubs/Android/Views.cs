// Stand-in for Android.Views, Android.Widget, Android.Graphics and Android.Resource of the Android OS (Mono.Android), and AndroidX.Core.App's NotificationCompat.
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }

        public static Color Transparent => new Color(0);
    }

    public class Bitmap : Java.Lang.Object
    {
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Any resource id gives a new empty bitmap here. Android decodes the image stored under
        /// that id.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }
}

namespace Android.Views
{
    public enum SoundEffects
    {
        Click = 0
    }

    public class View : Java.Lang.Object
    {
        public View()
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        /// <summary>
        /// Padding is ignored here. Android stores it and uses it in layout.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void PlaySoundEffect(SoundEffects soundConstant) => AndroidStandIn.Print("sound: " + soundConstant);
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(LayoutParams source) : base(source.Width, source.Height)
            {
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }
}

namespace Android.Widget
{
    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// Both icon setters ignore their argument in this stub. Android sets the icon on the
            /// notification.
            /// </summary>
            public Builder SetLargeIcon(Bitmap icon) => this;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// Each call returns the same Notification object, so setters called after Build change
            /// a notification already built. Android's builder makes a new Notification on each
            /// call.
            /// </summary>
            public Notification Build() => notification;
        }
    }
}
