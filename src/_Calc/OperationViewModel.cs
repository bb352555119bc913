/*
 * Runs a four-function decimal calculator for the popup. The digit, point and backspace commands
 * edit ResultString. An operator folds the shown number into the running total through Calculate
 * and records itself in HistoryString, and Equal applies the pending operator and shows the
 * result. The fields accumulator, pendingOperator and startNew carry the state from one command to
 * the next. The static CheckAccount has nothing to do with that state: it finds or creates a
 * user's account in a currency through the database repositories.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartAccount.Models;
using Xamarin.Forms;

namespace SmartAccount._Calc
{
    /// <summary>
    /// The calculator popup's binding context, and the check that a user holds an account in a
    /// currency.
    /// </summary>
    public class OperationViewModel : ViewModelBase
    {
        private string resultString = "0";
        private string historyString = string.Empty;
        private decimal? accumulator;
        private string pendingOperator;
        /// <summary>
        /// True after Clear, an operator or Equal: the next digit replaces the display instead of
        /// extending it, and Backspace does nothing.
        /// </summary>
        private bool startNew = true;

        public OperationViewModel()
        {
            ClearCommand = new Command(() =>
            {
                accumulator = null;
                pendingOperator = null;
                startNew = true;
                HistoryString = string.Empty;
                ResultString = "0";
            });
            BackspaceCommand = new Command(() =>
            {
                if (startNew)
                    return;
                // Deleting the last character leaves "0", never an empty string, which the
                // decimal.Parse in Calculate would reject.
                ResultString = ResultString.Length > 1 ? ResultString.Substring(0, ResultString.Length - 1) : "0";
            });
            NumericCommand = new Command<string>(digit =>
            {
                ResultString = startNew || ResultString == "0" ? digit : ResultString + digit;
                startNew = false;
            });
            DecimalCommand = new Command(() =>
            {
                if (startNew)
                    ResultString = "0.";
                else if (!ResultString.Contains("."))
                    ResultString += ".";
                startNew = false;
            });
            OperatorCommand = new Command<string>(op =>
            {
                // A freshly typed number, or any number when there is no total yet, is folded in
                // first. A second operator pressed straight after another only swaps
                // pendingOperator. After Equal the accumulator is null, so the shown result
                // becomes the new total. Example: 2 + 3 then * gives 5 and the history "5 *".
                if (!startNew || accumulator == null)
                    Calculate();
                pendingOperator = op;
                HistoryString = Show(accumulator.Value) + " " + op;
                startNew = true;
            });
            EqualCommand = new Command(() =>
            {
                if (pendingOperator == null)
                    return;
                // The history is extended before Calculate overwrites ResultString with the total.
                HistoryString = HistoryString + " " + ResultString + " =";
                Calculate();
                pendingOperator = null;
                ResultString = Show(accumulator.Value);
                accumulator = null;
                startNew = true;
            });
        }

        public string ResultString
        {
            get { return resultString; }
            set { SetProperty(ref resultString, value); }
        }

        public string HistoryString
        {
            get { return historyString; }
            set { SetProperty(ref historyString, value); }
        }

        public ICommand ClearCommand { get; }
        public ICommand BackspaceCommand { get; }
        public ICommand NumericCommand { get; }
        public ICommand DecimalCommand { get; }
        public ICommand OperatorCommand { get; }
        public ICommand EqualCommand { get; }

        private void Calculate()
        {
            decimal value = decimal.Parse(ResultString, CultureInfo.InvariantCulture);
            if (accumulator == null || pendingOperator == null)
            {
                accumulator = value;
                return;
            }
            switch (pendingOperator)
            {
                case "+": accumulator += value; break;
                case "-": accumulator -= value; break;
                case "*": accumulator *= value; break;
                // Dividing by zero gives 0 rather than throwing.
                case "/": accumulator = value == 0 ? 0 : accumulator / value; break;
            }
            ResultString = Show(accumulator.Value);
        }

        private static string Show(decimal value)
        {
            // Shows at most twelve decimals with trailing zeros dropped, and uses a dot in every
            // culture so Calculate can parse the text back. For example, 1/3 shows as
            // 0.333333333333, and an operator pressed after Equal continues from that rounded
            // text.
            return value.ToString("0.############", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Makes sure the user has an account in the currency with this owner, linked to both as
        /// the account list links one, and returns the currency with its children.
        /// </summary>
        public static async Task<Currency> CheckAccount(Currency currency, User user, int owner)
        {
            // A null currency or user returns null before the database is touched.
            if (currency == null || user == null)
                return null;
            var cur = await new SARepository<Currency>(App.Database).GetWithChildAsync(currency.Id);
            var acc = await new SARepository<Account>(App.Database).GetAsync(a => a.CurrencyId == cur.Id && a.UserId == user.Id);
            // With no account, a new one dated today (yyyy-MM-dd) is inserted and added to both
            // the currency's and the user's Accounts, and each parent is saved with its children.
            // The currency is then reloaded, so the copy returned is read back from the database.
            if (acc == null)
            {
                var usr = await new SARepository<User>(App.Database).GetWithChildAsync(user.Id);
                var newAcc = new Account
                {
                    AccOpenDate = DateTime.Now.ToString("yyyy-MM-dd"),
                    LabelColor = "Black",
                    Owner = owner
                };
                await new SARepository<Account>(App.Database).InsertWithChildAsync(newAcc);
                cur.Accounts.Add(newAcc);
                await new SARepository<Currency>(App.Database).UpdateWithChildAsync(cur);
                usr.Accounts.Add(newAcc);
                await new SARepository<User>(App.Database).UpdateWithChildAsync(usr);
                cur = await new SARepository<Currency>(App.Database).GetWithChildAsync(cur.Id);
            }
            return cur;
        }
    }
}
