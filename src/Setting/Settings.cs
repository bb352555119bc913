/*
 * Wraps the cross-platform key-value settings store as static typed properties. Each getter
 * returns the stored value or its default field, and each setter writes with AddOrUpdateValue.
 * Storage keys come from nameof on the constant fields, so the stored key is the identifier, such
 * as "UserPassKey", not the constant's string value. The Is* properties only test whether a key
 * exists. UserPass holds text produced by SecureEx, and Font and language feed Sender's font
 * sizing.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace SmartAccount.Setting
{
    /// <summary>
    /// Internal and fully static, so it is visible only inside its assembly and is used without
    /// creating an instance.
    /// </summary>
    internal class Settings
    {
      

        #region Setting Constants

        /// <summary>
        /// The string values of these constants are not read anywhere in this class, because nameof
        /// turns each one into its own identifier. Renaming a constant therefore moves its data to
        /// a new key, and values stored under the old name stop being found.
        /// </summary>
        private const string UserPassKey = "userPass_key";
        private const string FirstLoginKey = "FirstLogin_key";
        private const string DefCurKey = "DefCur_key";
        private const string CheckKey = "Check_key";
        private const string SeqNoKey = "SeqNo_key";
        /// <summary>
        /// nameof keeps case, so this key is stored as "sendPwrdKey". It backs the SendEmail
        /// property, not a property with a matching name.
        /// </summary>
        private const string sendPwrdKey = "sendPwrd_key";
        private const string DefTRKey = "DefTR_key";
        private const string DefACCKey = "DefACC_key";
        private const string BasicKey = "Basic_key";
        private const string NoteKey = "Note_key";
        private const string HourKey = "Hour_key";
        private const string MinKey = "Min_key";
        private const string ActiveKey = "Active_key";
        private const string LangKey = "Lang_key";
        private const string NopassKey = "Nopass_key";
        private const string CentKey = "Cent_key";
        private const string OpTimeKey = "OpTime_key";
        private const string FontKey = "Font_key";
        private const string RequestKey = "Request_key";
        private const string NoteBKey = "NoteB_key";
        private const string NoteCKey = "NoteC_key";
        private const string NotePKey = "NoteP_key";
        private const string NotePUKey = "NotePU_key";
        private const string CreditTitleKey = "CreditTitle_key";
        private const string DebitTitleKey = "DebitTitle_key";
        private const string AccountantKey = "Accountant_key";
        private const string BnftCreditKey = "BnftCredit_key";
        private const string BnftDebitKey = "BnftDebit_key";
        private const string ReportFooterKey = "ReportFooter_key";
        private const string SmtpHostKey = "SmtpHost_key";
        private const string SmtpPortKey = "SmtpPort_key";

        #endregion

        /// <summary>
        /// A default is returned only when the key is absent. Most defaults are empty strings, so
        /// an unset text setting reads as "" rather than null.
        /// </summary>
        private static readonly string UserPassKeyDefault = string.Empty;
        private static readonly string FirstLoginKeyDefault = string.Empty;
        private static readonly string DefCurKeyDefault = string.Empty;
        private static readonly string CheckKeyDefault = string.Empty;
        /// <summary>
        /// The sequence number is kept as a string and starts at "0" until one is written.
        /// </summary>
        private static readonly string SeqNoKeyDefault = "0";
        private static readonly string sendPwrdKeyDefault = string.Empty;
        private static readonly string DefTRKeyDefault = string.Empty;
        private static readonly string DefACCKeyDefault = string.Empty;
        private static readonly string BasicKeyDefault = string.Empty;
        private static readonly string NoteKeyDefault = string.Empty;
        /// <summary>
        /// HOUR and MIN default to "9" and "30", giving 9:30 when nothing is stored. Both are text,
        /// not numbers.
        /// </summary>
        private static readonly string HourKeyDefault = "9";
        private static readonly string MinKeyDefault = "30";
        private static readonly string ActiveKeyDefault = string.Empty;
        private static readonly string LangKeyDefault = string.Empty;
        private static readonly string NopassKeyDefault = string.Empty;
        private static readonly string CentKeyDefault = "1";
        private static readonly string OpTimeKeyDefault = "1";
        /// <summary>
        /// "1" is the value for which Sender.GetScaledFontSize returns the platform default Label
        /// size, so by default no screen-based scaling happens.
        /// </summary>
        private static readonly string FontKeyDefault = "1";
        private static readonly string RequestKeyDefault = "1";
        private static readonly string NoteBKeyDefault = string.Empty;
        private static readonly string NoteCKeyDefault = string.Empty;
        private static readonly string NotePKeyDefault = string.Empty;
        private static readonly string NotePUKeyDefault = string.Empty;
        private static readonly string CreditTitleKeyDefault = string.Empty;
        private static readonly string DebitTitleKeyDefault = string.Empty;
        private static readonly string AccountantKeyDefault = string.Empty;
        private static readonly string BnftCreditKeyDefault = string.Empty;
        private static readonly string BnftDebitKeyDefault = string.Empty;
        private static readonly string ReportFooterKeyDefault = string.Empty;
        /// <summary>
        /// SmtpHost and SmtpPort have no setters here. The port is the only int setting and is read
        /// with the int overload.
        /// </summary>
        private static readonly string SmtpHostKeyDefault = "smtp.gmail.com";
        private static readonly int SmtpPortKeyDefault = 587;

        /// <summary>
        /// Returns null when CrossSettings reports the platform as unsupported. Every property then
        /// dereferences null and throws NullReferenceException, so the store must be supported
        /// before any setting is read or written.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.IsSupported ? CrossSettings.Current : null;
            }
        }


        #region Property              
        /// <summary>
        /// Like every property below, this reads through GetValueOrDefault with its default field
        /// and writes with AddOrUpdateValue under the nameof key.
        /// </summary>
        public static string ReportFooter
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(ReportFooterKey), ReportFooterKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(ReportFooterKey), value);
            }
        }


        /// <summary>
        /// Stored under "RequestKey", a name that differs from the property's own, with a default
        /// of "1".
        /// </summary>
        public static string RequestActivation
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(RequestKey), RequestKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(RequestKey), value);
            }
        }

        /// <summary>
        /// CreditTitle and DebitTitle have separate keys, so changing one never touches the other.
        /// Both are empty until set.
        /// </summary>
        public static string CreditTitle
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(CreditTitleKey), CreditTitleKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(CreditTitleKey), value);
            }
        }

        public static string DebitTitle
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(DebitTitleKey), DebitTitleKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(DebitTitleKey), value);
            }
        }

        /// <summary>
        /// Reads as an empty string, not null, until a value is written.
        /// </summary>
        public static string Accountant
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(AccountantKey), AccountantKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(AccountantKey), value);
            }
        }

        /// <summary>
        /// BnftCredit and BnftDebit mirror the title pair, with separate keys and empty defaults.
        /// </summary>
        public static string BnftCredit
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(BnftCreditKey), BnftCreditKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(BnftCreditKey), value);
            }
        }

        public static string BnftDebit
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(BnftDebitKey), BnftDebitKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(BnftDebitKey), value);
            }
        }

        /// <summary>
        /// True as soon as any value, even an empty string, is stored under NopassKey. It does not
        /// look at what NoPass contains, so writing "" still makes it true.
        /// </summary>
        public static bool IsPassActive
        {
            get
            {
                return AppSettings.Contains(nameof(NopassKey));
            }
        }

       
        /// <summary>
        /// Reads the same key that IsPassActive tests, so the first write to NoPass is what makes
        /// IsPassActive true.
        /// </summary>
        public static string NoPass
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(NopassKey), NopassKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(NopassKey), value);
            }
        }

       
        /// <summary>
        /// Empty by default; Sender.GetScaledFontSize then falls back to the device flow direction,
        /// and "en-US" selects the 45 divisor.
        /// </summary>
        public static string language
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(LangKey), LangKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(LangKey), value);
            }
        }

       
        /// <summary>
        /// Compared with "1" as a string; any other value, such as "0", turns on screen-height
        /// scaling.
        /// </summary>
        public static string Font
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(FontKey), FontKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(FontKey), value);
            }
        }

        /// <summary>
        /// Uses the non-generic call form. T is inferred as string from the default, so the stored
        /// type matches the generic string properties.
        /// </summary>
        public static string Cent
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(CentKey), CentKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CentKey), value);
            }
        }

        public static string OpTime
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(OpTimeKey), OpTimeKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(OpTimeKey), value);
            }
        }

        /// <summary>
        /// ActiveApp, like OpTime above it, follows the same read and write pattern; it is empty
        /// until written.
        /// </summary>
        public static string ActiveApp
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(ActiveKey), ActiveKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ActiveKey), value);
            }
        }        

        /// <summary>
        /// The mail server that sends the forgotten password.
        /// </summary>
        public static string SmtpHost
        {
            // Returns the default host whenever nothing is stored under SmtpHostKey.
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(SmtpHostKey), SmtpHostKeyDefault);
            }
        }

        /// <summary>
        /// Read with the int overload; it defaults to 587 when nothing is stored.
        /// </summary>
        public static int SmtpPort
        {
            get
            {
                return AppSettings.GetValueOrDefault<int>(nameof(SmtpPortKey), SmtpPortKeyDefault);
            }
        }

        /// <summary>
        /// Backed by sendPwrdKey, so the property name and its storage key differ; search by the
        /// key name when tracing stored data.
        /// </summary>
        public static string SendEmail
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(sendPwrdKey), sendPwrdKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(sendPwrdKey), value);
            }
        }

        /// <summary>
        /// Backed by NoteKey. NoteB, NoteC, NoteP and NotePU each use their own key, so clearing
        /// one leaves the others unchanged.
        /// </summary>
        public static string Reminder
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(NoteKey), NoteKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoteKey), value);
            }
        }

        public static string NoteB
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(NoteBKey), NoteBKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoteBKey), value);
            }
        }

        public static string NoteC
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(NoteCKey), NoteCKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NoteCKey), value);
            }
        }

        public static string NoteP
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(NotePKey), NotePKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NotePKey), value);
            }
        }

        public static string NotePU
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(NotePUKey), NotePUKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NotePUKey), value);
            }
        }

        public static string HOUR
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(HourKey), HourKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(HourKey), value);
            }
        }

        public static string MIN
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(MinKey), MinKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(MinKey), value);
            }
        }

        /// <summary>
        /// The store only holds the text. Any increment of this sequence number has to parse the
        /// string and write it back.
        /// </summary>
        public static string SERNO
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(SeqNoKey), SeqNoKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SeqNoKey), value);
            }
        }

        /// <summary>
        /// Empty until written. There is no Is* test for this key, so an empty stored value and a
        /// missing key read the same.
        /// </summary>
        public static string Check
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(CheckKey), CheckKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(CheckKey), value);
            }
        }

        /// <summary>
        /// True once _FirstLogin has been assigned any value; it reports that the key is present,
        /// not what it contains.
        /// </summary>
        public static bool IsFirstLogin
        {
            get
            {
                return AppSettings.Contains(nameof(FirstLoginKey));
            }
        }

        public static string _FirstLogin
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(FirstLoginKey), FirstLoginKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(FirstLoginKey), value);
            }
        }

        /// <summary>
        /// Same presence test, applied to the key behind _Basic.
        /// </summary>
        public static bool IsBasic
        {
            get
            {
                return AppSettings.Contains(nameof(BasicKey));
            }
        }

        public static string _Basic
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(BasicKey), BasicKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(BasicKey), value);
            }
        }

        /// <summary>
        /// True once UserPass has been written. PwdMngr's CHGPWD handling branches on this value.
        /// </summary>
        public static bool IsUserPassSet
        {
            get
            {
                return AppSettings.Contains(nameof(UserPassKey));
            }
        }

        /// <summary>
        /// Holds the Base64 text from SecureEx.EncStr, not the plain password. SecureEx.DecStr with
        /// the same key returns the original text.
        /// </summary>
        public static string UserPass
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(UserPassKey), UserPassKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(UserPassKey), value);
            }
        }

        /// <summary>
        /// DefCurrency, DefTRTYPE and DefACC return empty strings until set, so "" means no default
        /// has been chosen.
        /// </summary>
        public static string DefCurrency
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(DefCurKey), DefCurKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(DefCurKey), value);
            }
        }

        public static string DefTRTYPE
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(DefTRKey), DefTRKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(DefTRKey), value);
            }
        }

        public static string DefACC
        {
            get
            {
                return AppSettings.GetValueOrDefault<string>(nameof(DefACCKey), DefACCKeyDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue<string>(nameof(DefACCKey), value);
            }
        }
        #endregion
    }
}
