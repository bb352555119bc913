/*
 * Drives options, backup and restore, daily alarms, language, logo, password mail and activation
 * through the test phone. Each test checks the screen text, the static Settings, and the files and
 * database on the device. Settings keep their values across Start calls, so a test sets an option
 * in one run of the app and checks its effect after the next Start. Backup builds restore sources
 * from the device's own database, so each source differs from the current data only by the added
 * transaction and the renamed currency.
 */
using System;
using System.IO;
using System.Linq;
using SmartAccount.Host;
using SmartAccount.Models;
using SmartAccount.Setting;
using SQLite;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace SmartAccount.Tests
{
    /// <summary>Options, backup and restore, daily alarms, language, logo, password e-mail and
    /// activation, run through the stand-in device.</summary>
    public class OptionsTests : AppTest
    {
        /// <summary>
        /// The folder where the backup tests look for written files, and where the restore tests
        /// place the files they pick from the list.
        /// </summary>
        static string Backups => Path.Combine(DeviceHub.AppExternalFilesDir, "SmartAcc", "Backup");

        /// <summary>A copy of the device's database with one more transaction and its currency renamed.</summary>
        string Backup(string name, int voucher, string currency)
        {
            string path = Path.Combine(Device, name);
            File.Copy(Path.Combine(Device, "Library", "Databases", "SAccount.db3"), path, true);
            using (var db = new SQLiteConnection(path))
            {
                // Every currency is renamed, since the update has no where clause. The voucher
                // number comes back after a restore as Settings.SERNO, which is how the restore
                // tests tell the sources apart.
                db.Insert(new Transaction { UserId = 1, CurrencyId = 1, Credit = 5, VoucherNo = voucher, TranDate = DateTime.Today });
                db.Execute("update Currency set CurName = ?", currency);
            }
            return path;
        }

        /// <summary>
        /// Finds the first control with that name and reads its font size; it throws if there is no
        /// such control or its element is not a Label.
        /// </summary>
        double FontOf(string name) => ((Label)Phone.Controls.First(c => c.Name == name).Element).FontSize;

        [Fact]
        public void OptionsChangeHowAmountsDatesAndFontsShow()
        {
            Start();
            using (var db = Db())
            {
                var ali = new User { Name = "Ali", Phone = "777", UserGroupId = 1 };
                db.Insert(ali);
                db.Insert(new Account { UserId = ali.Id, CurrencyId = 1, AccBalance = 1234.5m, LabelColor = "Black" });
                // The amount 1234.5 and the time 15:07 let one row show both options. By default
                // the row reads 2024/03/05 | 1,234.50 with no time; with the options on it reads
                // 1,235 and 15:07.
                db.Insert(new Transaction { UserId = ali.Id, CurrencyId = 1, Credit = 1234.5m, VoucherNo = 1, Note = "x", TranDate = new DateTime(2024, 3, 5, 15, 7, 0) });
            }
            Run("tap lbl2", "tap Ali");
            Assert.Contains("row 1: 2024/03/05 | 1,234.50 |", Screen);
            Start();
            Run("tap lbl6");
            // The size is read before the font option changes, so it can be compared with the size
            // after the next start.
            double font = FontOf("LDot");
            Run("check checkEdit on", "check checkTime on", "check checkFont on", "type EReportFooter Thank you");
            Assert.Equal(("2", "2", "2", "Thank you"), (Settings.Cent, Settings.OpTime, Settings.Font, Settings.ReportFooter));
            Start();
            Run("tap lbl2", "tap Ali");
            // With cents hidden, 1,234.50 is shown rounded to 1,235.
            Assert.Contains("label lblBalance: 1,235", Screen);
            Assert.Contains("row 1: 2024/03/05 15:07 | 1,235 |", Screen);
            Start();
            Run("tap lbl6");
            Assert.NotEqual(font, FontOf("LDot"));
            Assert.Contains("editor EReportFooter: \"Thank you\"", Screen);
        }

        [Fact]
        public void DrawerSwitchesTakeEffectAtTheNextStart()
        {
            Start();
            // Both switches are turned on, yet both settings still read false right afterwards.
            Run("drawer open", "check Switch_Pass on", "check _switch on");
            Assert.False(Settings.IsPassActive);
            Assert.False(Settings.IsBasic);
            Start();
            Assert.Contains("label lblLogin: Create a password", Screen);
            // Creating the password (e-mail, the password twice, then btn) ends the login so the
            // drawer can open.
            Run("type _Email me@mail.example", "type AccessPwd 4321", "type _PassConf 4321", "tap btn", "drawer open");
            Assert.Contains("switch _switch: on", Screen);
            // Turning both switches off leaves both settings true. After the next start, the first
            // screen heading is the main page, with no login before it.
            Run("check Switch_Pass off", "check _switch off");
            Assert.True(Settings.IsPassActive);
            Assert.True(Settings.IsBasic);
            Start();
            Assert.StartsWith("== MainPage", Screen.Split('\n').First(l => l.StartsWith("==")));
        }

        [Fact]
        public void BackupSavesTheDatabaseAndOffersSaveAs()
        {
            Start();
            Run("tap lblBacup");
            Assert.Contains("There are no data", Screen);
            Run("answer OK");
            // Tapping backup shows "There are no data" until SERNO is set to 1.
            Settings.SERNO = "1";
            string saved = Path.Combine(Device, "saved.db3");
            Run("tap lblBacup");
            Assert.Contains("* screen: save as: ", Screen);
            Run("file " + saved);
            Assert.Contains("Do you want to share the backup file?", Screen);
            Run("answer No");
            // Exactly one timestamped backup is written, and it is byte-identical to the file
            // saved through the save-as screen.
            string backup = Assert.Single(Directory.GetFiles(Backups));
            Assert.Matches(@"^\d{12}SmartAccnt\.db3$", Path.GetFileName(backup));
            using (var db = new SQLiteConnection(saved))
                Assert.Equal("USD", db.Table<Currency>().Single().CurName);
            Assert.Equal(File.ReadAllBytes(backup), File.ReadAllBytes(saved));
        }

        [Fact]
        public void RestoreFromTheListABrowsedFileOrTheOpenScreen()
        {
            Start();
            Directory.CreateDirectory(Backups);
            // The name follows the same twelve digits then SmartAccnt.db3 pattern as the backups
            // the app writes.
            File.Move(Backup("b.db3", 42, "EUR"), Path.Combine(Backups, "202401010000SmartAccnt.db3"));
            // The list route: choose the list, pick the file, confirm, confirm the restore, then
            // wait for it to finish.
            Run("tap lbl6", "tap _Restore", "answer Restore backup", "pick pickOfFiles 202401010000SmartAccnt.db3", "answer OK", "answer Restore", "wait");
            Assert.Contains("Data restored successfully", Screen);
            Assert.Equal(("42", "EUR"), (Settings.SERNO, Settings.DefCurrency));
            Assert.Single(Directory.GetFiles(Backups, "*BackBRstr.db3"));
            Run("answer OK", "tap _Restore", "answer Browse", "file " + Backup("c.db3", 43, "GBP"), "answer OK", "answer OK", "answer Restore", "wait");
            Assert.Contains("Data restored successfully", Screen);
            Assert.Equal(("43", "GBP"), (Settings.SERNO, Settings.DefCurrency));
            // A missing file leaves the open screen up. The next file picked there, even one
            // without an extension, restores after a single OK.
            Run("answer OK", "tap _Restore", "answer Browse", "file " + Path.Combine(Device, "missing"));
            Assert.Contains("* screen: open: a file", Screen);
            Run("file " + Backup("d", 44, "SAR"), "answer OK", "wait");
            Assert.Contains("Data restored successfully", Screen);
            Assert.Equal(("44", "SAR"), (Settings.SERNO, Settings.DefCurrency));
            // Each Backup copies the current device database. So the second source already holds
            // voucher 42 and adds 43, and the third adds 44, giving 42, 43, 44 in order.
            using (var db = Db())
                Assert.Equal(new[] { 42, 43, 44 }, db.Table<Transaction>().OrderBy(t => t.Id).Select(t => t.VoucherNo));
        }

        [Fact]
        public void RestoreRefusesAFileThatIsNotADatabase()
        {
            Start();
            // Three files that are not databases: a .db3 holding text, a .txt, and an empty .db3.
            string bad = Path.Combine(Device, "bad.db3"), other = Path.Combine(Device, "bad.txt"), empty = Path.Combine(Device, "empty.db3");
            File.WriteAllText(bad, "not a database");
            File.WriteAllText(other, "not a database");
            File.WriteAllText(empty, "");
            Directory.CreateDirectory(Backups);
            File.Copy(bad, Path.Combine(Backups, "bad.db3"));
            Run("tap lbl6", "tap _Restore", "answer Browse", "file " + bad, "answer OK", "answer OK", "answer Restore");
            Assert.Contains("Please try again", Screen);
            // A .txt chosen by Browse gets the invalid-backup message before any restore is
            // offered, while the .db3 with the same text got as far as the restore.
            Run("answer OK", "tap _Restore", "answer Browse", "file " + other);
            Assert.Contains("The selected file is not a valid backup file", Screen);
            // Through the open screen that follows a missing file, the same .txt reaches the
            // restore and fails there with "Please try again".
            Run("answer OK", "tap _Restore", "answer Browse", "file " + Path.Combine(Device, "missing"), "file " + other, "answer OK");
            Assert.Contains("Please try again", Screen);
            Run("answer OK", "tap _Restore", "answer Restore backup", "pick pickOfFiles bad.db3", "answer OK", "answer Restore");
            Assert.Contains("Please try again", Screen);
            Run("answer OK", "tap _Restore", "answer Browse", "file " + empty);
            Assert.Contains("No Data found", Screen);
            // After all five refusals the restore menu still opens, and the database and the
            // default currency are unchanged.
            Run("answer OK", "tap _Restore");
            Assert.Contains("== action sheet: Restore data", Screen);
            using (var db = Db())
                Assert.Equal("USD", db.Table<Currency>().Single().CurName);
            Assert.Equal("USD", Settings.DefCurrency);
        }

        [Fact]
        public void DailyAlarmsBackUpAtFourAndNotifyTodaysUndoneReminders()
        {
            Start();
            // Moves off the 4 o'clock hour, so the reminder alarm at `at` differs from the backup
            // alarm at 04:00.
            var at = DateTime.Now.Hour == 4 ? DateTime.Now.AddHours(1) : DateTime.Now;
            // With the time shown (OpTime 2) the app's date format has hours and minutes; reminders match by day.
            (Settings.HOUR, Settings.MIN, Settings.SERNO, Settings.OpTime) = (at.ToString("HH"), at.Minute.ToString(), "1", "2");
            using (var db = Db())
            {
                // Only reminder 1 is due today and not done: 2 is already done (state 1), 3 was
                // yesterday and 4 is tomorrow. Only reminder 1 is notified, and it is then set to
                // state 1, giving 1, 1, 0, 0.
                db.Insert(new TReminder { Id = 1, Date = DateTime.Today.AddHours(10), Note = "Pay rent", AccName = "Ali" });
                db.Insert(new TReminder { Id = 2, Date = DateTime.Today, Note = "Done", AccName = "Ali", state = 1 });
                db.Insert(new TReminder { Id = 3, Date = DateTime.Today.AddDays(-1), Note = "Yesterday", AccName = "Ali" });
                db.Insert(new TReminder { Id = 4, Date = DateTime.Today.AddDays(1), Note = "Tomorrow", AccName = "Ali" });
            }
            Start();
            // Two alarm commands fire the two scheduled requests, and their outputs are checked
            // together.
            string shown = Run("alarm") + Run("alarm");
            Assert.Contains("(request 1) from " + DateTime.Today.ToString("yyyy-MM-dd") + " 04:00", shown);
            Assert.Contains("(request 2) from " + DateTime.Today.ToString("yyyy-MM-dd") + at.ToString(" HH:mm"), shown);
            Assert.Contains("* notification: SmartAccountant: Daily backup was successful", shown);
            Assert.True(File.Exists(Path.Combine(Backups, "DailyBckat4AM.db3")));
            Assert.Equal("* notification: Ali: Pay rent", Assert.Single(shown.Split('\n'), l => l.StartsWith("* notification: Ali")).Trim());
            using (var db = Db())
                Assert.Equal(new[] { 1, 1, 0, 0 }, db.Table<TReminder>().OrderBy(r => r.Id).Select(r => r.state));
        }

        [Fact]
        public void LanguageAndDirectionFollowTheChoiceAtTheNextStart()
        {
            Start();
            // Choosing a language ends the app, and the choice takes effect at the next start.
            Run("drawer open", "tap Language", "answer Arabic", "answer OK");
            Assert.True(Phone.Ended);
            Assert.Equal("ar", Settings.language);
            Start();
            Assert.Contains("button lbl6: الخدمات", Screen);
            Assert.Equal(FlowDirection.RightToLeft, Phone.App.MainPage.FlowDirection);
            // While the Arabic texts are shown, the confirmation is answered by its Arabic label.
            Run("drawer open", "tap row 1", "answer English", "answer موافق");
            Assert.Equal("en-US", Settings.language);
            Start();
            Assert.Contains("button lbl6: Services", Screen);
            Assert.Equal(FlowDirection.LeftToRight, Phone.App.MainPage.FlowDirection);
        }

        [Fact]
        public void PickedPhotoBecomesTheCompanyLogo()
        {
            Start();
            string photo = Path.Combine(Device, "photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 });
            // The picked file is copied byte for byte to SmartAcc/Photos/logo.jpg under the
            // external files folder.
            Run("drawer open", "tap Logo", "answer OK", "file " + photo);
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(DeviceHub.AppExternalFilesDir, "SmartAcc", "Photos", "logo.jpg")));
        }

        [Fact]
        public void ForgottenPasswordIsMailedOrTheLoginSaysWhyNot()
        {
            Start();
            Run("drawer open", "check Switch_Pass on");
            Start();
            Run("type _Email me@mail.example", "type AccessPwd 4321", "type _PassConf 4321", "tap btn");
            // Start() would make a phone without Smtp; this phone records the mail it sends in
            // Phone.Mail.
            Phone = new Phone { Smtp = true };
            Screen = Phone.Start(Device);
            Run("tap btnRmbrPwd");
            Assert.Contains("The password was sent to: me@mail.example", Screen);
            string mail = Assert.Single(Phone.Mail.Messages);
            Assert.Contains("To: me@mail.example", mail);
            // The mail ends with the password itself.
            Assert.EndsWith("\n4321", mail.TrimEnd());
            Run("answer OK", "network off", "tap btnRmbrPwd");
            Assert.Contains("No internet connection", Screen);
            // With SendEmail cleared and the network back, sending ends in an Error alert and no
            // second message.
            Settings.SendEmail = null;
            Run("answer OK", "network on", "tap btnRmbrPwd");
            Assert.Contains("== alert: Error ==", Screen);
            Assert.Single(Phone.Mail.Messages);
        }

        [Fact]
        public void PastTheTrialTheIdIsSentAndAWrongCodeIsRefused()
        {
            Start();
            // A SERNO of 150 puts the next start past the trial.
            Settings.SERNO = "150";
            Start();
            string id = DependencyService.Get<ISALocHelper>().GetIdentifier();
            Assert.Contains("You are using a trial version", Screen);
            Run("answer OK");
            // The device identifier from ISALocHelper appears in the message and as the text of
            // the WhatsApp link.
            Assert.Contains("send the code " + id, Screen);
            Run("answer OK");
            Assert.Contains("* link: https://api.whatsapp.com/send?phone=967700000000&text=" + id, Screen);
            // Entering the identifier itself as the code is refused, ActiveApp stays empty, and
            // the main page still opens.
            Run("drawer open", "tap btnActive", "type _Note " + id, "tap btn");
            Assert.Contains("Invalid activation code", Screen);
            Run("answer OK", "drawer close", "tap lbl2");
            Assert.Equal("", Settings.ActiveApp);
            Assert.Contains("== MainPage", Screen);
        }
    }
}
