/*
 * Runs the Xamarin.Forms app on Android and handles the platform side. This covers startup setup,
 * exporting and restoring the database through activity results, a daily alarm schedule, and a
 * broadcast receiver that makes the 4 AM backup copy and posts reminder notifications. OnCreate
 * sets up the libraries, loads App and calls DailyBackup, which registers two repeating alarms
 * that both deliver to BackgroundReceiver; the receiver tells them apart only by the current hour.
 * A restore passes from OnActivityResult to RestoreData, which overwrites SAccount.db3 and updates
 * the shared Setting values SERNO and DefCurrency that the receiver reads later. Two renderers
 * adjust buttons and numeric entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android;
using Android.Widget;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SmartAccount.Droid.langA;
using Java.Util;
using Android.Net;
using Android.Content.PM;
using Java.IO;
using System.IO;
using Xamarin.Essentials;
using SQLite;
using System.Linq.Expressions;
using AndroidX.Core.App;
using Java.Lang;
using String = Java.Lang.String;
using System.Threading.Tasks;
using SmartAccount.Models;

namespace SmartAccount.Droid
{
    /// <summary>
    /// Because ConfigurationChanges lists screen size and orientation, rotating the device does not
    /// recreate the activity. OnCreate, with its subscription and alarm scheduling, therefore does
    /// not rerun on rotation. SingleTop reuses the top instance when the activity is relaunched, as
    /// happens with the notification tap intent built in BackgroundReceiver.
    /// </summary>
    [Activity(Label = "SmartAccountant", Icon = "@mipmap/icon1", Theme = "@style/MainTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Built in OnCreate from App.resourcesApp, so it is null until the first OnCreate has run.
        /// </summary>
        public static ResourceContainer _resourceContainer;
        /// <summary>
        /// Assigned at the start of OnCreate, so it holds the most recently created activity.
        /// </summary>
        public static FormsAppCompatActivity Instance { get; private set; }
        /// <summary>
        /// Derives App.screenHeight in dp from the physical pixel size. Example at density 2: a
        /// 900x1600 portrait screen gives dpWidth 799.75 and dpHeight 449.75, so screenHeight
        /// becomes 799. The same screen in landscape (1600x900) gives dpWidth 449.75, so the else
        /// branch stores 898.
        /// </summary>
        void scal() 
        {
            try
            {
                float density = Resources.DisplayMetrics.Density;
                int height = Resources.DisplayMetrics.HeightPixels;
                int width = Resources.DisplayMetrics.WidthPixels;
                // The dp value named dpHeight comes from the pixel width, and dpWidth from the
                // pixel height. The branch below compares them as they stand.
                double dpHeight = (width - 0.5f) / density;
                double dpWidth = (height - 0.5f) / density;
                if (dpWidth > dpHeight)
                {
                    App.screenHeight = (int)dpWidth;
                }
                else
                {
                    // The cast applies before the multiplication, so 449.75 becomes 449 and then
                    // 898.
                    App.screenHeight = (int)dpWidth * 2;
                }

            }
            catch { }
        }
        /// <summary>
        /// Order matters here. scal runs before base.OnCreate. The layout resources must be set
        /// before base.OnCreate inflates them. The Forms flags must be set before Forms.Init.
        /// App.resourcesApp must exist before new App() reads it.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            scal();
            Instance = this;
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            // Forms.SetFlags is only honoured before Forms.Init, which is why both flag calls come
            // first.
            Forms.SetFlags("Brush_Experimental");
            Rg.Plugins.Popup.Popup.Init(this, bundle);
            Forms.SetFlags("FastRenderers_Experimental");
            Forms.Init(this, bundle);
            CrossCurrentActivity.Current.Activity = this; // Get Activity
            CrossCurrentActivity.Current.Init(this, bundle); // Init

            InitThaiCalendarCrashFix();

            // The resource manager is stored on App before the App instance is constructed below,
            // so App code can use it from its constructor.
            App.resourcesApp = SmartAccount.Droid.langA.AppResources.ResourceManager;
            _resourceContainer = new ResourceContainer(App.resourcesApp);
            LoadApplication(new App());
            // Other code asks for a contact picker by sending "android_choose_contact" with a
            // string. The string is passed to ChooseContactActivity as the "number1" extra.
            MessagingCenter.Subscribe<GetAppPath, string>(this, "android_choose_contact", (sender, args) =>
            {
                Intent emailIntent = new Intent(Android.App.Application.Context, typeof(ChooseContactActivity));
                emailIntent.PutExtra("number1", args);
                StartActivity(emailIntent);
            });
            // This needs Application.Current, so it can only run after LoadApplication has created
            // the App. It makes the window resize, rather than pan, when the soft keyboard opens.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            // Runs on every create. The alarms use UpdateCurrent PendingIntents with fixed request
            // codes, so repeated calls replace the existing alarms instead of adding more.
            DailyBackup();
        }
        
        /// <summary>
        /// Forwards results to Xamarin.Essentials so its pending permission requests can complete,
        /// then to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        /// <summary>
        /// Acts only on the default Java locale string. An exact "th_TH" constructs a
        /// ThaiBuddhistCalendar. Any locale starting with "ar" switches the current thread's
        /// culture to en-US and constructs a GregorianCalendar. The calendar objects are discarded,
        /// so constructing them is their only effect. Any other locale string leaves the culture
        /// unchanged.
        /// </summary>
        private static void InitThaiCalendarCrashFix()
        {
            try
            {
                var locale = Java.Util.Locale.Default.ToString();
                if (locale == "th_TH")
                {
                    var thaiCalendar = new System.Globalization.ThaiBuddhistCalendar();
                }
                if (locale.StartsWith("ar"))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                    var gregCalendar = new System.Globalization.GregorianCalendar();
                }
            }
            catch { }
        }
        /// <summary>
        /// On API 23+, this first opens the system screen asking to exempt the app from battery
        /// optimisation, unless it is already exempt. It then schedules two inexact daily RTC
        /// wakeup alarms to BackgroundReceiver: request code 2 at the user's HOUR:MIN, and request
        /// code 1 at 04:00.
        /// </summary>
        public static void DailyBackup()
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    Intent showBackIntent = new Intent();
                    string packageName = Android.App.Application.Context.PackageName;
                    PowerManager pm = (PowerManager)Android.App.Application.Context.GetSystemService("power");
                    if (!pm.IsIgnoringBatteryOptimizations(packageName))
                    {
                        showBackIntent.SetAction(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
                        showBackIntent.SetData(Android.Net.Uri.Parse("package:" + packageName));
                        showBackIntent.SetFlags(ActivityFlags.NewTask);
                        Android.App.Application.Context.StartActivity(showBackIntent);
                    }
                }
                // An empty setting defaults the reminder time to 09:30. A non-numeric stored value
                // makes int.Parse throw, and the catch then leaves both alarms unscheduled.
                if (string.IsNullOrEmpty(Setting.Settings.HOUR))
                {
                    Setting.Settings.HOUR = "9";
                }
                if (string.IsNullOrEmpty(Setting.Settings.MIN))
                {
                    Setting.Settings.MIN = "30";
                }
                Intent intent = new Intent(Android.App.Application.Context, typeof(BackgroundReceiver));
                // Both PendingIntents wrap the same intent. The different request codes (1 and 2)
                // keep them distinct, so the two alarms coexist rather than one replacing the
                // other.
                PendingIntent pendingIntent = PendingIntent.GetBroadcast(Android.App.Application.Context, 1, intent, PendingIntentFlags.UpdateCurrent);
                PendingIntent pendingIntent1 = PendingIntent.GetBroadcast(Android.App.Application.Context, 2, intent, PendingIntentFlags.UpdateCurrent);
                Java.Util.Calendar calTomorrow = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                // The calendar starts at the current moment and only its time of day is set. A
                // time already past today is not moved to tomorrow.
                calTomorrow.Set(CalendarField.HourOfDay, int.Parse(Setting.Settings.HOUR));
                calTomorrow.Set(CalendarField.Minute, int.Parse(Setting.Settings.MIN));
                calTomorrow.Set(CalendarField.Second, 0);
                Java.Util.Calendar calTomorrow1 = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                calTomorrow1.Set(CalendarField.HourOfDay, 4);
                calTomorrow1.Set(CalendarField.Minute, 00);
                calTomorrow1.Set(CalendarField.Second, 0);
                AlarmManager alarmManager1 = (AlarmManager)Android.App.Application.Context.GetSystemService("alarm");
                AlarmManager alarmManager = (AlarmManager)Android.App.Application.Context.GetSystemService("alarm");
                // The user-time alarm uses pendingIntent1 (code 2), and the 04:00 alarm below uses
                // pendingIntent (code 1).
                alarmManager.SetInexactRepeating(AlarmType.RtcWakeup, calTomorrow.TimeInMillis, AlarmManager.IntervalDay, pendingIntent1);
                alarmManager1.SetInexactRepeating(AlarmType.RtcWakeup, calTomorrow1.TimeInMillis, AlarmManager.IntervalDay, pendingIntent);
            }
            catch { }
        }
        /// <summary>
        /// Whatever the popup library returns, and even if it throws, the finally block ends the
        /// whole process. Check is set to "NO" only when SendBackPressed returns true.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                if (Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed))
                {
                    Setting.Settings.Check = "NO";
                }
            }
            catch { }
            finally
            {
                Java.Lang.JavaSystem.Exit(0);
            }
        }
        /// <summary>
        /// Handles three request codes. Code 3 restores a picked file into the database. Codes 1
        /// and 2 export a file to a URI the user chose for writing. Every exception in this method
        /// is swallowed, so a failed export or restore gives no message from this catch.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                Android.Net.Uri fileUri = data.Data;
                // The restore path needs Ok, code 3 and data; any other combination falls through
                // to the export branch.
                if ((resultCode == Result.Ok) && (requestCode == 3) && (data != null))
                {
                    // The picked content is copied whole into memory, then into a temp file named
                    // "dbfile" under LocalFileHelper.GetRoot().
                    using (Stream source = ContentResolver.OpenInputStream(fileUri))
                    using (Stream stream1 = new MemoryStream())
                    {
                        // Content streams may not be seekable, so the data is buffered in memory
                        // before its length is checked.
                        source.CopyTo(stream1);
                        stream1.Position = 0;
                        // An empty pick shows an error and stops before any file is touched.
                        if (stream1.Length == 0)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "No Data found", App._resourceApp.GetString("ok"));
                            return;
                        }
                        string file_name = System.IO.Path.Combine(LocalFileHelper.GetRoot(), "dbfile");
                        if (System.IO.File.Exists(file_name))
                        {
                            // The old temp file is deleted first because FileMode.OpenOrCreate
                            // does not truncate. Without this, a shorter new file would keep
                            // trailing bytes from the previous one.
                            System.IO.File.Delete(file_name);
                        }
                        using (System.IO.FileStream output = new System.IO.FileStream(file_name, System.IO.FileMode.OpenOrCreate))
                            stream1.CopyTo(output);
                        stream1.Close();
                        if (System.IO.File.Exists(file_name))
                        {
                            // The user must confirm with "ok". Declining leaves "dbfile" on disk
                            // and the live database unchanged.
                            bool icon = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Ntfy"), App._resourceApp.GetString("ok"), App._resourceApp.GetString("NO"));
                            if (icon == true)
                            {
                                // Database connections are closed before RestoreData so the live
                                // file can be overwritten.
                                RepClass._closeDB();
                                RestoreData(file_name, DependencyService.Get<ISALocHelper>().GetLocalFilePath("SAccount.db3"));
                            }
                        }
                        return;
                    }
                }
                if (resultCode == Result.Ok && data != null)
                {
                    Java.IO.File currentDB = null;
                    // The file copy runs on a worker thread. The picked URI is opened in write
                    // mode, and local bytes are streamed into it in 1024-byte chunks until Read
                    // returns 0 or less.
                    await Task.Run(() =>
                    {
                        using (var pfd = ContentResolver.OpenFileDescriptor(data.Data, "w"))
                        {
                            if ((requestCode == 1))
                            {
                                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                                // This is the same Personal/../Library/Databases folder that
                                // BackgroundReceiver copies SAccount1.db3 and SAccount.db3 into.
                                string fn = System.IO.Path.Combine(folder, "..", "Library", "Databases");
                                currentDB = new Java.IO.File(fn, "SAccount.db3");
                            }
                            if ((requestCode == 2))
                            {
                                // For code 2, an empty App.CloseBalFile leaves the lambda before
                                // anything is written. The file is otherwise read from the
                                // SmartAcc folder under the local root.
                                if (string.IsNullOrEmpty(App.CloseBalFile)) { return; }
                                string str = LocalFileHelper.GetRoot();
                                Java.IO.File dir = new Java.IO.File(str + "/SmartAcc");
                                currentDB = new Java.IO.File(dir, App.CloseBalFile);
                            }
                            byte[] buffy = new byte[1024];
                            using (var fileOutputStream = new Java.IO.FileOutputStream(pfd.FileDescriptor))
                            using (Java.IO.FileInputStream inputStream = new Java.IO.FileInputStream(currentDB))
                            {
                                int n;
                                while ((n = inputStream.Read(buffy)) > 0)
                                {
                                    fileOutputStream.Write(buffy, 0, n);
                                }

                                fileOutputStream.Flush();
                                fileOutputStream.Close();
                                inputStream.Close();
                            }
                        }

                    });
                }
            }
            catch { }
        }
        /// <summary>
        /// Checks the backup by reading its newest transaction, then overwrites the live database
        /// with it. The temp file is deleted only after that check succeeds.
        /// </summary>
        private async void RestoreData(string backupDB, string currentDB)
        {
            try
            {
                if (System.IO.File.Exists(backupDB))
                {
                    SQLite.SQLiteAsyncConnection conn2 =
                        new SQLiteAsyncConnection(backupDB, true);
                    // The newest transaction is the row with the highest Id. A null result means
                    // the backup has no transactions, so the live database is left alone and the
                    // temp file is kept.
                    var e1_ = await conn2.Table<Transaction>().OrderByDescending(e => e.Id).FirstOrDefaultAsync();
                    if (e1_ != null)
                    {
                        RepClass._closeDB();
                        System.IO.File.Copy(backupDB, currentDB, true);
                        int voucherno1 = e1_.VoucherNo;
                        // SERNO only ever increases here. Stored "120" with backup voucher 150
                        // becomes "150". Stored "200" with voucher 150 stays "200". An empty value
                        // takes the voucher number.
                        if (string.IsNullOrEmpty(Setting.Settings.SERNO) || int.Parse(Setting.Settings.SERNO) < voucherno1)
                        { Setting.Settings.SERNO = voucherno1.ToString(); }
                        // These reads still come from the backup connection after the copy. An
                        // empty Currency table makes conCur[0] throw, and the catch then shows the
                        // "Please try again" alert even though the file was already copied.
                        var conCur = await conn2.Table<SmartAccount.Models.Currency>().ToListAsync();
                        Setting.Settings.DefCurrency = conCur[0].CurName;
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Restore1"), App._resourceApp.GetString("Ntfy2"), App._resourceApp.GetString("ok"));
                        System.IO.File.Delete(backupDB);
                        return;
                    }
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("Restore1"), "Please try again", App._resourceApp.GetString("ok"));
                    return;
                }
                        // Reached only when the backup path does not exist.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "There is no data ", App._resourceApp.GetString("ok"));
            }
            catch { 
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App._resourceApp.GetString("error"), "Please try again", App._resourceApp.GetString("ok")); }
        }
    }
    /// <summary>
    /// Turns off the automatic uppercasing of Android button text.
    /// </summary>
    public class MyButtonRender : ButtonRenderer
    {
        public MyButtonRender(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // When there is no native control yet, one is created and the method returns. All-caps
            // is only disabled on calls where a control already exists.
            if (base.Control == null)
            {
                SetNativeControl(new Android.Widget.Button(Context));
                return;
            }
            this.Control.SetAllCaps(false);
        }
    }
    /// <summary>
    /// Limits entry input to the characters passed to DigitsKeyListener.
    /// </summary>
    public class EntryNumericKeyboardRenderer : EntryRenderer
    {
        public EntryNumericKeyboardRenderer(Android.Content.Context context)
           : base(context)
        {
            // do nothing
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // Only digits and '.' can be typed. A minus sign or a comma is rejected, and the
                // number of dots is not limited.
                Control.KeyListener = Android.Text.Method.DigitsKeyListener.GetInstance("1234567890.");
            }
        }
    }
    /// <summary>
    /// Not exported, so other apps cannot send to it except through the listed boot broadcasts.
    /// Being direct-boot aware also lets it receive LOCKED_BOOT_COMPLETED. The alarms from
    /// DailyBackup address it explicitly by class.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false, DirectBootAware = true)]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED", "android.intent.action.LOCKED_BOOT_COMPLETED", "android.intent.action.QUICKBOOT_POWERON", "com.htc.intent.action.QUICKBOOT_POWERON" })]
    public class BackgroundReceiver : BroadcastReceiver
    {
        // Notification channel ids for the backup and reminder notifications.
        public const string PRIMARY_CHANNEL = "default";
        // Besides naming the reminder channel, this value is passed to GetSystemService below.
        // "notification" is the system notification service name, so the cast yields the
        // NotificationManager.
        public const string SECONDARY_CHANNEL = "notification";
        public override void OnReceive(Context context, Intent intent)
        {
            PowerManager.WakeLock wl = null;
            try
            {
                PowerManager pm = (PowerManager)context.GetSystemService("power");
                wl =
                        pm.NewWakeLock(WakeLockFlags.Partial, "BackgroundReceiver");
                // A partial wake lock keeps the CPU running while files are copied and the
                // database is read. The finally block releases it if it is still held, so an
                // exception does not leave it held.
                wl.Acquire();
                {
                    

                    // SERNO holds the highest voucher number seen, so zero means there are no
                    // transactions and nothing is backed up or reminded. int.Parse throws on an
                    // empty or missing value, and the outer catch then swallows it.
                    if (int.Parse(Setting.Settings.SERNO) != 0)
                    {
                        NotificationManager notificationManager1 = Android.App.Application.Context.GetSystemService(SECONDARY_CHANNEL) as NotificationManager;
                        Intent intent1 = new Intent(Android.App.Application.Context, typeof(MainActivity));
                        intent1.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        PendingIntent pendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, 0, intent1, PendingIntentFlags.UpdateCurrent);
                        // When App.active is "1", the SQLite connection pool is reset on the main
                        // thread before the files below are touched.
                        if (App.active == "1")
                        {

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                SQLite.SQLiteAsyncConnection.ResetPool();
                            });
                        }
                        NotificationCompat.Builder builder;
                        string str = LocalFileHelper.GetRoot();
                        Java.IO.File dir = new Java.IO.File(str + "/SmartAcc");
                        // The SmartAcc and SmartAcc/Backup folders under the local root are
                        // created if missing. Mkdir on an existing folder has no effect.
                        if (!dir.Exists())
                        {
                            dir.Mkdir();
                        }
                        Java.IO.File dir1 = new Java.IO.File(str + "/SmartAcc/Backup");
                        dir1.Mkdir();
                        string hour = string.Empty;
                        hour = DateTime.Now.ToString("HH");
                        // The alarm intent is not inspected; the branch depends only on the clock.
                        // "HH" is "04" from 04:00 to 04:59, so a 4 AM alarm delivered after 05:00
                        // makes no backup. A user reminder alarm set within the 4 o'clock hour
                        // also triggers one.
                        if (dir1.CanWrite() && hour == "04")
                        {
                            // With the app active, connections are closed and SAccount.db3 is
                            // copied to SAccount1.db3 in the Library/Databases folder. The
                            // original is deleted only if that copy exists, and then SAccount1.db3
                            // is copied to SAccount.db3 in that folder.
                            if (App.active == "1" && System.IO.File.Exists(new LocalFileHelper().GetLocalFilePath("SAccount.db3")))
                            {
                                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                                string fn = System.IO.Path.Combine(folder, "..", "Library", "Databases");

                                SQLite.SQLiteAsyncConnection.ResetPool();
                                RepClass._closeDB();
                                System.IO.File.Copy(new LocalFileHelper().GetLocalFilePath("SAccount.db3"), fn + "/SAccount1.db3", true);
                                if (System.IO.File.Exists(fn + "/SAccount1.db3"))
                                {
                                    System.IO.File.Delete(new LocalFileHelper().GetLocalFilePath("SAccount.db3"));
                                    System.IO.File.Copy(fn + "/SAccount1.db3", fn + "/SAccount.db3", true);
                                }
                                SQLite.SQLiteAsyncConnection.ResetPool();
                                RepClass._closeDB();
                            }
                            // The backup has a fixed name and is overwritten, so only the latest
                            // daily copy is kept.
                            System.IO.File.Copy(new LocalFileHelper().GetLocalFilePath("SAccount.db3"), str + "/SmartAcc/Backup/DailyBckat4AM.db3", true);
                            // From API 26 a channel is required. Re-creating an existing channel
                            // id does not add a second one. Below 26 the channel id given to the
                            // builder is ignored.
                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                NotificationChannel chan1 = new
                                                        NotificationChannel(PRIMARY_CHANNEL,
                                                                            new String("Backup"),
                                                                            NotificationImportance.High)
                                {
                                    LockscreenVisibility = Android.App.NotificationVisibility.Public
                                };
                                chan1.EnableVibration(true);
                                notificationManager1.CreateNotificationChannel(chan1);

                                builder = new NotificationCompat.Builder(Android.App.Application.Context, PRIMARY_CHANNEL);
                            }
                            else
                            {
                                builder = new NotificationCompat.Builder(Android.App.Application.Context, "temp");
                            }
                            builder.SetContentIntent(pendingIntent)
                                       .SetContentTitle("SmartAccountant")
                                       .SetContentText("Daily backup was successful")
                                       .SetSmallIcon(Resource.Drawable.icon1)
                                       .SetStyle(new NotificationCompat.BigTextStyle())
                                       .SetPriority(1)
                                       .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                                       .SetAutoCancel(true);


                            Notification notification = builder.Build();
                            // A fixed notification id of 1, so each day's backup notice replaces
                            // the previous one.
                            notificationManager1.Notify(1, notification);
                        }        
                        try
                        {
                            // Reminders are checked on every delivery outside the 4 o'clock hour.
                            // During that hour they are checked only when the stored reminder HOUR
                            // is exactly "04"; the default "9" never matches.
                            if (hour != "04" || Setting.Settings.HOUR == "04")
                            {
                                SQLiteAsyncConnection conn1 = new SQLiteAsyncConnection(new LocalFileHelper().GetLocalFilePath("SAccount.db3"), true);
                                // The async calls are blocked on with Result and Wait, so this
                                // runs synchronously inside OnReceive.
                                List<TReminder> lstRep = conn1.Table<TReminder>().ToListAsync().Result;
                                string currenDate = DateTime.Now.ToString("yyyy/MM/dd");
                                // Dates are compared as "yyyy/MM/dd" strings, so any reminder on
                                // today's calendar day matches regardless of its time.
                                List<TReminder> Rem = lstRep.FindAll(a => currenDate == a.Date.ToString("yyyy/MM/dd"));
                                if (Rem.Count != 0)
                                {
                                    foreach (TReminder ss in Rem)
                                    {
                                        // Only reminders with state 0 notify. Each is set to 1 and
                                        // saved before its notification is posted, so later
                                        // deliveries on the same day, such as after a reboot, skip
                                        // it.
                                        if (ss.state == 0)
                                        {
                                            ss.state = 1;
                                            conn1.UpdateAsync(ss).Wait();
                                            NotificationCompat.BigTextStyle bigTextStyle = new NotificationCompat.BigTextStyle();
                                            bigTextStyle.BigText(ss.Note);
                                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                                            {
                                                NotificationChannel chan2 = new
                                                        NotificationChannel(SECONDARY_CHANNEL,
                                                                            new String("Reminder"),
                                                                            NotificationImportance.High);
                                                chan2.LockscreenVisibility = Android.App.NotificationVisibility.Public;
                                                chan2.EnableVibration(true);
                                                notificationManager1.CreateNotificationChannel(chan2);

                                                builder = new NotificationCompat.Builder(Android.App.Application.Context, SECONDARY_CHANNEL);
                                            }
                                            else
                                            {
                                                builder = new NotificationCompat.Builder(Android.App.Application.Context, "temp1");
                                            }
                                            builder.SetContentIntent(pendingIntent)
                                                        .SetContentTitle(ss.AccName)
                                                        .SetContentText(ss.Note)
                                                        .SetSmallIcon(Resource.Drawable.icon1)
                                                        .SetDefaults(3)
                                                        .SetStyle(bigTextStyle)
                                                        .SetPriority(1)
                                                        .SetWhen(Java.Lang.JavaSystem.CurrentTimeMillis())
                                                        .SetAutoCancel(true);

                                            Notification notification1 = builder.Build();
                                            // Each reminder uses its own Id as the notification
                                            // id, so several reminders can be shown at once.
                                            notificationManager1.Notify(ss.Id, notification1);
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    // Released here on the normal path. The finally block's IsHeld check then
                    // avoids a second release.
                    wl.Release();
                }
            }
                catch { }
            finally
            {
                if (wl != null && wl.IsHeld)
                {
                    wl.Release();
                }
            }
        }
    }
}
