/*
 * Runs the mailer on a PDF whose name holds a space and an accent, with the outbox file passed
 * under MAPI32_OUTBOX, and reads back the one line recorded for the attachment.
 */
using System.IO;
using Xunit;

namespace PDFEditor.Tests
{
    public class MailerTests
    {
        [Fact]
        public void MailerAttachesItsOneArgumentThroughSimpleMapi()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "café report.pdf");
            File.WriteAllText(pdf, "%PDF-1.4");
            string outbox = Path.Combine(dir, "outbox.txt");

            // Quoted so the space keeps the path one argument.
            Assert.Equal(0, Bin.Run("PDFMailer.exe", "\"" + pdf + "\"", "MAPI32_OUTBOX", outbox));
            Assert.Equal(new[] { "flags=9\tpath=" + pdf + "\tname=café report.pdf" }, File.ReadAllLines(outbox));

            // With no argument the run still returns 0 and the outbox keeps its one line.
            Assert.Equal(0, Bin.Run("PDFMailer.exe", "", "MAPI32_OUTBOX", outbox));
            Assert.Single(File.ReadAllLines(outbox));
        }
    }
}
