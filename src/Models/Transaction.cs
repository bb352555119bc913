/*
 * One voucher entry: debit or credit amount, posting and real dates, cheque and bank details, tax,
 * discount and an indexed voucher number. It links many-to-one to a User, a TranType and a
 * Currency, loaded on reads with children. Its OrderDetails line items cascade with it on every
 * operation.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace SmartAccount.Models
{
    public class Transaction
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int QTY { get; set; }
        public DateTime TranDate { get; set; }
        public DateTime RealTrDate { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        /// <summary>
        /// To and From are plain ints with no foreign key attribute, so no relationship fills or
        /// checks them.
        /// </summary>
        public int To { get; set; }
        public int From { get; set; }
        public string Note { get; set; }
        public string VoucherDetails { get; set; }
        public string CustName { get; set; }
        public string Bank { get; set; }
        public string ChequeNo { get; set; }
        public int DocNo { get; set; }
        /// <summary>
        /// Tax and Discount are whole numbers, while DiscountAmount keeps a decimal money value.
        /// </summary>
        public int Tax { get; set; }
        public int Discount{ get; set; }
        public decimal DiscountAmount { get; set; }
        public int VoucherType { get; set; }
        public int Owner { get; set; }


        /// <summary>
        /// Despite its name, this list holds OrderDetails rows, joined through
        /// OrderDetails.TransactionId.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<OrderDetails> Accounts { get; set; }
        /// <summary>
        /// Creates a non-unique SQLite index on VoucherNo.
        /// </summary>
        [Indexed]
        public int VoucherNo { get; set; }
        [ForeignKey(typeof(User))]
        public int UserId { get; set; }
        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public User User { get; set; }

        [ForeignKey(typeof(TranType))]
        public int TranTypeId { get; set; }
        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public TranType TranType { get; set; }

        [ForeignKey(typeof(Currency))]
        public int CurrencyId { get; set; }
        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public Currency Currency { get; set; }
    }
}
