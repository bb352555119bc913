/*
 * Android side of the GetPath service, registered for the Xamarin.Forms DependencyService. It
 * writes report bytes into a SmartAcc folder under LocalFileHelper's root. The flag App.IsSharing
 * and the filename argument choose the outcome: return the bare name, save under the caller's
 * name, or open the file in a PDF viewer. It also opens spreadsheets, requests storage permission
 * and reports the SDK level.
 */
using Android.App;
using Android.Content;
using Android.Net;
using AndroidX.Core.Content;
using Xamarin.Essentials;
using Android.OS;
using Android.Widget;
using Java.IO;
using System;
using System.Threading.Tasks;
using SmartAccount.Call;
using Xamarin.Forms;

[assembly: Dependency(typeof(SmartAccount.Droid.GetAppPath))]
namespace SmartAccount.Droid
{
    public class GetAppPath : GetPath
    {
        public Task<string> ChooseContact()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Posts "android_choose_contact" with "number1" on MessagingCenter for a subscriber to act
        /// on; a failure is shown as an alert instead of being thrown.
        /// </summary>
        public void GetContact()
        {
            try
            {
                MessagingCenter.Send(this, "android_choose_contact", "number1");
            }
            catch (Exception ex)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(MainActivity._resourceContainer.GetString("error"), ex.Message, MainActivity._resourceContainer.GetString("ok"));
            }
        }

        public string GetPath(System.IO.MemoryStream stream, string filename = null)
        {
            // Tell our Android activity that we need write permissions
            Checkperm();

            string fileName = String.Empty;

            string documentsPath = LocalFileHelper.GetRoot();
            if (filename == null)
            {
                // A null, empty or whitespace App.ReportFileName falls back to "SmartAccRep.pdf".
                fileName = App.ReportFileName??"SmartAccRep.pdf";
                if (string.IsNullOrEmpty(fileName) || string.IsNullOrWhiteSpace(fileName))
                    fileName = "SmartAccRep.pdf";
                

            }
            else
                fileName = filename;



            File dd = new File(documentsPath + "/SmartAcc");
            // Mkdir returns false when the folder already exists; that result is ignored.
            dd.Mkdir();

            Models.HelpClass.DeleteOldFiles(dd.Path);

            File file = new File(dd, fileName);

            string path = file.Path;

            // A file with the same name is replaced rather than appended to.
            if (file.Exists())
                file.Delete();


            FileOutputStream fs = new FileOutputStream(file);
            fs.Write(stream.ToArray());
            var externalPath = path;
            fs.Flush();
            fs.Close();

            // The sharing flag lasts for one call: it is reset here, and the bare file name, not
            // the path, is returned.
            if (App.IsSharing)
            {
                App.IsSharing = false;
                return fileName;
            }

            else if (filename != null)
            {
                // Caller-named branch: it returns null and records the name in App.CloseBalFile.
                // On Android 10 (API 29) and later, it also calls CreateFile for the app's
                // external Downloads folder. That path is null when external storage is
                // unavailable.
                Toast.MakeText(Android.App.Application.Context, "Saved pdf " + filename, ToastLength.Short).Show();
                if (filename != null) App.CloseBalFile = filename;
                if (((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.Q))
                {
                    var DOWNLOAD_DIRECTORY = global::Android.App.Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads);
                    LocalFileHelper.CreateFile(DOWNLOAD_DIRECTORY?.Path, filename, 2);

                }
                return null;
            }
            else
            {
                Android.Net.Uri pdfpath;
                var path1 = LocalFileHelper.GetRoot() + "/SmartAcc/" + fileName;
                File file1 = new File(path1);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    pdfpath = AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context,
                    "com.companyname.SmartAccount.fileprovider", file1);
                }
                else
                    pdfpath = Android.Net.Uri.Parse("file://" + externalPath);


                Intent i = new Intent(Intent.ActionView);
                i.SetDataAndType(pdfpath, "application/pdf");
                // GrantReadUriPermission lets the viewer read the content URI; NewTask is needed
                // because StartActivity runs on the application context, not on an activity.
                i.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask | ActivityFlags.NewDocument);
                Android.App.Application.Context.StartActivity(i);



                // Only this branch returns the full path.
                return externalPath;

            }

        }

        /// <summary>
        /// Read permission is asked first, and write only if read is granted; refusing either shows
        /// an alert. Being async void, it cannot be awaited, so GetPath writes without waiting for
        /// the answer.
        /// </summary>
        public async void Checkperm()
        {
            var status = await Call.Call.RequestPermission<Permissions.StorageRead>();
            if (!status || !await Call.Call.RequestPermission<Permissions.StorageWrite>())
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Need storage", "Request storage permission", "OK");
        }

        /// <summary>
        /// Returns the enum member name, such as "Q" for API 29, rather than the number.
        /// </summary>
        string GetPath.getversionNo()
        {
          return  Android.OS.Build.VERSION.SdkInt.ToString();
            
        }

        /// <summary>
        /// Uses the same URI rules as GetPath with the Excel MIME type; any failure is ignored
        /// silently.
        /// </summary>
        public void DisplayExcel(string externalPath)
        {
            try
            {
                Android.Net.Uri pdfpath;
                File file1 = new File(externalPath);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    pdfpath = AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context,
                    "com.companyname.SmartAccount.fileprovider", file1);
                }
                else
                    pdfpath = Android.Net.Uri.Parse("file://" + externalPath);


                Intent i = new Intent(Intent.ActionView);
                i.SetDataAndType(pdfpath, "application/vnd.ms-excel");
                i.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask | ActivityFlags.NewDocument);
                Android.App.Application.Context.StartActivity(i);
            }
            catch
            {

            }
        }
    }
}
