/*
 * Builds a fixed-size dialog from a PdfDocProperties value: each label/value pair becomes a row of
 * two auto-sized labels, and a single OK button closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PDFEditor
{
    /// <summary>
    /// Shows the name, size, page count, page size and author of a document.
    /// </summary>
    public class FrmDocumentProperties : Form
    {
        public FrmDocumentProperties(PdfDocProperties properties)
        {
            // The file size uses the current culture's digit grouping, so 1234567 shows as
            // "1,234,567 bytes" where the group separator is a comma.
            string[,] rows =
            {
                { "File name:", properties.Name },
                { "File size:", string.Format("{0:n0} bytes", properties.Size) },
                { "Pages:", properties.PagesCount.ToString() },
                { "Page size:", string.Format("{0} x {1}", properties.PageWidth, properties.PageHeight) },
                { "Author:", properties.Author },
            };
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                // Rows are 25 pixels apart from y = 13, so the fifth row sits at 113, above the OK
                // button at 140; values start at x = 90.
                Controls.Add(new Label { Name = "lblLabel" + i, Text = rows[i, 0], Location = new Point(13, 13 + 25 * i), AutoSize = true });
                Controls.Add(new Label { Name = "lblValue" + i, Text = rows[i, 1], Location = new Point(90, 13 + 25 * i), AutoSize = true });
            }
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(295, 140) };
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            // OK is also the cancel button, so Escape closes the dialog too, and it still returns
            // OK.
            CancelButton = btnOK;
            ClientSize = new Size(384, 175);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Document Properties";
        }
    }
}
