// Stand-in for Aspose.Words' PdfSaveOptions and PdfCompliance: the options of a Word to PDF conversion
// (see Document.cs). Only the members the editor's Word to PDF conversion uses.
namespace Aspose.Words.Saving
{
    /// <summary>
    /// The PDF version written, as ten times its number.
    /// </summary>
    public enum PdfCompliance
    {
        Pdf17 = 17
    }

    public class PdfSaveOptions
    {
        /// <summary>
        /// Embeds whole font files instead of the subsets the text uses.
        /// </summary>
        public bool EmbedFullFonts { get; set; }

        public PdfCompliance Compliance { get; set; } = PdfCompliance.Pdf17;

        // Kept only: the conversion writes no form fields, notes or structure tags, and always draws the same way.
        public bool PreserveFormFields { get; set; }
        public bool PrettyFormat { get; set; }
        public bool ExportDocumentStructure { get; set; }
        public bool CreateNoteHyperlinks { get; set; }
        public bool UseHighQualityRendering { get; set; }
    }
}
