/*
 * Holds a PDF document's name, size, page count, page dimensions and author as public fields.
 */
namespace PDFEditor
{
    public class PdfDocProperties
    {
        public string Name;
        public int Size;
        public int PagesCount;
        public int PageWidth;
        public int PageHeight;
        public string Author;
    }//end class

}//end ns
