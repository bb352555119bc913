/*
 * Holds one imported spreadsheet row: date, phone, amounts, description and any error text, plus
 * the matched account id and a saved flag.
 */
using SmartAccount._Calc;

namespace SmartAccount.Models
{
     public class ExcelData : ViewModelBase
       {
        
        private bool isSaved;
        

        public string Date { get; set; }
        public string Phone { get; set; }
        public int UserId { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public string Description { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Only this property raises a change notification when set.
        /// </summary>
        public bool IsSaved { get => isSaved; set => SetProperty(ref isSaved, value); }

      

       }
}
