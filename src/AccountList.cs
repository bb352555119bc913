/*
 * Holds accounts as a list with a heading string attached.
 */
using System.Collections.Generic;
using SmartAccount;
using SmartAccount.Models;

namespace SmartAccount
{
    public class AccountList: List<Account>
    {
        public string Heading { get; set; }

        public List<Account> Accounts
        {
            // Returns this same instance, so changes through Accounts alter this list directly.
            get { return this; }
        }
    }
}
