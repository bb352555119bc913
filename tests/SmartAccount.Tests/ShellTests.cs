/*
 * Drives the app end to end through the AppTest base: Start launches it and returns the rendered
 * screen text, Run sends scripted taps, typing, drawer moves and alert answers in order, and
 * Screen reads the latest render. The checks then read this text, the stored Settings, the
 * database through Db, and Phone.Ended. Each test calls Start before its first Run.
 */
using System.Linq;
using SmartAccount.Models;
using SmartAccount.Setting;
using Xunit;

namespace SmartAccount.Tests
{
    /// <summary>The start, the login, the drawer and the small popups.</summary>
    public class ShellTests : AppTest
    {
        [Fact]
        public void LoginCreatesChecksAndRefusesPasswords()
        {
            Assert.Contains("== MainPage: Smart Accountant ==", Start());
            // Turning on Switch_Pass only takes effect at the next Start, which then asks to
            // create a password with a confirmation and an email.
            Run("drawer open", "check Switch_Pass on");
            Start();
            Run("type AccessPwd 1234", "type _PassConf 1234", "type _Email me@mail.example", "tap btn");
            Assert.Contains("== MainPage", Screen);
            Assert.Equal("me@mail.example", Settings.SendEmail);

            // Once a password exists, the login screen asks only for it and no longer shows the
            // confirm field.
            Assert.Contains("label lblLogin: Login", Start());
            Assert.DoesNotContain("_PassConf", Screen);
            Run("type AccessPwd 999", "tap btn");
            Assert.Contains("Incorrect password", Screen);
            // The error alert must be answered OK before the field accepts a new try.
            Run("answer OK", "type AccessPwd 1234", "tap btn");
            Assert.Contains("== MainPage", Screen);
        }

        [Fact]
        public void ChangedPasswordWorksAtTheNextLogin()
        {
            Start();
            Run("drawer open", "check Switch_Pass on");
            Start();
            Run("type AccessPwd 1234", "type _PassConf 1234", "type _Email me@mail.example", "tap btn");
            Start();
            // The old password 1111 is wrong on purpose, so the change is refused until 1234 is
            // typed.
            Run("tap btnChgPwd", "type Oldpwd 1111", "type Newpwd 5555", "type Newpwdcmfd 5555", "tap btn");
            Assert.Contains("Incorrect password", Screen);
            Run("answer OK", "type Oldpwd 1234", "tap btn");
            Assert.Contains("Operation completed successfully", Screen);
            // The fresh Start shows that the new password 5555 was kept.
            Start();
            Run("type AccessPwd 5555", "tap btn");
            Assert.Contains("== MainPage", Screen);
        }

        [Fact]
        public void CompanyInfoIsSavedAndShownAgain()
        {
            Start();
            Run("drawer open", "tap Company information", "type _AccName Acme", "type _PhoneNO 123", "type _Note Main st", "tap Save");
            using (var db = Db())
            {
                var info = db.Table<Company_INFO>().Single();
                // The single saved row gets Id 1.
                Assert.Equal((1, "Acme", "123", "Main st"), (info.Id, info.Name, info.Phone, info.Address));
            }
            Run("drawer open", "tap Company information");
            Assert.Contains("entry _AccName: \"Acme\"", Screen);
        }

        [Fact]
        public void HelpExpandsOneTopicAtATime()
        {
            Start();
            Run("drawer open", "tap Help", "tap row 2");
            Assert.Contains("row 2:  Privacy Policy  | ", Screen);
            // Opening row 3 collapses row 2.
            Run("tap row 3");
            Assert.DoesNotContain("row 2:  Privacy Policy  | ", Screen);
            Assert.Contains("row 3:  Sign in | ", Screen);
        }

        [Fact]
        public void CalculatorSendsItsResultToThePageThatOpenedIt()
        {
            Start();
            // The calculator works out 12 + 30 = 42, and OK hands that value to the _Amnt entry.
            Run("tap lbl5", "answer No", "tap calc", "tap 1", "tap 2", "tap +", "tap 3", "tap 0", "tap =");
            Assert.Contains("label: 42", Screen);
            Run("tap OK");
            Assert.Contains("_Amnt: \"42", Screen);
        }

        [Fact]
        public void BackEndsTheAppAndExitAsksFirst()
        {
            Start();
            Run("tap Exit.png");
            Assert.Contains("== alert: Exit ==", Screen);
            Run("answer No");
            Assert.False(Phone.Ended);
            // Back ends the app at once, with no alert, unlike Exit.png.
            Run("back");
            Assert.True(Phone.Ended);
            Start();
            Run("tap Exit.png", "answer OK");
            Assert.True(Phone.Ended);
        }
    }
}
