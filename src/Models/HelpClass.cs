/*
 * Static helpers shared by the view models. They provide a fixed list of four voucher kinds,
 * create the sales and purchases accounts when they are missing, normalise file names, and remove
 * old .xlsx and .pdf files from a folder. Each helper catches its own exceptions and reports
 * failure through its return value (false or null), or, for cleanup, by stopping quietly.
 */
using System;
using SmartAccount.Sender;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using SmartAccount._Calc;
using System.IO;
using SmartAccount.Setting;

namespace SmartAccount.Models
{
    public class HelpClass
    {

        /// <summary>
        /// Builds a new list on every call, pairing localized names with the ids 1000 to 1003 in
        /// that order.
        /// </summary>
        public static List<TranType> GetVouchersItems()
        {
            return new List<TranType>
            {
                new TranType
                {
                    Tran_Type = App._resourceApp.GetString("CASH"),
                    Id = 1000
                },
                 new TranType
                 {
                     Tran_Type = App._resourceApp.GetString("PaymentVoucher"), Id = 1001
                 },
                 new TranType
                 {
                     Tran_Type = App._resourceApp.GetString("Bill"), Id = 1002
                 },
                 new TranType
                 {
                     Tran_Type = App._resourceApp.GetString("PurchaseInvoice"), Id = 1003
                 },
            };
        }

        /// <summary>
        /// Returns true at once if an account with Owner 1 or 2 already exists. Otherwise it
        /// resolves the currency, saves the two owner accounts and passes each one, with its owner
        /// number, to OperationViewModel.CheckAccount. Any exception gives false.
        /// </summary>
        public static async Task<bool> CreateUser()
        {
            try
            {

                var result = await new SARepository<User>(App.Database).GetAsync(a => a.Owner == 1 || a.Owner == 2);
                if (result != null)
                {
                    return true;
                }
                Currency cur;
                // With no default currency saved, the currency with Id 1 is used and its name is
                // stored as the default, so later calls look it up by name instead.
                if (string.IsNullOrEmpty(Settings.DefCurrency))
                {
                     cur = await new SARepository<Currency>(App.Database).GetAsync(c => c.Id == 1);
                    if (cur != null)
                    {
                        Settings.DefCurrency = cur.CurName;
                    }
                }else
                {
                     cur = await new SARepository<Currency>(App.Database).GetAsync(c => c.CurName== Settings.DefCurrency);
                }



                User Items = new User
                {
                    Name = App._resourceApp.GetString("Sales"),
                    Phone = "000001002",
                    Owner = 1
                };
                User PuItems = new User
                {
                    Name = App._resourceApp.GetString("Purchases"),
                    Phone = "000001003",
                    Owner = 2
                };
                // Both saves are waited on synchronously, so they finish before either
                // CheckAccount call.
                new SARepository<User>(App.Database).SaveWithChildAsync(Items.Id, Items).Wait();
                new SARepository<User>(App.Database).SaveWithChildAsync(PuItems.Id, PuItems).Wait();
                await OperationViewModel.CheckAccount(cur, Items, 1);
                await OperationViewModel.CheckAccount(cur, PuItems, 2);


                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Returns null for an empty name. Path.GetExtension includes the dot, so for "report.pdf"
        /// with extension "pdf" the two values differ, and the name is rebuilt from
        /// GetFileNameWithoutExtension as "report.pdf". Any folder part of the input is dropped in
        /// that branch.
        /// </summary>
        public static string GetFileName(string filename, string extension)
        {
            try
            {
                if (string.IsNullOrEmpty(filename)) { return null; }
                if (Path.HasExtension(filename))
                {
                    string ext = Path.GetExtension(filename);
                    if (ext == extension)
                        return filename;
                    else
                    {
                        var no = Path.GetFileNameWithoutExtension(filename);
                        return $"{no}.{extension}";
                    }
                }
                else
                    return $"{filename}.{extension}";
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Deletes .xlsx and .pdf files in the folder whose last access is more than one month old.
        /// The extension test is case-sensitive, and the first exception ends the whole pass
        /// without any report.
        /// </summary>
        public static void DeleteOldFiles(string path)
        {
            try
            {
                string[] files = Directory.GetFiles(path);
                foreach (var file in files)
                {
                    var extension = Path.GetExtension(file);
                    if (extension == ".xlsx" || extension == ".pdf")
                    {
                        FileInfo fi = new FileInfo(file);
                        if (fi.LastAccessTime < DateTime.Now.AddMonths(-1))
                        {
                            fi.Delete();
                        }
                    }

                }
            }
            catch
            {

            }
        }
    }
}
