using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;

namespace SmartAccount.Droid
{
    /// <summary>
    /// Writes "date - By Smart Accountant Page N of" on each page, then fills in the page total
    /// once the document closes.
    /// </summary>
    public class Footer : PdfPageEventHelper
    {
        // This is the contentbyte object of the writer
        PdfContentByte cb;

        // we will put the final number of pages in a template
        List<PdfTemplate> templates;

        public Footer()
        {
             templates = new List<PdfTemplate>();
        }
        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);
            // Draws beneath the page content, so the footer never covers the report body.
            cb = writer.DirectContentUnder;
            // Each page keeps an empty 50x50 template that receives the total only when the
            // document closes.
            PdfTemplate template = cb.CreateTemplate(50, 50);
            templates.Add(template);
            int pageNumber = writer.CurrentPageNumber;
            string text = DateTime.Now.ToString(App.RepTFormat)+ "      - By Smart Accountant               Page " + pageNumber.ToString()+" of ";
            BaseFont  baseFont = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);

            float len = baseFont.GetWidthPoint(text, 10);

            cb.BeginText();
            cb.SetFontAndSize(baseFont, 10);
            cb.SetTextMatrix(50, document.PageSize.GetBottom(50));
            cb.ShowText(text);
            cb.EndText();
            // The text starts at x 50 and is len wide, so the template with the total starts where
            // the text ends ("... Page 2 of 3"), at x 50 + len.
            cb.AddTemplate(template, 50 + len, document.PageSize.GetBottom(50));
        }

        public override void OnCloseDocument(PdfWriter writer, Document document)
        {
            base.OnCloseDocument(writer, document);
            BaseFont baseFont = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
            
            // Every page gets the same total.
            foreach (PdfTemplate item in templates)
            {
                item.BeginText();
                item.SetFontAndSize(baseFont, 10);
                item.SetTextMatrix(0, 0);
                // At close the writer's page number is one past the last page. After 3 pages it
                // reads 4, so "3" is printed.
                item.ShowText(((writer.PageNumber -1)).ToString());
                item.EndText();
            }
        }
       
        
     }
}
