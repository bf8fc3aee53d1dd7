using System;

namespace PDFEditor.PDFViewer.IO
{
	/// <summary>
	/// Reader proxy whose reads all go through a CachedPDFReader opened on the given file.
	/// </summary>
	public class FileReaderProxy : FileProxyBase, IFileReader, IDisposable
	{
		public FileReaderProxy(string filename)
		{
			// Create internal reader for cached reads
			this.InternalReader = new CachedPDFReader(filename);
		}
	}
}
