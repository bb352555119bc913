// Part of the stand-in device: the phone. It keeps the device folder, gives Xamarin.Forms its
// platform, launches the app's MainLauncher activity as Android would, and runs typed commands,
// answering each with the text screen. The program and the tests drive it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Text;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SmartAccount.Host
{
    public sealed class Phone : IDisposable
    {
        public const string Help =
@"commands (NAME is a control's x:Name, or its text; case does not matter):
  tap NAME|TEXT         button, image button, tap gesture, toolbar item, or list row by its text
  tap row N [LIST]      the N-th row (from 1) of the list on screen, or of list LIST
  tap row N NAME|TEXT   a button, image button or tap gesture inside the N-th row
  type NAME TEXT        focus an entry, editor or search bar and replace its text
                        (a NAME with spaces, such as a placeholder, goes in ""quotes"")
  enter [NAME]          the enter key: Completed (entry, editor) or search (search bar)
  pick NAME ITEM        choose a picker item by its text, or by its number (from 1)
  date NAME yyyy-MM-dd  set a date picker
  check NAME on|off     check box, switch or radio button
  answer TEXT           press a button of the open alert or action sheet; a prompt's text
  drawer open|close     open or close the drawer (the master page)
  back                  the Back key: closes a dialog or file screen, else the activity's OnBackPressed
  outside               a tap on the dimmed background beside the popup on top, which closes it
  alarm                 deliver the next due alarm to its receiver, the clock reading its time
  network on|off        connect or disconnect the device's network
  file PATH|cancel      answer the oldest screen waiting for a file (picker, camera, save-as)
  screen                show the screen again
  wait                  let pending background work finish
  help                  this list
  quit                  end the program
lines starting with '* ' are what the device showed; '! ' marks an error.";

        /// <summary>Called on each Start before the app launches, for resetting the app's own static
        /// state (for example App.Database) between starts in one process.</summary>
        public static Action ResetApp;

        private static Phone current;

        private static readonly string[] Variables = { "HOME", "XDG_DOCUMENTS_DIR" };
        private string[] saved;

        private readonly List<string> shown = new List<string>();
        private readonly List<object> dialogs = new List<object>();
        private readonly List<Page> appeared = new List<Page>();
        private Screen screen;
        private bool started;
        private VisualElement focused;

        /// <summary>The name of the Android head's assembly, which holds the MainLauncher activity.</summary>
        public string AppAssembly { get; set; } = "SmartAccount.Droid";

        public MainThread Main { get; private set; }

        public Application App { get; private set; }

        public bool Ended { get; private set; }

        public int? ExitCode { get; private set; }

        public List<Exception> Crashes { get; } = new List<Exception>();

        /// <summary>Set before Start: the device runs the mail server stand-in (Mail) under the
        /// device folder, points the app's mail settings at it and trusts its certificate.</summary>
        public bool Smtp { get; set; }

        public SmtpReceiver Mail { get; private set; }

        /// <summary>The page on top: popup, modal, or the current page of the main page (the drawer
        /// when open).</summary>
        public Page CurrentPage => TopPage(out _);

        /// <summary>The controls of the last screen, in order.</summary>
        public IReadOnlyList<Control> Controls => screen?.Controls ?? new List<Control>();

        /// <summary>The open alerts, action sheets and prompts (AlertArguments, ActionSheetArguments,
        /// PromptArguments), the last on top.</summary>
        public IReadOnlyList<object> Dialogs => dialogs;

        /// <summary>Starts the device on a folder and launches the app; returns the first screen.</summary>
        public string Start(string deviceFolder)
        {
            current?.Dispose();
            current = this;
            saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();
            DeviceHub.Root = Path.GetFullPath(deviceFolder);
            Directory.CreateDirectory(DeviceHub.DataDir);
            Directory.CreateDirectory(DeviceHub.ExternalDir);
            // Environment.SpecialFolder.Personal is HOME on Android; .NET on Linux reads it from
            // XDG_DOCUMENTS_DIR (else HOME/Documents), on every call.
            Environment.SetEnvironmentVariable("HOME", DeviceHub.DataDir);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DeviceHub.DataDir);

            DeviceHub.Shown.Clear();
            DeviceHub.Online = true;
            DeviceHub.FileRequests.Clear();
            DeviceHub.Alarms.Clear();
            DeviceHub.Showing += OnShowing;
            DeviceHub.ApplicationLoaded = OnApplicationLoaded;
            DeviceHub.Exited = OnExited;
            if (Smtp)
            {
                StartMail();
            }

            Main = new MainThread { AfterEach = SyncPages, Crashed = OnCrash, WaitingForPerson = () => dialogs.Count > 0 || DeviceHub.FileRequests.Count > 0 };
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
            Application.ClearCurrent();
            Ticker.SetDefault(null);
            Device.PlatformServices = new PlatformServices(Main, () => OnExited(0));
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            // Implementations made for an earlier start are dropped (they are made anew on demand).
            (typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as System.Collections.IDictionary)?.Clear();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => dialogs.Add(args));

            var droid = Assembly.Load(new AssemblyName(AppAssembly));
            var register = typeof(DependencyService).GetMethods().First(m => m.Name == "Register" && m.GetGenericArguments().Length == 1);
            var implementor = typeof(DependencyAttribute).GetProperty("Implementor", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (var dependency in droid.GetCustomAttributes<DependencyAttribute>())
            {
                register.MakeGenericMethod((Type)implementor.GetValue(dependency)).Invoke(null, null);
            }
            var launcher = droid.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity with MainLauncher = true in " + AppAssembly);
            ResetApp?.Invoke();

            Main.Mark();
            Main.Run(() => Activities.Launch(launcher));
            Main.RunUntilIdle();
            return Output(null);
        }

        /// <summary>Runs one typed command and returns what happened and the screen after it.</summary>
        public string Run(string command)
        {
            command = (command ?? "").Trim();
            int space = command.IndexOf(' ');
            string verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : command.Substring(space + 1).Trim();
            if (verb == "help" || verb == "")
            {
                return Help + Environment.NewLine;
            }
            if (verb == "quit")
            {
                Ended = true;
                Main?.Close();
                return "bye" + Environment.NewLine;
            }
            if (Ended || Main == null)
            {
                return Output(null);
            }
            string error = null;
            Render();
            Main.Mark();
            Main.Run(() => error = Do(verb, arg));
            if (verb == "wait")
            {
                Main.RunUntilIdle(300, 30000);
            }
            else
            {
                Main.RunUntilIdle();
            }
            return Output(error);
        }

        /// <summary>The screen as it is now.</summary>
        public string Screen() => Render();

        /// <summary>Between commands: runs what the app posts for up to waitMs and returns the
        /// lines the device showed meanwhile.</summary>
        public string Idle(int waitMs)
        {
            if (!Ended)
            {
                Main?.Pump(waitMs);
            }
            lock (shown)
            {
                var text = string.Concat(shown.Select(s => s + Environment.NewLine));
                shown.Clear();
                return text;
            }
        }

        public void Dispose()
        {
            if (current != this)
            {
                return;
            }
            current = null;
            DeviceHub.Showing -= OnShowing;
            DeviceHub.ApplicationLoaded = null;
            DeviceHub.Exited = null;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            Main?.Close();
            try
            {
                PopupNavigation.Instance.PopAllAsync(false);
                foreach (var activity in Activities.Stack.Reverse().ToList())
                {
                    activity.Finish();
                }
            }
            catch (Exception)
            {
            }
            Application.ClearCurrent();
            if (Mail != null)
            {
                Mail.Dispose();
#pragma warning disable SYSLIB0014
                ServicePointManager.ServerCertificateValidationCallback = null;
#pragma warning restore SYSLIB0014
            }
            for (int i = 0; i < Variables.Length && saved != null; i++)
            {
                Environment.SetEnvironmentVariable(Variables[i], saved[i]);
            }
            Ended = true;
        }

        /// <summary>The mail server the app's settings (SmtpHostKey, SmtpPortKey) point at, and a
        /// trust store that also accepts its certificate, as a device with it installed would.</summary>
        private void StartMail()
        {
            string folder = Path.Combine(DeviceHub.Root, "mail");
            Mail = new SmtpReceiver(folder);
            CrossSettings.Current.AddOrUpdateValue("SmtpHostKey", "127.0.0.1");
            CrossSettings.Current.AddOrUpdateValue("SmtpPortKey", Mail.Port);
            string trusted = Mail.Certificate.GetCertHashString();
#pragma warning disable SYSLIB0014
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || certificate?.GetCertHashString() == trusted;
#pragma warning restore SYSLIB0014
            DeviceHub.Show("mail", "SMTP server on 127.0.0.1:" + Mail.Port + ", messages stored in " + folder);
        }

        private string Output(string error)
        {
            var text = new StringBuilder();
            if (error != null)
            {
                text.AppendLine("! " + error);
            }
            text.Append(Idle(0));
            text.Append(Render());
            return text.ToString();
        }

        private void OnShowing(string line)
        {
            lock (shown)
            {
                shown.Add("* " + line);
            }
        }

        private void OnCrash(Exception e)
        {
            Crashes.Add(e);
            var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            var where = inner.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            OnShowing("crash: " + inner.GetType().Name + ": " + inner.Message + (where == null ? "" : " (" + where + ")"));
        }

        private void OnExited(int code)
        {
            if (Ended)
            {
                return;
            }
            Ended = true;
            ExitCode = code;
            OnShowing("process: the app ended (exit code " + code + ")");
            Main.Close();
        }

        // ---- the platform's part: loading the app, pages shown, appearing and disappearing ----

        private void OnApplicationLoaded(object application)
        {
            App = (Application)application;
            EnablePages();
            Main.Post(_ =>
            {
                try
                {
                    App.SendStart();
                }
                finally
                {
                    started = true;
                }
            }, null);
        }

        /// <summary>Marks every page of the app platform-enabled (as renderers would), so that
        /// alerts go through MessagingCenter.</summary>
        private void EnablePages()
        {
            var pages = new List<Page>();
            void Add(Element element)
            {
                if (element is Page page)
                {
                    pages.Add(page);
                    foreach (var child in ((IElementController)page).LogicalChildren)
                    {
                        Add(child);
                    }
                }
            }
            Add(App?.MainPage);
            foreach (var modal in App?.NavigationProxy?.ModalStack ?? new List<Page>())
            {
                Add(modal);
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                Add(popup);
            }
            foreach (var page in pages.Where(p => !p.IsPlatformEnabled))
            {
                page.IsPlatformEnabled = true;
            }
        }

        /// <summary>After each item of work: pages that came into view get Appearing, those that
        /// left it Disappearing, as Android's renderers do (popups raise their own).</summary>
        private void SyncPages()
        {
            // An Appearing handler may navigate again: repeat until nothing changes.
            for (int round = 0; round < 10 && App != null && !Ended; round++)
            {
                EnablePages();
                if (!started || !SyncPagesOnce())
                {
                    return;
                }
            }
        }

        private bool SyncPagesOnce()
        {
            var visible = new List<Page>();
            void Add(Page page)
            {
                if (page == null)
                {
                    return;
                }
                visible.Add(page);
                switch (page)
                {
                    case NavigationPage navigation:
                        Add(navigation.CurrentPage);
                        break;
                    case FlyoutPage flyout:
                        Add(flyout.Flyout);
                        Add(flyout.Detail);
                        break;
                    case TabbedPage tabbed:
                        Add(tabbed.CurrentPage);
                        break;
                }
            }
            var modals = App.NavigationProxy.ModalStack;
            Add(modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage);
            var gone = appeared.AsEnumerable().Reverse().Where(p => !visible.Contains(p)).ToList();
            var come = visible.Where(p => !appeared.Contains(p)).ToList();
            foreach (var page in gone)
            {
                appeared.Remove(page);
                page.SendDisappearing();
            }
            foreach (var page in come)
            {
                appeared.Add(page);
                page.SendAppearing();
            }
            return gone.Count + come.Count > 0;
        }

        private static Page Resolve(Page page, ref string what)
        {
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        break;
                    case FlyoutPage flyout when flyout.IsPresented && flyout.Flyout != null:
                        what = "drawer ";
                        page = flyout.Flyout;
                        break;
                    case FlyoutPage flyout when flyout.Detail != null:
                        page = flyout.Detail;
                        break;
                    case TabbedPage tabbed when tabbed.CurrentPage != null:
                        page = tabbed.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        private Page TopPage(out string what)
        {
            what = "";
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                what = "popup ";
                return popups[popups.Count - 1];
            }
            if (App == null)
            {
                return null;
            }
            var modals = App.NavigationProxy.ModalStack;
            if (modals.Count > 0)
            {
                what = "modal ";
                return Resolve(modals[modals.Count - 1], ref what);
            }
            return App.MainPage == null ? null : Resolve(App.MainPage, ref what);
        }

        // ---- the screen ----

        private string Render()
        {
            screen = new Screen();
            var activity = Activities.Top;
            if (Ended)
            {
                screen.Line("== the app is not running" + (ExitCode == null ? "" : " (exit code " + ExitCode + ")") + " ==");
            }
            else if (DeviceHub.FileRequests.Count > 0)
            {
                screen.Line("== waiting for a file: " + DeviceHub.FileRequests[0].What + " ==");
                screen.Line("(file PATH, or file cancel)");
            }
            else if (dialogs.Count > 0)
            {
                Dialog(dialogs[dialogs.Count - 1]);
            }
            else if (activity != null && !(activity is Xamarin.Forms.Platform.Android.FormsAppCompatActivity))
            {
                screen.Line("== activity " + activity.GetType().Name + " ==");
            }
            else if (activity == null && Activities.Stack.Count == 0 && App != null)
            {
                screen.Line("== no activity: the app's screen is closed ==");
            }
            else
            {
                var page = TopPage(out string what);
                if (page == null)
                {
                    screen.Line("== no page ==");
                }
                else
                {
                    screen.Page(page, what);
                }
            }
            return screen.Text;
        }

        private void Dialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    screen.Line("== alert" + Title(alert.Title) + " ==");
                    Message(alert.Message);
                    screen.Line("buttons: " + Buttons(alert.Accept, alert.Cancel));
                    break;
                case ActionSheetArguments sheet:
                    screen.Line("== action sheet" + Title(sheet.Title) + " ==");
                    screen.Line("buttons: " + Buttons(new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).ToArray()));
                    break;
                case PromptArguments prompt:
                    screen.Line("== prompt" + Title(prompt.Title) + " ==");
                    Message(prompt.Message);
                    screen.Line("entry: \"" + prompt.InitialValue + "\"" + (string.IsNullOrEmpty(prompt.Placeholder) ? "" : " (" + prompt.Placeholder + ")"));
                    screen.Line("buttons: " + Buttons(prompt.Accept, prompt.Cancel) + "  (answer TEXT accepts; back cancels)");
                    break;
            }
        }

        private static string Title(string title) => string.IsNullOrEmpty(title) ? "" : ": " + title;

        private void Message(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                screen.Line(message);
            }
        }

        private static string Buttons(params string[] buttons) =>
            string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]"));

        // ---- commands ----

        private string Do(string verb, string arg)
        {
            // The name is the first word, or a "quoted text" (a placeholder with spaces).
            string name = arg, rest = "";
            int end = arg.StartsWith("\"") ? arg.IndexOf('"', 1) : arg.IndexOf(' ');
            if (end > 0)
            {
                name = arg.StartsWith("\"") ? arg.Substring(1, end - 1) : arg.Substring(0, end);
                rest = arg.Substring(end + 1).Trim();
            }
            switch (verb)
            {
                case "tap":
                    return Tap(arg);
                case "type":
                    return Type(name, rest);
                case "enter":
                    return Enter(name);
                case "pick":
                    return Pick(name, rest);
                case "date":
                    return Date(name, rest);
                case "check":
                    return Check(name, rest);
                case "answer":
                    return Answer(arg);
                case "drawer":
                    return Drawer(arg);
                case "back":
                    return Back();
                case "outside":
                    return Outside();
                case "alarm":
                    return Alarm();
                case "network":
                    if (!Same(arg, "on") && !Same(arg, "off"))
                    {
                        return "network on|off";
                    }
                    DeviceHub.Online = Same(arg, "on");
                    return null;
                case "file":
                    return File(arg);
                case "screen":
                case "wait":
                    return null;
                default:
                    return "unknown command '" + verb + "' (help lists them)";
            }
        }

        private static bool Same(string a, string b) =>
            a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>The control named so (x:Name), else the one showing that text.</summary>
        private Control Find(string key, Func<Control, bool> fits = null)
        {
            var controls = screen.Controls.Where(c => fits == null || fits(c)).ToList();
            return controls.FirstOrDefault(c => Same(c.Name, key))
                ?? controls.FirstOrDefault(c => Same(c.Text, key))
                ?? controls.FirstOrDefault(c => c.Kind == "row" && c.Text.Split(" | ").Any(t => Same(t, key)))
                ?? controls.FirstOrDefault(c => Same(c.Display, key))
                ?? controls.FirstOrDefault(c => Same((c.Element as Entry)?.Placeholder ?? (c.Element as Editor)?.Placeholder ?? (c.Element as SearchBar)?.Placeholder ?? (c.Element as Picker)?.Title, key));
        }

        private string Blocked()
        {
            if (DeviceHub.FileRequests.Count > 0)
            {
                return "a file screen is open (file PATH, file cancel or back)";
            }
            return dialogs.Count > 0 ? "a dialog is open (answer it, or back)" : null;
        }

        private string Tap(string key)
        {
            if (Blocked() is string blocked)
            {
                return blocked;
            }
            var words = key.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length >= 2 && words[0].Equals("row", StringComparison.OrdinalIgnoreCase) && int.TryParse(words[1], out int number))
            {
                var list = words.Length > 2 ? Find(words[2], c => c.Kind == "list")?.Element as ListView : null;
                var row = screen.Controls.FirstOrDefault(c => c.Kind == "row" && c.Number == number && (list == null || c.List == list));
                if (row == null || words.Length == 2 || list != null)
                {
                    return row == null ? "no row " + number + " on screen" : TapRow(row);
                }
                // A control inside the row: the rest of the words name it or show its text.
                key = string.Join(" ", words.Skip(2));
                var inner = Find(key, c => c.Kind != "row" && c.Cell == row.Cell);
                if (inner == null)
                {
                    return "row " + number + " has nothing named or showing '" + key + "'";
                }
                return TapControl(inner, key);
            }
            var control = Find(key);
            if (control == null)
            {
                return "nothing named or showing '" + key + "' on screen";
            }
            return TapControl(control, key);
        }

        private string TapControl(Control control, string key)
        {
            if (control.Element is ToolbarItem item)
            {
                if (!item.IsEnabled)
                {
                    return "'" + key + "' is disabled";
                }
                ((IMenuItemController)item).Activate();
                return null;
            }
            for (Element e = control.Element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled)
                {
                    return "'" + key + "' is disabled";
                }
                switch (e)
                {
                    case Cell _:
                        return TapRow(control);
                    case Button button:
                        // Only Clicked is raised here, while a touch on an Android button also
                        // raises Pressed when it goes down and Released when it lifts.
                        button.SendClicked();
                        return null;
                    case ImageButton imageButton:
                        imageButton.SendClicked();
                        return null;
                    case Entry _:
                    case Editor _:
                    case SearchBar _:
                        Focus((VisualElement)e);
                        return null;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList())
                        {
                            tap.SendTapped(view);
                        }
                        return null;
                }
            }
            return "'" + key + "' does nothing when tapped";
        }

        private static string TapRow(Control row)
        {
            if (!row.List.IsEnabled)
            {
                return "the list is disabled";
            }
            row.List.NotifyRowTapped(row.Group, row.Row, row.Cell, false);
            return null;
        }

        private void Focus(VisualElement element)
        {
            if (focused == element)
            {
                return;
            }
            Unfocus();
            focused = element;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        private void Unfocus()
        {
            var element = focused;
            focused = null;
            if (element != null)
            {
                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
        }

        private Control FindInput(string name, string what, out string error, params Type[] types)
        {
            error = Blocked();
            if (error != null)
            {
                return null;
            }
            var control = Find(name, c => c.Element != null && types.Any(t => t.IsInstanceOfType(c.Element)));
            if (control == null)
            {
                error = "no " + what + " named '" + name + "' on screen";
            }
            else if (control.Element is VisualElement visual && !visual.IsEnabled)
            {
                error = "'" + name + "' is disabled";
                control = null;
            }
            return control;
        }

        private string Type(string name, string text)
        {
            var control = FindInput(name, "entry, editor or search bar", out string error, typeof(Entry), typeof(Editor), typeof(SearchBar));
            if (control == null)
            {
                return error;
            }
            var element = (InputView)control.Element;
            if (element.MaxLength >= 0 && text.Length > element.MaxLength)
            {
                text = text.Substring(0, element.MaxLength);
            }
            // The text is set in one step, so TextChanged fires once, where Android's keyboard
            // changes it key by key; IsReadOnly and the Keyboard kind are not checked here, though
            // on Android a read-only entry takes no typing and a numeric keyboard limits the
            // characters.
            Focus(element);
            var property = element is Entry ? Entry.TextProperty : element is Editor ? Editor.TextProperty : SearchBar.TextProperty;
            ((IElementController)element).SetValueFromRenderer(property, text);
            return null;
        }

        private string Enter(string name)
        {
            VisualElement element = focused;
            if (name != "")
            {
                var control = FindInput(name, "entry, editor or search bar", out string error, typeof(Entry), typeof(Editor), typeof(SearchBar));
                if (control == null)
                {
                    return error;
                }
                element = (VisualElement)control.Element;
            }
            switch (element)
            {
                case Entry entry:
                    Unfocus();
                    entry.SendCompleted();
                    return null;
                case Editor editor:
                    Unfocus();
                    editor.SendCompleted();
                    return null;
                case SearchBar search:
                    search.OnSearchButtonPressed();
                    return null;
                default:
                    return "no entry has the focus (enter NAME)";
            }
        }

        private string Pick(string name, string item)
        {
            var control = FindInput(name, "picker", out string error, typeof(Picker));
            if (control == null)
            {
                return error;
            }
            var picker = (Picker)control.Element;
            int index = picker.Items.ToList().FindIndex(i => Same(i, item));
            if (index < 0 && int.TryParse(item, out int number) && number >= 1 && number <= picker.Items.Count)
            {
                index = number - 1;
            }
            if (index < 0)
            {
                return "'" + name + "' has no item '" + item + "'";
            }
            // No item dialog opens here, unlike Android: the index is set at once, between a focus
            // and an unfocus.
            Focus(picker);
            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
            Unfocus();
            return null;
        }

        private string Date(string name, string text)
        {
            var control = FindInput(name, "date picker", out string error, typeof(DatePicker));
            if (control == null)
            {
                return error;
            }
            if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return "the date must be yyyy-MM-dd";
            }
            var picker = (DatePicker)control.Element;
            // As with pick, no calendar dialog opens; the parsed date is set at once.
            Focus(picker);
            ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
            Unfocus();
            return null;
        }

        private string Check(string name, string state)
        {
            var control = FindInput(name, "check box, switch or radio button", out string error, typeof(CheckBox), typeof(Switch), typeof(RadioButton));
            if (control == null)
            {
                return error;
            }
            bool on;
            if (Same(state, "on"))
            {
                on = true;
            }
            else if (Same(state, "off"))
            {
                on = false;
            }
            else
            {
                return "check NAME on|off";
            }
            // A radio button can be set off here, while on Android a tap never unchecks one.
            var property = control.Element is CheckBox ? CheckBox.IsCheckedProperty : control.Element is Switch ? Switch.IsToggledProperty : RadioButton.IsCheckedProperty;
            ((IElementController)control.Element).SetValueFromRenderer(property, on);
            return null;
        }

        private string Answer(string text)
        {
            if (dialogs.Count == 0)
            {
                return "no alert, action sheet or prompt is open";
            }
            var dialog = dialogs[dialogs.Count - 1];
            switch (dialog)
            {
                case AlertArguments alert when Same(alert.Accept, text):
                    dialogs.Remove(dialog);
                    alert.SetResult(true);
                    return null;
                case AlertArguments alert when Same(alert.Cancel, text):
                    dialogs.Remove(dialog);
                    alert.SetResult(false);
                    return null;
                case ActionSheetArguments sheet:
                    var button = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons).FirstOrDefault(b => Same(b, text));
                    if (button == null)
                    {
                        break;
                    }
                    dialogs.Remove(dialog);
                    sheet.SetResult(button);
                    return null;
                case PromptArguments prompt:
                    dialogs.Remove(dialog);
                    prompt.SetResult(prompt.MaxLength >= 0 && text.Length > prompt.MaxLength ? text.Substring(0, prompt.MaxLength) : text);
                    return null;
            }
            return "the dialog has no button '" + text + "'";
        }

        private string Drawer(string state)
        {
            if (Blocked() is string blocked)
            {
                return blocked;
            }
            Page page = App?.MainPage;
            var modals = App?.NavigationProxy.ModalStack;
            if (modals != null && modals.Count > 0)
            {
                page = modals[modals.Count - 1];
            }
            while (page is NavigationPage navigation)
            {
                page = navigation.CurrentPage;
            }
            if (!(page is FlyoutPage flyout))
            {
                return "this screen has no drawer";
            }
            if (!Same(state, "open") && !Same(state, "close"))
            {
                return "drawer open|close";
            }
            flyout.IsPresented = Same(state, "open");
            return null;
        }

        private string Back()
        {
            if (DeviceHub.FileRequests.Count > 0)
            {
                return File("cancel");
            }
            if (dialogs.Count > 0)
            {
                var dialog = dialogs[dialogs.Count - 1];
                dialogs.Remove(dialog);
                switch (dialog)
                {
                    case AlertArguments alert:
                        alert.SetResult(false);
                        break;
                    case ActionSheetArguments sheet:
                        sheet.SetResult(null);
                        break;
                    case PromptArguments prompt:
                        prompt.SetResult(null);
                        break;
                }
                return null;
            }
            if (Activities.Top == null)
            {
                return "no activity to go back from";
            }
            Activities.BackPressed();
            return null;
        }

        /// <summary>The popups close on a tap beside them (none of the app's turns that off).</summary>
        private string Outside()
        {
            if (Blocked() is string blocked)
            {
                return blocked;
            }
            if (PopupNavigation.Instance.PopupStack.Count == 0)
            {
                return "no popup is open";
            }
            // Pops the top popup directly, unlike Rg.Plugins.Popup on a device, which first raises
            // the page's BackgroundClicked and asks OnBackgroundClicked, closing only when
            // CloseWhenBackgroundIsClicked is true.
            PopupNavigation.Instance.PopAsync();
            return null;
        }

        private string Alarm()
        {
            var alarm = DeviceHub.Alarms.OrderBy(a => a.TriggerAtMillis).FirstOrDefault();
            if (alarm == null)
            {
                return "no alarm is set";
            }
            long at = alarm.TriggerAtMillis;
            if (alarm.IntervalMillis > 0)
            {
                alarm.TriggerAtMillis += alarm.IntervalMillis;
            }
            else
            {
                DeviceHub.Alarms.Remove(alarm);
            }
            // The alarm is delivered only when this command is given, not when its time comes as
            // Android's AlarmManager would; a repeating one has already moved one interval on.
            AtTime(at, () =>
            {
                DeviceHub.Show("alarm", (alarm.Describe ?? ("request code " + alarm.RequestCode)) + "; the clock reads " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                alarm.Deliver();
            });
            return null;
        }

        /// <summary>Runs what the device does at an alarm's time: meanwhile the device clock
        /// (DateTime.Now) reads the alarm's time of day (within its first minute), on the day
        /// nearest to now, through a local time zone (TZ) whose offset makes it so.</summary>
        private static void AtTime(long unixMillis, Action action)
        {
            double offset = (DateTimeOffset.FromUnixTimeMilliseconds(unixMillis).ToLocalTime().DateTime - DateTime.UtcNow).TotalMinutes;
            int seconds = 60 * (int)Math.Ceiling(offset - 1440 * Math.Round(offset / 1440));
            // A time zone file (TZif) with one type: the offset in seconds, named DEV.
            var zone = new byte[54];
            Encoding.ASCII.GetBytes("TZif").CopyTo(zone, 0);
            zone[39] = 1;
            zone[43] = 4;
            for (int i = 0; i < 4; i++)
            {
                zone[44 + i] = (byte)(seconds >> (24 - 8 * i));
            }
            Encoding.ASCII.GetBytes("DEV").CopyTo(zone, 50);
            string file = Path.Combine(DeviceHub.Root, "clock.tzif");
            System.IO.File.WriteAllBytes(file, zone);
            string saved = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", file);
            TimeZoneInfo.ClearCachedData();
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", saved);
                TimeZoneInfo.ClearCachedData();
            }
        }

        private string File(string path)
        {
            if (path == "")
            {
                return "file PATH, or file cancel";
            }
            FileRequest request;
            lock (DeviceHub.FileRequests)
            {
                request = DeviceHub.FileRequests.FirstOrDefault();
                if (request == null)
                {
                    return "no screen is waiting for a file";
                }
                DeviceHub.FileRequests.RemoveAt(0);
            }
            request.Answer(Same(path, "cancel") ? null : Path.GetFullPath(path));
            return null;
        }
    }
}
