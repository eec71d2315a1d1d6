// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init with platform services for this device, the activity that hosts the app, ExportRenderer and the renderer bases.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(SynchronizationContext.Current, Thread.CurrentThread);
            // The idiom here is always Phone. Forms on Android picks Tablet or Phone from the
            // screen size.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new PhoneInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            // Only renderer exports are registered here. Forms on Android also registers cell,
            // image source handler and font exports.
            Internals.Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Animations are off on this device (as with Android's animator duration scale at 0), so they end at once.
        class AnimationsOffTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        // A 1080x2340 screen at density 3, turned by the activity's requested orientation.
        class PhoneInfo : DeviceInfo
        {
            static bool Landscape => global::Android.AndroidStandIn.Activity?.RequestedOrientation == global::Android.Content.PM.ScreenOrientation.Landscape;
            public override Size PixelScreenSize => Landscape ? new Size(2340, 1080) : new Size(1080, 2340);
            public override Size ScaledScreenSize => Landscape ? new Size(780, 360) : new Size(360, 780);
            public override double ScalingFactor => 3;
        }

        // The app's private files, in the app-data folder.
        class AppStore : IIsolatedStorageFile
        {
            static string PathOf(string path) => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(PathOf(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(PathOf(path), mode, access, share));
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            readonly SynchronizationContext main;
            readonly Thread mainThread;

            public AndroidPlatformServices(SynchronizationContext main, Thread mainThread)
            {
                this.main = main;
                this.mainThread = mainThread;
            }

            public bool IsInvokeRequired => Thread.CurrentThread != mainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// The theme here is always Light. Forms on Android follows the system's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);
            public Ticker CreateTicker() => new AnimationsOffTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();
            /// <summary>
            /// The URI is only printed here. Forms on Android starts an activity with an
            /// ACTION_VIEW intent for it.
            /// </summary>
            public void OpenUriAction(Uri uri) => global::Android.AndroidStandIn.Print("browser: " + uri);
            public void QuitApplication() => global::Android.AndroidStandIn.Stop();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Medium => 18,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Caption => 12,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                _ => 14
            };

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => main.Post(__ =>
                {
                    if (!callback())
                        timer.Dispose();
                    else
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                }, null), null, interval, Timeout.InfiniteTimeSpan);
            }

            // A plain estimate in place of a native measure: text length times font size, wrapped to the width.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.FormattedText?.ToString() ?? view.GetType().GetProperty("Text")?.GetValue(view) as string;
                var fontSize = view.GetType().GetProperty("FontSize")?.GetValue(view) as double? ?? 14;
                bool input = view is Button || view is InputView || view is Picker || view is DatePicker || view is SearchBar;
                if (text == null && !input)
                    return new SizeRequest(new Size(40, 40));
                // For example, a 20-character label at font size 14 has width 20 × 14 × 0.55 =
                // 154. Within a width of 100 it wraps to 2 lines, giving a size of 100 × 36.4 (2 ×
                // 14 × 1.3). Android instead measures the native view.
                double width = Math.Max(1, (text?.Length ?? 0) * fontSize * 0.55) + (input ? 32 : 0);
                double lines = double.IsInfinity(widthConstraint) || widthConstraint <= 0 || width <= widthConstraint ? 1 : Math.Ceiling(width / widthConstraint);
                return new SizeRequest(new Size(Math.Min(width, widthConstraint), Math.Max(lines * fontSize * 1.3, input ? 48 : 0)));
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool started, paused;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            // Alerts, action sheets and prompts are only added to AndroidStandIn.Dialogs here.
            // Forms on Android shows them as Android dialogs.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => global::Android.AndroidStandIn.Dialogs.Add(arguments));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, arguments) => global::Android.AndroidStandIn.Dialogs.Add(arguments));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, arguments) => global::Android.AndroidStandIn.Dialogs.Add(arguments));
            CheckForAppLink(Intent);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (!started)
                application?.SendStart();
            started = true;
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            if (paused)
                application?.SendResume();
            paused = false;
        }

        protected internal override void OnPause()
        {
            application?.SendSleep();
            paused = true;
            base.OnPause();
        }

        protected internal override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        // The top modal page, else the main page, gets the back button first (a navigation page pops).
        public override void OnBackPressed()
        {
            var page = application?.MainPage;
            if (page?.Navigation.ModalStack.LastOrDefault() is Page modal)
                page = modal;
            if (page == null || !page.SendBackButtonPressed())
                base.OnBackPressed();
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && intent.Data != null)
                application?.SendOnAppLinkRequestReceived(new Uri(intent.Data.ToString()));
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }
        protected bool AutoPackage { get; set; } = true;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                // The native control is made here from the renderer's context, with MatchParent
                // layout parameters. In Xamarin.Forms, the renderer itself creates the control and
                // passes it to SetNativeControl.
                Control = (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
                Control.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            }
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, global::Android.Widget.EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }
    }
}
