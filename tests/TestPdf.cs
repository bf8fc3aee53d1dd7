/*
 * Builds minimal PDF files as ASCII text. It numbers the given objects from 1 and appends the
 * cross-reference table and trailer that let a reader locate each one.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PDFEditor.Tests
{
    /// <summary>Small PDFs written by hand for the tests.</summary>
    static class TestPdf
    {
        public static string Stream(string content)
        {
            // /Length counts characters, which equal bytes because the file is written as ASCII.
            return "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream";
        }

        /// <summary>Writes objects 1, 2, ... with their cross-reference table into a temp file; object 1 is the catalog.</summary>
        public static string Write(string name, params string[] objects)
        {
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                // Byte offset where the object starts. The header is 9 characters, so object 1
                // always sits at offset 9.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // Entry 0 is the head of the free list. Each entry that follows is 20 bytes: a
            // 10-digit offset, a 5-digit generation and the n flag.
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }
    }
}
