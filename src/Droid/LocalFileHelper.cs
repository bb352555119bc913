/*
 * Provides the Android side of the app's local-helper interface: it resolves storage folders,
 * copies the SQLite database SAccount.db3 to and from a SmartAcc/Backup folder under a storage
 * root, and wraps device services such as storage permissions, network checks, email, WhatsApp
 * links and document pickers. GetRoot chooses the storage root, and the path, listing, backup and
 * restore methods all build their SmartAcc folders on top of it. GetLocalFilePath, Backup,
 * BackupBefRestore and RestoreData share the private Personal/../Library/Databases folder that
 * holds the live database. Before the live file is copied or overwritten, the code calls
 * RepClass._closeDB so no open connection holds it. A restore first takes a pre-restore backup,
 * then queries the chosen file before it replaces the live database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Widget;
using AndroidNetUri = Android.Net.Uri;
using AndroidSettProv = Android.Provider.Settings;
using Application = Xamarin.Forms.Application;
using Environment = System.Environment;

using ANetMail_2 = System.Net.Mail;

using SmartAccount.Call;
using SmartAccount.Droid;
using SmartAccount.Sender;
using Xamarin.Essentials;
using Xamarin.Forms;

using Plugin.FilePicker;


[assembly: Xamarin.Forms.Dependency(typeof(LocalFileHelper))]
namespace SmartAccount.Droid
{
    /// <summary>
    /// Registered with the Xamarin.Forms DependencyService by the assembly attribute above, so
    /// shared code reaches these methods through ISALocHelper rather than by constructing the
    /// class.
    /// </summary>
    class LocalFileHelper : ISALocHelper
    {
        /// <summary>
        /// Returns a full path for filename inside Personal/../Library/Databases, creating that
        /// folder first, so callers can open or copy database files there without checking for it.
        /// </summary>
        public string GetLocalFilePath(string filename)
        {

            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string libraryPath = Path.Combine(path, "..", "Library", "Databases");

            if (!Directory.Exists(libraryPath))
            {
                Directory.CreateDirectory(libraryPath);
            }
            return (Path.Combine(libraryPath, filename));
        }
        /// <summary>
        /// Chooses the storage root that the SmartAcc folders are built on; the result can be null
        /// when the external files directory is unavailable on the null-conditional branches.
        /// </summary>
        public static string GetRoot()
        {
            try
            {                
                if (Android.OS.Environment.IsExternalStorageEmulated)

                {
                    // From API level 29 the app-specific external files directory itself is used
                    // as the root.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                    {
                        return global::Android.App.Application.Context.GetExternalFilesDir(string.Empty)?.Path;
                    }
                    else
                    {
                        // Below API 29 the path is cut just after its first "0" character, so
                        // "/storage/emulated/0/Android/data/pkg/files" becomes
                        // "/storage/emulated/0", the shared storage root.
                        string root = global::Android.App.Application.Context.GetExternalFilesDir(string.Empty).Path;                        
                        return root.Substring(0, root.IndexOf("0") + 1);
                    }
                    
                }
                else
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            catch
            {
                // Any exception in the checks above falls back to the app-specific external files
                // directory.
                return global::Android.App.Application.Context.GetExternalFilesDir(string.Empty)?.Path;                
            }
         
        }

        /// <summary>
        /// Only opens the system screen for all-files access, scoped to this package, when the app
        /// is not already an external storage manager; nothing in this class calls it.
        /// </summary>
        private void RequestStorageAccess()
        {
            if (!Android.OS.Environment.IsExternalStorageManager)
            {
                var activity = Xamarin.Forms.Forms.Context as MainActivity;
                Intent intent = new Intent();
                intent.SetAction(Android.Provider.Settings.ActionManageAllFilesAccessPermission);
                Android.Net.Uri androidAppUri = Android.Net.Uri.FromParts("package", Android.App.Application.Context.PackageName, null);
                intent.SetData(androidAppUri);
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission | ActivityFlags.NewDocument);
                activity.StartActivity(intent);
            }
        }

        /// <summary>
        /// Asks for read permission first and for write only if read was granted; t ends true when
        /// either is refused, and only then is the alert shown. Because the method is async void,
        /// callers cannot await it.
        /// </summary>
        public async void Checkperm()
        {
            bool f = await Call.Call.RequestPermission<Xamarin.Essentials.Permissions.StorageRead>();
            var t = !f;
            if (t == false)
            {
                bool k = await Call.Call.RequestPermission<Xamarin.Essentials.Permissions.StorageWrite>();
                t = !k;
            }

            if (t == true)
            {
                await Application.Current.MainPage.DisplayAlert("Need storage", "Request storage permission", "OK");
            }
        }
        /// <summary>
        /// Returns the Secure ANDROID_ID value from the system settings provider.
        /// </summary>
        string ISALocHelper.GetIdentifier()
        {
            return AndroidSettProv.Secure.GetString(Android.App.Application.Context.ContentResolver, AndroidSettProv.Secure.AndroidId);
        }

        void ISALocHelper.TReminder() { MainActivity.DailyBackup(); }
        /// <summary>
        /// Ends the whole process through Java's System.exit with status 0.
        /// </summary>
        void ISALocHelper.Exit() { Java.Lang.JavaSystem.Exit(0); }
        /// <summary>
        /// Returns the SmartAcc folder when filename is null, the storage root when filename is
        /// "drive", and otherwise a path inside SmartAcc/Photos, creating SmartAcc and Photos as
        /// needed.
        /// </summary>
        public string GetPath(string filename)
        {

            // Checkperm is not awaited, so the folders are created while the permission requests
            // may still be pending.
            Checkperm();
            try
            {
                string root = GetRoot();

                // Path.Combine with one argument just returns the concatenated string, e.g. root
                // "/storage/emulated/0" gives "/storage/emulated/0/SmartAcc".
                string newpath = Path.Combine(root + "/SmartAcc");
                if (!Directory.Exists(newpath))
                {
                    Directory.CreateDirectory(newpath);
                }
                if (filename == null)
                    return newpath;
                // The Photos folder is created before the "drive" check, so even a "drive" request
                // leaves SmartAcc/Photos in place.
                string piccpath = Path.Combine(newpath + "/Photos");
                if (!Directory.Exists(piccpath))
                {
                    Directory.CreateDirectory(piccpath);
                }
                if (filename == null)
                    return piccpath;
                if (filename == "drive")
                {
                    return root;
                }
                string checkDirectory = Path.Combine(piccpath, filename);
                return (checkDirectory);

            }
            catch (Exception Ex)
            {
                // On failure the error text is shown and null is returned, so callers must handle
                // a null path.
                Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), Ex.Message, MainActivity._resourceContainer.GetString("ok"));
                return null;
            }

        }
        /// <summary>
        /// Reports true only when the connectivity service has an active network and that network
        /// is connected; no active network gives null and so false.
        /// </summary>
        public bool isNetworkReachable()
        {
            bool result;

            var connectivityManager = Android.App.Application.Context
            .GetSystemService(Android.Content.Context.ConnectivityService) as Android.Net.ConnectivityManager;
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            result = activeConnection != null && activeConnection.IsConnected;

            return result;
        }
        /// <summary>
        /// Mails the result of SecureEx.DgetAuth over the stored UserPass setting to the address in
        /// the SendEmail setting, using the configured SMTP host and port with SSL.
        /// </summary>
        void ISALocHelper.SendPwdEmail()
        {
            try
            {
                // Without a connection no mail is built; the user gets the connection-error alert
                // instead.
                if (isNetworkReachable())
                {
                    ANetMail_2.MailMessage mail = new ANetMail_2.MailMessage();
                    ANetMail_2.SmtpClient SmtpServer = new ANetMail_2.SmtpClient(SmartAccount.Setting.Settings.SmtpHost);
                    mail.From = new ANetMail_2.MailAddress("sender@mail.example");
                    mail.To.Add(SmartAccount.Setting.Settings.SendEmail);
                    mail.Subject = "From SmartAccountant";
                    mail.Body = SecureEx.DgetAuth(Setting.Settings.UserPass);
                    SmtpServer.Port = SmartAccount.Setting.Settings.SmtpPort;
                    SmtpServer.Credentials = new System.Net.NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
                    SmtpServer.EnableSsl = true;



                    // Send is synchronous, so the confirmation alert below appears only after the
                    // SMTP server accepted the message; any send exception goes to the error
                    // alert.
                    SmtpServer.Send(mail);
                    Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("_Password"), MainActivity._resourceContainer.GetString("Sento") + SmartAccount.Setting.Settings.SendEmail, MainActivity._resourceContainer.GetString("ok"));

                }
                else
                {
                    Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("intState"), MainActivity._resourceContainer.GetString("errorConn"), MainActivity._resourceContainer.GetString("ok"));
                }

            }

            catch (Exception Ex)
            {

                Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), Ex.Message, MainActivity._resourceContainer.GetString("ok"));
            }

        }
        /// <summary>
        /// Returns the .db3 files in SmartAcc/Backup under the storage root.
        /// </summary>
        string[] ISALocHelper.ListFiles()
        {
            Checkperm();
            try
            {
                string[] files = null;
                string root = GetRoot();

                // If SmartAcc/Backup does not exist, GetFiles throws and the catch below builds
                // the folders.
                files = Directory.GetFiles(root + "/SmartAcc/Backup", "*.db3");
                return files;
            }
            catch (Exception a)
            {
                string[] files = null;
                string root = GetRoot();
                // The user is told where backups are expected before the missing folders are
                // created.
                Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("Restore1"), MainActivity._resourceContainer.GetString("Ntfy") + "/ SmartAcc/Backup", MainActivity._resourceContainer.GetString("ok"));

                // Java File.Mkdir creates only one level, so SmartAcc is made before
                // SmartAcc/Backup.
                Java.IO.File dir = new Java.IO.File(root + "/SmartAcc");
                if (!dir.Exists())
                {
                    dir.Mkdir();
                }
                Java.IO.File dire = new Java.IO.File(root + "/SmartAcc/Backup");
                dire.Mkdir();
                // This second listing has no *.db3 filter, so it returns every file in the newly
                // created folder, normally none.
                files = Directory.GetFiles(root + "/SmartAcc/Backup");
                return files;
            }
        }
        /// <summary>
        /// Returns the subdirectories of the given path; the path is used as passed and is not
        /// joined to the storage root.
        /// </summary>
        string[] ISALocHelper.ListDirectories(string path)
        {
            string[] files = null;
            string root = GetRoot();

            files = Directory.GetDirectories(path);
            return (files);
        }
        /// <summary>
        /// Saves the current database as a timestamped BackBRstr.db3 first, then restores only when
        /// the folder at root + filePath is writable and IsCopy is true.
        /// </summary>
        async void ISALocHelper.RestoreDB(string filePath, string srcFilename, string destFileName, bool IsCopy)
        {
            try
            {
                BackupBefRestore("BackBRstr.db3");
                string root = GetRoot();
                Java.IO.File file = new Java.IO.File(root + filePath);
                // A folder that is missing or not writable gives the no-data toast and leaves the
                // live database untouched.
                if (file.CanWrite())
                {
                    string srcPath = Path.Combine(root + filePath, srcFilename);
                    if (IsCopy)
                    {
                        RestoreData(filePath, srcFilename, destFileName, root);
                    }
                }
                else
                {
                    Toast.MakeText(Android.App.Application.Context, "No Data Found For Restore ", ToastLength.Short).Show();
                }
            }
            catch (Java.Lang.Exception Ex)
            {
                await Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), Ex.Message, MainActivity._resourceContainer.GetString("ok"));
            }
        }
        /// <summary>
        /// Replaces the live SAccount.db3 with srcFilename from root + filePath once that file is
        /// shown to be a database holding at least one transaction.
        /// </summary>
        private async void RestoreData(string filePath, string srcFilename, string destFileName, string root)
        {
            try
            {
                Java.IO.File file = new Java.IO.File(root + filePath);
                if (file.CanWrite())
                {
                    string path1 = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    string libraryPath1 = Path.Combine(path1, "..", "Library", "Databases");
                    Java.IO.File file1 = new Java.IO.File(libraryPath1, "SAccount.db3");
                    Java.IO.File src = new Java.IO.File(root + filePath, srcFilename);
                    if (src.Exists())
                    {
                        // The backup is read before it replaces the live database, so a file that
                        // is not a database, or has no transactions, leaves the live one as it is.
                        SQLite.SQLiteAsyncConnection conn1 = new SQLite.SQLiteAsyncConnection(src.Path,true);
                        // The transaction with the highest Id is used both as the validity check
                        // and as the source of the voucher number below.
                        var checkDB = await conn1.Table<Models.Transaction>()
                            .OrderByDescending(p => p.Id)
                            .FirstOrDefaultAsync();

                        if (checkDB != null)
                        {
                            var channelIn = new Java.IO.FileInputStream(src)
                                .Channel;

                            // The live database is closed before its file is overwritten, so no
                            // open connection still holds it.
                            Models.RepClass._closeDB();
                            // destFileName is deleted as given, while the copy itself always
                            // writes to SAccount.db3 in the databases folder.
                            if (System.IO.File.Exists(destFileName))
                            {
                                System.IO.File.Delete(destFileName);
                            }
                            var channelOut = new Java.IO.FileOutputStream(file1)
                                .Channel;
                            // Transfers the whole source channel from position 0 in one call,
                            // overwriting the live file's contents.
                            channelOut.TransferFrom(channelIn, 0, channelIn.Size());
                            channelIn.Close();
                            channelOut.Close();

                            // SERNO is only raised, never lowered: with SERNO "40" and a last
                            // VoucherNo of 55 it becomes "55", while SERNO "60" stays. A
                            // non-numeric SERNO makes int.Parse throw into the catch.
                            int max = checkDB.VoucherNo;
                            if (string.IsNullOrEmpty(Setting.Settings.SERNO) || int.Parse(Setting.Settings.SERNO) < max)
                            {
                                Setting.Settings.SERNO = max.ToString();
                            }

                            // The currency list is read from the backup file through conn1, which
                            // is still open on the source path.
                            List<Models.Currency> cr = await conn1.Table<Models.Currency>()
                                .ToListAsync();

                            // The first currency row becomes the default; an empty Currency table
                            // throws here, after the file copy has already happened, and the catch
                            // shows the try-again alert.
                            Setting.Settings.DefCurrency = cr[0].CurName;
                            await Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("Restore1"), MainActivity._resourceContainer.GetString("Ntfy2"), MainActivity._resourceContainer.GetString("ok"));
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("Restore1"), MainActivity._resourceContainer.GetString("tryAgain"), MainActivity._resourceContainer.GetString("ok"));
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("Alert"), MainActivity._resourceContainer.GetString("noData"), MainActivity._resourceContainer.GetString("ok"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a file that SQLite cannot read, ends in the same
                // try-again alert; the exception text is not shown.
                await Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), MainActivity._resourceContainer.GetString("tryAgain"), MainActivity._resourceContainer.GetString("ok"));

            }
        }

        /// <summary>
        /// Copies the live database to SmartAcc/Backup under a name made of the current time in
        /// yyyyMMddHHmm format followed by SmartAccnt.db3, then offers to share it, or shares it
        /// directly when ToGDrive is true.
        /// </summary>
        async void ISALocHelper.Backup(bool ToGDrive)
        {

            try
            {
                string root = GetRoot();

                string file = string.Empty;
                // The timestamp has minute precision, so two backups within the same minute share
                // a name and the later copy overwrites the earlier one.
                file = DateTime.Now.ToString("yyyyMMddHHmm") + "SmartAccnt.db3";
                Java.IO.File dir = new Java.IO.File(root + "/SmartAcc");
                if (!dir.Exists())
                {
                    dir.Mkdir();
                }
                Java.IO.File dire = new Java.IO.File(root + "/SmartAcc/Backup");
                if (!dire.Exists())
                {
                    dire.Mkdir();
                }
                // Without write access to the Backup folder only a toast is shown; App.isRunning
                // is still cleared below.
                if (dire.CanWrite())
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    string libraryPath = Path.Combine(path, "..", "Library", "Databases");
                    Java.IO.File file1 = new Java.IO.File(libraryPath, "SAccount.db3");

                    Java.IO.File file2 = new Java.IO.File(root + "/SmartAcc/Backup", file);
                    if (!file2.Exists())
                    {
                        file2.CreateNewFile();
                    }
                    // Closes connections, copies SAccount.db3 to SAccount1.db3, deletes the
                    // original once the copy exists, then copies it back, so the live file is
                    // rewritten fresh while nothing holds it open.
                    if (file1.Exists())
                    {
                        SQLite.SQLiteAsyncConnection.ResetPool();
                        Models.RepClass._closeDB();

                        System.IO.File.Copy(GetLocalFilePath("SAccount.db3"), libraryPath + "/SAccount1.db3", true);

                        if (System.IO.File.Exists(GetLocalFilePath("SAccount1.db3")))
                        {
                            System.IO.File.Delete(GetLocalFilePath("SAccount.db3"));
                        }

                        System.IO.File.Copy(GetLocalFilePath("SAccount1.db3"), libraryPath + "/SAccount.db3", true);
                        SQLite.SQLiteAsyncConnection.ResetPool();
                        Models.RepClass._closeDB();
                        if (System.IO.File.Exists(root + "/SmartAcc/Backup/file"))
                        {
                            System.IO.File.Delete(root + "/SmartAcc/Backup/file");
                        }

                        // From API 29 the system create-document picker is also opened, starting
                        // in the app's Downloads folder, with request code 1; its result is
                        // handled by MainActivity.
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                        {
                             CreateFile(Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads)?.Path, file, 1);
                        }

                        var g = new Java.IO.FileInputStream(file1);

                        var go = new Java.IO.FileOutputStream(file2);

                        byte[] data = new byte[1024];
                        int x;

                        // Streams the live database into the backup file in 1024-byte chunks until
                        // Read returns no more bytes.
                        while ((x = g.Read(data)) > 0)
                            go.Write(data, 0, x);
                        go.Flush();
                        go.Close();
                        g.Close();

                        // Manual backups show a toast and a dialog whose message includes the
                        // backup folder only below API 29; the share sheet opens only when the
                        // user taps OK.
                        if (ToGDrive == false)
                        {
                            Toast.MakeText(Android.App.Application.Context, "Backup Successfully Completed", ToastLength.Short).Show();
                            string message;
                            if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                            {
                                message = MainActivity._resourceContainer.GetString("ShareFile");
                            }
                            else
                            {
                                message = string.Format(MainActivity._resourceContainer.GetString("bckPath") + "\n" + root + "/SmartAcc/Backup/", new object[0]) + "\n" + MainActivity._resourceContainer.GetString("ShareFile");
                            }
                            
                            bool clicked = await Application.Current.MainPage.DisplayAlert(file, message, MainActivity._resourceContainer.GetString("ok"), MainActivity._resourceContainer.GetString("NO"));
                            if (clicked)
                            {

                                await DependencyService.Get<IShare>().Show("SmartAccountant", "SAccBackup", file);

                            }
                        }
                        else
                        {
                            // When ToGDrive is true, sharing starts at once without asking the
                            // user.
                            await DependencyService.Get<IShare>().Show("SmartApp", "SAccBackup", file);
                        }
                    }
                    else
                    {
                        Toast.MakeText(Android.App.Application.Context, "No Data Found For BackUP ", ToastLength.Short).Show();
                    }

                }
                else
                {
                    Toast.MakeText(Android.App.Application.Context, "There is no permission on the backup folder", ToastLength.Short).Show();
                }
                // App.isRunning is cleared on both the success and the error path, so another
                // backup can start afterwards.
                App.isRunning = false;
            }
            catch (Exception Ex)
            {
                await Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), Ex.Message, MainActivity._resourceContainer.GetString("ok"));
                App.isRunning = false;
            }

        }
        /// <summary>
        /// Repeats Backup's copy steps to store the live database under the current timestamp plus
        /// bckfilename, with no picker, toast or share, and it swallows every exception, so a
        /// failed pre-restore backup does not stop the restore.
        /// </summary>
        public void BackupBefRestore(string bckfilename)
        {
            try
            {
                string root = GetRoot();

                string file = string.Empty;
                file = DateTime.Now.ToString("yyyyMMddHHmm") + bckfilename;
                Java.IO.File dir = new Java.IO.File(root + "/SmartAcc");
                if (!dir.Exists())
                {
                    dir.Mkdir();
                }
                Java.IO.File dire = new Java.IO.File(root + "/SmartAcc/Backup");
                if (!dire.Exists())
                {
                    dire.Mkdir();
                }
                if (dire.CanWrite())
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    string libraryPath = Path.Combine(path, "..", "Library", "Databases");
                    Java.IO.File file1 = new Java.IO.File(libraryPath, "SAccount.db3");

                    Java.IO.File file2 = new Java.IO.File(root + "/SmartAcc/Backup", file);
                    if (!file2.Exists())
                    {
                        file2.CreateNewFile();
                    }
                    if (file1.Exists())
                    {
                        SQLite.SQLiteAsyncConnection.ResetPool();
                        Models.RepClass._closeDB();

                        System.IO.File.Copy(GetLocalFilePath("SAccount.db3"), libraryPath + "/SAccount1.db3", true);

                        if (System.IO.File.Exists(GetLocalFilePath("SAccount1.db3")))
                        {
                            System.IO.File.Delete(GetLocalFilePath("SAccount.db3"));
                        }
                                                                   
                        System.IO.File.Copy(GetLocalFilePath("SAccount1.db3"), libraryPath + "/SAccount.db3", true);
                        SQLite.SQLiteAsyncConnection.ResetPool();
                        Models.RepClass._closeDB();
                        if (System.IO.File.Exists(root + "/SmartAcc/Backup/file"))
                        {
                            System.IO.File.Delete(root + "/SmartAcc/Backup/file");
                        }
                        var g = new Java.IO.FileInputStream(file1);
                        var go = new Java.IO.FileOutputStream(file2);
                        byte[] data = new byte[1024];
                        int x;

                        while ((x = g.Read(data)) > 0)
                            go.Write(data, 0, x);
                        go.Flush();
                        go.Close();
                        g.Close();                        
                    }
                }                
            }   
            catch
            {

            }
        }

        /// <summary>
        /// Returns "Version" joined directly to the package's VersionName, with no space between
        /// them.
        /// </summary>
        public string GetVersion()
        {
            Context context = global::Android.App.Application.Context;
            string appName = "Version"+context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            return appName;

        }
        /// <summary>
        /// Opens a WhatsApp chat only for numbers written with a leading "00"; the "00" is dropped,
        /// so "0012345" is sent as "12345". Other numbers get an alert and nothing is opened.
        /// </summary>
        async void ISALocHelper.smsWhatsapp(string currency, string phone, string message)
        {
            try
            {
                if (!phone.StartsWith("00"))
                {
                    await Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("Alert"), MainActivity._resourceContainer.GetString("key"), MainActivity._resourceContainer.GetString("ok"));
                    return;
                }
                
                var pm = Android.App.Application.Context.PackageManager;
                Intent whatsappIntent = new Intent(Intent.ActionView);
                if (phone.StartsWith("00"))
                {
                    phone = phone.Substring(2);
                }   
                string _message=string.Empty;
                // With a currency, message must be a decimal amount: "-50" with "USD" becomes the
                // onYou text + " : -50USD", a positive amount uses the Yours text, and "0" leaves
                // the text empty. A non-numeric amount throws into the toast below.
                if (currency != null)
                {
                    if (decimal.Parse(message) != 0)
                    {
                        if (decimal.Parse(message) < 0)
                        {
                            _message = MainActivity._resourceContainer.GetString("onYou")+" : " + message + currency;
                        }
                        else
                        {
                            _message = MainActivity._resourceContainer.GetString("Yours")+ " : " + message + currency;

                        }
                    }
                }
                else
                {
                    _message = message;
                }            
                // The chat link is opened only if the launcher reports it can handle it; the text
                // is appended without URL encoding.
                bool open = await Launcher.CanOpenAsync("https://api.whatsapp.com/send?phone=" + phone + "&text=" + _message);
                if (open == true)
                {
                    await Launcher.OpenAsync("https://api.whatsapp.com/send?phone=" + phone + "&text=" + _message);
                }

            }
            catch (Exception Ex)
            {
                Toast.MakeText(Android.App.Application.Context, Ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Launches the system create-document picker with file as the suggested name and the given
        /// folder as its start location; the chosen location comes back to MainActivity under the
        /// CREATE_FILE request code.
        /// </summary>
        public static void CreateFile(string pickerInitialUri, string file, int CREATE_FILE)
        {
            var mainActivity = MainActivity.Instance;
            AndroidNetUri pickerInitialUri1 = AndroidNetUri.Parse("file://"+pickerInitialUri);

            Intent CreateIntent = new Intent(Intent.ActionCreateDocument);
            CreateIntent.AddCategory(Intent.CategoryOpenable);
            CreateIntent.SetType("application/*");
            CreateIntent.SetFlags(ActivityFlags.GrantReadUriPermission);
            CreateIntent.PutExtra(Intent.ExtraTitle, file);

            CreateIntent.PutExtra(DocumentsContract.ExtraInitialUri, pickerInitialUri1);
            mainActivity.StartActivityForResult(CreateIntent, CREATE_FILE);
        }

        /// <summary>
        /// Lets the user pick an openable application/octet-stream document; the result is
        /// delivered to MainActivity with request code 3.
        /// </summary>
        public void OpenDocument()
        {
            var activity = MainActivity.Instance;
            Intent intent = new Intent(Intent.ActionOpenDocument);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("application/octet-stream");
            activity.StartActivityForResult(intent, 3);
          
        }

        /// <summary>
        /// Performs the same read-then-write permission requests as Checkperm, but any exception
        /// from the requests or the alert is caught and shown in an error alert.
        /// </summary>
        public async void checkperm()
        {
            try
            {
                bool f = await Call.Call.RequestPermission<Xamarin.Essentials.Permissions.StorageRead>();
                var t = !f;
                if (t == false)
                {
                    bool k = await Call.Call.RequestPermission<Xamarin.Essentials.Permissions.StorageWrite>();
                    t = !k;
                }

                if (t == true)
                {
                    await Application.Current.MainPage.DisplayAlert("Need storage", "Request storage permission", "OK");
                }
            }
            catch (Exception Ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", Ex.Message, "ok");
            }
        }
    }
}
