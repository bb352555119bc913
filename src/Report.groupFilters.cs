/*
 * Predicates that select report transactions by the chosen user group and currency, optionally
 * limited to a date range or to dates before it.
 */
using System;
using Xamarin.Forms;
using SmartAccount.Models;
using SmartAccount.Setting;
using Spire.Xls;
using Rg.Plugins.Popup.Services;

namespace SmartAccount
{
    public partial class Report : ContentPage
    {
        // filter Transaction by group
        bool IsInGroupAndCurrency(Models.Transaction d)
        {
            // userGroup is used as a 1-based index into UsrGrp, so a value of 0 throws.
            return d.User.UserGroupId == UsrGrp[userGroup-1].Id && d.CurrencyId == CurrId ;
        }

        // filter Transaction by Date between
        bool IsInGroupAndCurrencyBetweenDates(Models.Transaction d)
        {
            if (d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId) 
            {
                // Both bounds are inclusive and times are dropped, so a transaction at 23:00 on
                // the _ToDate day still counts.
                return DateTime.Compare(d.TranDate.Date, _FromDate.Date) >= 0 
                    && DateTime.Compare(d.TranDate.Date, _ToDate.Date) <= 0;
            }
            return false;
        }

        // filter Transaction by Date Before
        bool IsInGroupAndCurrencyBeforeFromDate(Models.Transaction d)
        {
            // Strictly earlier than _FromDate's day, so this never overlaps the between-dates
            // filter.
            if (d.User.UserGroupId == UsrGrp[userGroup - 1].Id && d.CurrencyId == CurrId)
                return DateTime.Compare(d.TranDate.Date, _FromDate.Date)  < 0;
            return false;
        }
    }
}
