// The phone stand-in: plays the phone and Xamarin.Forms' Android platform for the app's own App,
// and no more. It enables and shows pages, sends Appearing and Disappearing as the visible page
// changes, keeps the modal pages, shows alerts and the loading text, and prints its screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Cyredor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Phone
{
    public class PhoneHost : INavigation, IUserDialogs
    {
        static readonly TimeSpan SettleTimeout = TimeSpan.FromSeconds(60);

        readonly MainThread mainThread = new MainThread();
        readonly List<Page> modalPages = new List<Page>();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        string loading;

        public Gallery Gallery { get; } = new Gallery();

        public Application App { get; private set; }

        /// <summary>The page on screen: the top modal page, else the main page, inside its
        /// NavigationPage.</summary>
        public Page VisiblePage { get; private set; }

        /// <summary>Starts the app on this phone and shows its MainPage.</summary>
        public PhoneHost()
        {
            Run(() =>
            {
                var platform = new Platform(mainThread);
                Xamarin.Forms.Device.PlatformServices = platform;
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
                DependencyService.RegisterSingleton<IMediaService>(Gallery);
                UserDialogs.Instance = this;
                // Alerts are only collected here until an answer command settles them, whereas
                // Xamarin.Forms on Android shows each one as a dialog on the screen.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));

                App = new App();
                App.NavigationProxy.Inner = this;
                App.PropertyChanged += (sender, e) =>
                {
                    // As on Android, a new main page closes the modal pages.
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        modalPages.Clear();
                        Refresh();
                    }
                };
                App.SendStart();
                Refresh();
            });
        }

        /// <summary>Runs the action on the main thread and waits until the app has settled.</summary>
        public void Run(Action action)
        {
            Exception error = null;
            mainThread.Invoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            var deadline = DateTime.Now + SettleTimeout;
            while (!mainThread.IsSettled(alerts.Count > 0) && DateTime.Now < deadline)
            {
                Thread.Sleep(10);
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>One command of the screen: type, tap, answer, pick, scan, deny or allow.</summary>
        public void Do(string command)
        {
            var words = command.TrimStart().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "type":
                    var nameAndText = rest.Split(new[] { ' ' }, 2);
                    Run(() => Type(nameAndText[0], nameAndText.Length > 1 ? nameAndText[1] : ""));
                    break;
                case "tap":
                    Run(() => Tap(rest));
                    break;
                case "answer":
                    Run(() => Answer(rest));
                    break;
                case "pick":
                    Gallery.NextPick = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    break;
                case "scan":
                    Run(() => Scan(rest));
                    break;
                case "deny":
                    Permissions.UserAnswer = PermissionStatus.Denied;
                    break;
                case "allow":
                    Permissions.UserAnswer = PermissionStatus.Granted;
                    break;
                default:
                    throw new ArgumentException("unknown command: " + command);
            }
        }

        public string Screen
        {
            get
            {
                var screen = new StringBuilder("== " + VisiblePage.GetType().Name + "\n");
                foreach (var element in Shown(VisiblePage).Where(e => e.StyleId != null))
                {
                    var text = element is Entry entry ? (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text ?? "")
                        : element is Label label ? (label.FormattedText?.ToString() ?? label.Text)
                        : element is Button button ? button.Text : null;
                    if (text != null)
                    {
                        screen.Append(element.StyleId + ": " + text + (((VisualElement)element).IsEnabled ? "" : " [disabled]") + "\n");
                    }
                }
                foreach (var alert in alerts)
                {
                    var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]");
                    screen.Append("alert: " + alert.Title + " | " + alert.Message + " | " + string.Join(" ", buttons) + "\n");
                }
                if (loading != null)
                {
                    screen.Append("loading: " + loading + "\n");
                }
                return screen.ToString();
            }
        }

        /// <summary>The element and all below it that are visible.</summary>
        static IEnumerable<Element> Shown(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return Enumerable.Empty<Element>();
            }
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Shown));
        }

        T Find<T>(string name) where T : Element
        {
            return Shown(VisiblePage).OfType<T>().FirstOrDefault(e => e.StyleId == name)
                ?? throw new ArgumentException("no " + name + " on screen");
        }

        void Type(string name, string text)
        {
            var entry = Find<Entry>(name);
            entry.Text = "";
            foreach (var character in text)
            {
                entry.Text += character;
            }
        }

        void Tap(string name)
        {
            var view = Find<View>(name);
            if (!view.IsEnabled)
            {
                return;
            }
            if (view is Button button)
            {
                button.SendClicked();
            }
            foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                recognizer.SendTapped(view);
            }
        }

        void Answer(string text)
        {
            var alert = alerts.LastOrDefault(a => a.Accept == text || a.Cancel == text)
                ?? throw new ArgumentException("no alert button reads " + text);
            alerts.Remove(alert);
            alert.SetResult(alert.Accept == text);
        }

        /// <summary>The camera reads a barcode on three frames in a row, on its own thread and before
        /// the main thread runs again; the scanner takes a frame only while it scans and analyses.</summary>
        void Scan(string text)
        {
            var scanner = Shown(VisiblePage).OfType<ZXingScannerView>().FirstOrDefault()
                ?? throw new ArgumentException("no scanner on screen");
            Task.Run(() =>
            {
                for (var frame = 0; frame < 3; frame++)
                {
                    if (scanner.IsScanning && scanner.IsAnalyzing)
                    {
                        // Every read carries null raw bytes, no result points and the format
                        // All_1D, where ZXing reports the bytes, the points and the single format
                        // it decoded.
                        scanner.RaiseScanResult(new Result(text, null, null, BarcodeFormat.All_1D));
                    }
                }
            }).Wait();
        }

        /// <summary>Enables the page on screen and, when it changed, sends Disappearing to the
        /// old one and Appearing to the new one.</summary>
        void Refresh()
        {
            var page = modalPages.Count > 0 ? modalPages[modalPages.Count - 1] : App.MainPage;
            page.IsPlatformEnabled = true;
            while (page is NavigationPage navigationPage)
            {
                navigationPage.Pushed -= Navigated;
                navigationPage.Pushed += Navigated;
                navigationPage.Popped -= Navigated;
                navigationPage.Popped += Navigated;
                navigationPage.PoppedToRoot -= Navigated;
                navigationPage.PoppedToRoot += Navigated;
                page = navigationPage.CurrentPage;
                page.IsPlatformEnabled = true;
            }
            if (page == VisiblePage)
            {
                return;
            }
            VisiblePage?.SendDisappearing();
            VisiblePage = page;
            page.SendAppearing();
        }

        void Navigated(object sender, NavigationEventArgs e) => Refresh();

        public IReadOnlyList<Page> ModalStack => modalPages;

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        /// <summary>
        /// The animated argument is ignored and the returned task is already complete, whereas
        /// Xamarin.Forms on Android animates the push when animated is true.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            modalPages.Add(page);
            Refresh();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        /// <summary>
        /// The animated argument is ignored here too, whereas Android animates the pop.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modalPages[modalPages.Count - 1];
            modalPages.Remove(page);
            Refresh();
            return Task.FromResult(page);
        }

        // As on Android, pages are pushed only inside a NavigationPage.
        public IReadOnlyList<Page> NavigationStack => throw new NotSupportedException();

        public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();

        public Task<Page> PopAsync() => throw new NotSupportedException();

        public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();

        public Task PopToRootAsync() => throw new NotSupportedException();

        public Task PopToRootAsync(bool animated) => throw new NotSupportedException();

        public Task PushAsync(Page page) => throw new NotSupportedException();

        public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();

        public void RemovePage(Page page) => throw new NotSupportedException();

        /// <summary>
        /// Only keeps the title for Screen to print, whereas Acr.UserDialogs shows a progress
        /// dialog over the app.
        /// </summary>
        public void ShowLoading(string title) => loading = title;

        public void HideLoading() => loading = null;
    }
}
