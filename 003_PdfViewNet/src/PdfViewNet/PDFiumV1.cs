using System;
using System.Runtime.InteropServices;

namespace PdfViewNet
{
    /// <summary>
    /// The native state of one engine or one open file: 232 bytes of unmanaged memory that EngineV1 and
    /// FileManager allocate and Module1 works on. Module1 also reaches two members by offset: the int at
    /// +24 (the page ConvertAllPages is on) and the file name at +40.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 232)]
    internal unsafe struct PDFiumV1
    {
        [FieldOffset(0)] internal void* m_pDocument;
        [FieldOffset(8)] internal void* m_pFormHandle;
        [FieldOffset(16)] internal void* m_pPDFAvail;
        [FieldOffset(28)] internal int _count;
        [FieldOffset(32)] internal void* m_pPDFPage;
        [FieldOffset(64)] internal _FPDF_FORMFILLINFO* m_formfillinfo;
        [FieldOffset(72)] internal void* _bgraBuffer;
        [FieldOffset(80)] internal void* _textPage;
        [FieldOffset(88)] internal int _index;
        [FieldOffset(92)] internal int _width;
        [FieldOffset(96)] internal int _height;
        [FieldOffset(100)] internal int _bitmapScaledWidth;
        [FieldOffset(104)] internal int _bitmapScaledHeight;
        [FieldOffset(108)] internal int _zoom;
        [FieldOffset(112)] internal int _viewer_page;
        [FieldOffset(116)] internal int _bufferWrited;
        [FieldOffset(120)] internal byte formsSupport;
        // What PDFium reads the open file through: PDFium keeps pointers to it, so it lives here, in
        // unmanaged memory.
        [FieldOffset(128)] internal BlockLoader _loader;
        [FieldOffset(144)] internal FPDF_FILEACCESS _fileAccess;
        [FieldOffset(168)] internal _FX_FILEAVAIL _fileAvail;
        [FieldOffset(184)] internal _FX_DOWNLOADHINTS _hints;

        internal int PageCount => _count;

        internal bool IsLoaded => _viewer_page != 0;

        internal bool IsInitialized => m_pDocument != null;

        /// <summary>The zoom in percent that RenderPage scales the page's points by.</summary>
        internal int RenderResolution { set => _zoom = value; }

        internal bool FillForm { set => formsSupport = (byte)(value ? 1 : 0); }

        /// <summary>The loaded page's size in points.</summary>
        internal int CurrentPageWidth => _width;

        internal int CurrentPageHeight => _height;
    }
}

/// <summary>The std::string that Module1's string helpers work on: 15 chars inline, more on the heap.</summary>
[StructLayout(LayoutKind.Explicit, Size = 24)]
internal unsafe struct StdString
{
    [FieldOffset(0)] internal _Bxty _Bx;
    [FieldOffset(16)] internal uint _Mysize;
    [FieldOffset(20)] internal uint _Myres;

    [StructLayout(LayoutKind.Explicit, Size = 16)]
    internal struct _Bxty
    {
        [FieldOffset(0)] internal sbyte* _Ptr;
    }
}

/// <summary>The whole file in memory, which PDFium reads through FPDF_FILEACCESS.</summary>
internal unsafe struct BlockLoader
{
    internal sbyte* m_pBuf;
    internal int m_Len;
}

// The PDFium structures Module1 hands over (fpdfview.h, fpdf_dataavail.h, fpdf_formfill.h, fpdf_ext.h),
// with the members that are set here; C's unsigned long and size_t are 8 bytes on 64-bit Linux.
internal unsafe struct FPDF_FILEACCESS
{
    internal nuint m_FileLen;
    internal IntPtr m_GetBlock;
    internal void* m_Param;
}

internal struct _FX_FILEAVAIL
{
    internal int version;
    internal IntPtr IsDataAvail;
}

internal struct _FX_DOWNLOADHINTS
{
    internal int version;
    internal IntPtr AddSegment;
}

internal struct _UNSUPPORT_INFO
{
    internal int version;
    internal IntPtr FSDK_UnSupport_Handler;
}

[StructLayout(LayoutKind.Explicit, Size = 104)]
internal struct _IPDF_JsPlatform
{
    [FieldOffset(0)] internal int version;
    [FieldOffset(8)] internal IntPtr app_alert;
}

[StructLayout(LayoutKind.Explicit, Size = 280)]
internal unsafe struct _FPDF_FORMFILLINFO
{
    [FieldOffset(0)] internal int version;
    [FieldOffset(128)] internal _IPDF_JsPlatform* m_pJsPlatform;
}
