// Stand-in for the phone: it installs and launches the app's Android part on its main loop, plays the user (the screen's commands) and the sensors (GPS fix, camera), and shows the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android;
using Android.Content;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    public sealed class Phone : IDisposable
    {
        const string AppAssembly = "ZaldeTraDroid";
        readonly List<string> output = new List<string>();
        Looper looper;
        Screen screen;

        public Phone(string appDataDirectory)
        {
            AppDataDirectory = Path.GetFullPath(appDataDirectory);
            PhoneStandIn.AppDataDirectory = AppDataDirectory;
            PhoneStandIn.Output = line =>
            {
                lock (output)
                    output.Add(line);
                OutputWritten?.Invoke(line);
            };
            PhoneStandIn.LastKnownLocation = null;
            PhoneStandIn.LocationPermission = PermissionStatus.Granted;
            PhoneStandIn.ContactsPermission = PermissionStatus.Granted;
            PhoneStandIn.NextPhotoFile = null;
            PhoneStandIn.Contacts.Clear();
        }

        public string AppDataDirectory { get; }
        public TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(50);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
        public event Action<string> OutputWritten;

        // What the phone showed or opened outside the app (browser, dial, map, notifications, ...), and app crashes.
        public IReadOnlyList<string> Output
        {
            get
            {
                lock (output)
                    return output.ToList();
            }
        }

        public string Screen => Settle();

        // Launches the app's MainLauncher activity as Android does, and returns once the app is idle.
        public void Start()
        {
            Directory.CreateDirectory(AppDataDirectory);
            HttpWatch.Start();
            screen = new Screen();
            looper = new Looper(Crashed, screen.Sync);
            looper.Call(() =>
            {
                var app = Assembly.Load(AppAssembly);
                AndroidStandIn.Install(app);
                AndroidStandIn.StartActivity(new Intent(Android.App.Application.Context, AndroidStandIn.FindLauncher(app)));
            });
            Settle();
        }

        // Runs func on the main loop (e.g. to read the app's state) and returns once the app is idle.
        public T Invoke<T>(Func<T> func)
        {
            var result = looper.Call(func);
            WaitIdle();
            return result;
        }

        // Runs one screen command and returns the screen once the app is idle.
        public string Run(string command)
        {
            var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Settle();
            if (words[0] == "quit")
            {
                Dispose();
                return "";
            }
            looper.Call(() => Execute(words, command.Trim()));
            return Settle();
        }

        string Settle()
        {
            string text = null;
            for (int i = 0; i < 5; i++)
            {
                WaitIdle();
                text = looper.Call(screen.Render);
                if (!screen.StartedWork)
                    break;
            }
            return text;
        }

        void WaitIdle()
        {
            var start = DateTime.UtcNow;
            while (!looper.Idle(QuietTime) && DateTime.UtcNow - start < Timeout)
                Thread.Sleep(10);
        }

        void Crashed(Exception e)
        {
            PhoneStandIn.Output($"crash: {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        static double Number(string word) => double.Parse(word, CultureInfo.InvariantCulture);

        static string Rest(string command, int words) => string.Join(" ", command.Split(' ', words + 1, StringSplitOptions.RemoveEmptyEntries).Skip(words));

        Target TargetOf(string[] words)
        {
            if (words.Length < 2 || !int.TryParse(words[1], out int n) || n < 1 || n > screen.Targets.Count)
                throw new ArgumentException($"'{words[0]}' needs the number of an element on the screen");
            return screen.Targets[n - 1];
        }

        void Execute(string[] words, string command)
        {
            switch (words[0])
            {
                case "tap":
                    var target = TargetOf(words);
                    Act(target.Tap ?? Toggle(target.Item));
                    break;
                case "type":
                case "search":
                    var input = TargetOf(words).Item as InputView ?? throw new ArgumentException("that element takes no text");
                    // Typed text is set in a single step with focus given and taken around it, so
                    // the app sees one text change with the whole string, not one change per
                    // keystroke as an Android keyboard produces.
                    Act(() => Type(input, Rest(command, 2), words[0] == "search"));
                    break;
                case "pick":
                    Act(Pick(TargetOf(words).Item, Rest(command, 2)));
                    break;
                case "toggle":
                    Act(Toggle(TargetOf(words).Item));
                    break;
                case "answer":
                    Act(Answer(Rest(command, 1)));
                    break;
                case "back":
                    Act(Back);
                    break;
                case "geo":
                    if (words.Length < 4 || words[1] != "fix")
                        throw new ArgumentException("geo fix LAT LON [ACCURACY]");
                    double lat = Number(words[2]), lon = Number(words[3]), accuracy = words.Length > 4 ? Number(words[4]) : 5;
                    PhoneStandIn.LastKnownLocation = new Location(lat, lon) { Accuracy = accuracy };
                    foreach (var listener in AndroidStandIn.LocationListeners.ToList())
                        Act(() => listener.OnLocationChanged(new Android.Locations.Location("gps") { Latitude = lat, Longitude = lon, Accuracy = (float)accuracy }));
                    break;
                case "photo":
                    PhoneStandIn.NextPhotoFile = Path.GetFullPath(Rest(command, 1));
                    break;
                case "contact":
                    if (words.Length < 4)
                        throw new ArgumentException("contact EMAIL|- PHONE|- NAME");
                    var contact = new Contact { DisplayName = Rest(command, 3) };
                    if (words[1] != "-")
                        contact.Emails.Add(new ContactEmail { EmailAddress = words[1] });
                    if (words[2] != "-")
                        contact.Phones.Add(new ContactPhone { PhoneNumber = words[2] });
                    PhoneStandIn.Contacts.Add(contact);
                    break;
                case "link":
                    Act(() => AndroidStandIn.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(Rest(command, 1)))));
                    break;
                case "pinch":
                    var pinched = (View)TargetOf(words).Item;
                    double scale = Number(words[2]);
                    foreach (var pinch in pinched.GestureRecognizers.OfType<IPinchGestureController>())
                        Act(() =>
                        {
                            // A real pinch streams many scale updates around the fingers'
                            // midpoint; here exactly one update is sent, with the given scale and
                            // the origin fixed at the element's centre.
                            var origin = new Point(0.5, 0.5);
                            pinch.SendPinchStarted(pinched, origin);
                            pinch.SendPinch(pinched, scale, origin);
                            pinch.SendPinchEnded(pinched);
                        });
                    break;
                case "pan":
                    var panned = (View)TargetOf(words).Item;
                    double dx = Number(words[2]), dy = Number(words[3]);
                    if (panned is ListView list && dy > 0)
                        Act(list.BeginRefresh);
                    foreach (var pan in panned.GestureRecognizers.OfType<IPanGestureController>())
                        Act(() =>
                        {
                            pan.SendPanStarted(panned, 1);
                            pan.SendPan(panned, dx / 2, dy / 2, 1);
                            pan.SendPan(panned, dx, dy, 1);
                            pan.SendPanCompleted(panned, 1);
                        });
                    break;
                case "snap":
                    var snapshot = (TargetOf(words).Item as SKCanvasView)?.LastSnapshot ?? throw new ArgumentException("that element has no drawn canvas");
                    using (var data = snapshot.Encode(SKEncodedImageFormat.Png, 100))
                    using (var file = File.Create(Rest(command, 2)))
                        data.SaveTo(file);
                    break;
                case "sleep":
                    Act(AndroidStandIn.Stop);
                    break;
                case "resume":
                    Act(AndroidStandIn.Resume);
                    break;
                default:
                    throw new ArgumentException("unknown command: " + words[0]);
            }
        }

        // The app's own code runs here; what it throws is a crash, as on the phone.
        void Act(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Crashed(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        static void Focus(VisualElement element, bool focused) =>
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        // As a user types: the field gets the focus, its text changes, and it loses the focus again (Completed for an entry, the search key for a search bar).
        static void Type(InputView input, string text, bool search)
        {
            Focus(input, true);
            input.SetValueFromRenderer(input is SearchBar ? SearchBar.TextProperty : InputView.TextProperty, text);
            if (search && input is SearchBar bar)
                bar.OnSearchButtonPressed();
            if (input is Entry entry)
                entry.SendCompleted();
            Focus(input, false);
            if (input is Editor editor)
                editor.SendCompleted();
        }

        // A picker's item (by its text) or a date picker's date, chosen in the dialog the picker opens.
        static Action Pick(object target, string value)
        {
            var element = (VisualElement)target;
            BindableProperty property;
            object picked;
            if (target is Picker picker)
            {
                property = Picker.SelectedIndexProperty;
                picked = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase)));
                if ((int)picked < 0)
                    throw new ArgumentException($"no item '{value}'; items: {string.Join(" | ", picker.Items)}");
            }
            else if (target is DatePicker)
            {
                property = DatePicker.DateProperty;
                picked = DateTime.Parse(value, CultureInfo.InvariantCulture).Date;
            }
            else
                throw new ArgumentException("that element has nothing to pick");
            return () =>
            {
                Focus(element, true);
                element.SetValueFromRenderer(property, picked);
                Focus(element, false);
            };
        }

        static Action Toggle(object target)
        {
            var element = target as VisualElement;
            switch (target)
            {
                case Switch toggle:
                    return () => element.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                case CheckBox check:
                    return () => element.SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                case RadioButton radio:
                    return () => element.SetValueFromRenderer(RadioButton.IsCheckedProperty, true);
            }
            throw new ArgumentException("that element takes no tap or toggle; use type or pick");
        }

        static Action Answer(string button)
        {
            var dialog = AndroidStandIn.Dialogs.LastOrDefault() ?? throw new ArgumentException("no alert is open");
            Action answer = dialog switch
            {
                AlertArguments alert when button == alert.Accept || button == alert.Cancel => () => alert.SetResult(button == alert.Accept),
                ActionSheetArguments sheet when sheet.Buttons.Append(sheet.Cancel).Append(sheet.Destruction).Contains(button) => () => sheet.SetResult(button),
                PromptArguments prompt => () => prompt.SetResult(button == prompt.Cancel ? null : button),
                _ => throw new ArgumentException($"the dialog has no button '{button}'")
            };
            return () =>
            {
                AndroidStandIn.Dialogs.Remove(dialog);
                answer();
            };
        }

        // The hardware back button: an open dialog is cancelled, a popup closed as the popup library does, else the activity handles it.
        static void Back()
        {
            var dialog = AndroidStandIn.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                AndroidStandIn.Dialogs.Remove(dialog);
                (dialog as AlertArguments)?.SetResult(false);
                (dialog as ActionSheetArguments)?.SetResult(null);
                (dialog as PromptArguments)?.SetResult(null);
            }
            else if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            else if (AndroidStandIn.Resumed)
                AndroidStandIn.Activity.OnBackPressed();
        }

        // The process ends: the activity is destroyed, the app's static platform state cleared and the main loop stopped.
        public void Dispose()
        {
            if (looper == null)
                return;
            // When a real process ends, its static state goes with it; here it is cleared by hand,
            // including MessagingCenter's non-public subscriber list through reflection, so a
            // later Phone in the same process finds no popups, subscribers or current Application
            // left over.
            looper.Call(() =>
            {
                AndroidStandIn.Shutdown();
                (PopupNavigation.Instance.PopupStack as IList)?.Clear();
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MessagingCenter.Instance, null);
                Application.ClearCurrent();
            });
            looper.Quit();
            looper = null;
        }
    }
}
