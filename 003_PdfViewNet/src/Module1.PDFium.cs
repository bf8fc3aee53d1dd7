using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using PdfViewNet;

/// <summary>
/// The members of Module1 that its C++/CLI build held as native code: the state's constructor, the
/// library's start, opening a document, writing a page image, and the std::string members that the
/// string helpers call. PDFium is not thread-safe, so every member that calls it is Synchronized: they
/// all take the one lock of Module1.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Initialised engines and open documents. FPDF_InitLibrary runs for the first of them (InitLibrary)
    /// and FPDF_DestroyLibrary after the last (ShutdownLibrary).
    /// </summary>
    private static int _libraryUsers;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private unsafe delegate int GetBlockProc(void* param, nuint position, byte* pBuf, nuint size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private unsafe delegate int IsDataAvailProc(_FX_FILEAVAIL* pThis, nuint offset, nuint size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private unsafe delegate void AddSegmentProc(_FX_DOWNLOADHINTS* pThis, nuint offset, nuint size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private unsafe delegate void UnsupportedProc(_UNSUPPORT_INFO* pThis, int nType);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private unsafe delegate int AppAlertProc(_IPDF_JsPlatform* pThis, ushort* msg, ushort* title, int type, int icon);

    // PDFium calls these for as long as a document or the library lives, so they are held here.
    private static readonly unsafe GetBlockProc GetBlockCallback = GetBlock;
    private static readonly unsafe IsDataAvailProc IsDataAvailCallback = (pThis, offset, size) => IsDataAvailable(pThis, (uint)offset, (uint)size) ? 1 : 0;
    private static readonly unsafe AddSegmentProc AddSegmentCallback = (pThis, offset, size) => AddSegment(pThis, (uint)offset, (uint)size);
    private static readonly unsafe UnsupportedProc UnsupportedCallback = (pThis, nType) => { };
    private static readonly unsafe AppAlertProc AppAlertCallback = AppAlert;

    // PDFium keeps the unsupported-feature handler's info for good, so it lives in memory that is
    // never freed, not in an engine's block, which goes with the engine.
    private static readonly unsafe _UNSUPPORT_INFO* UnsupportInfo = (_UNSUPPORT_INFO*)malloc((nuint)sizeof(_UNSUPPORT_INFO));

    /// <summary>
    /// The block comes from malloc: every member starts at zero, the file name at +40 as an empty
    /// string, and the zoom at 100 %.
    /// </summary>
    internal static unsafe PDFiumV1* ConstructPdfium(PDFiumV1* s)
    {
        *s = default(PDFiumV1);
        TidyString((StdString*)((nuint)s + 40U), false, 0U);
        s->_zoom = 100;
        return s;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static unsafe void InitLibrary(PDFiumV1* s)
    {
        if (_libraryUsers++ == 0)
        {
            FPDF_InitLibrary();
        }
        UnsupportInfo->version = 1;
        UnsupportInfo->FSDK_UnSupport_Handler = Marshal.GetFunctionPointerForDelegate(UnsupportedCallback);
        FSDK_SetUnSpObjProcessHandler(UnsupportInfo);
    }

    /// <summary>
    /// Opens the file: it is read whole into memory, and PDFium reads it from there. False when it can't
    /// be read or loaded. From here on the document holds the library, so CloseDocument must follow
    /// either way.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LoadDocument(PDFiumV1* s, StdString* fileName)
    {
        _libraryUsers++;
        StdString* _Name = (StdString*)((nuint)s + 40U);
        AssignOperator(_Name, fileName);
        sbyte* _Mode = stackalloc sbyte[] { (sbyte)'r', (sbyte)'b', 0 };
        _iobuf* _File = fopen(StringData(_Name), _Mode);
        if (_File == null)
        {
            return false;
        }
        // SEEK_END, then SEEK_SET.
        fseek(_File, 0, 2);
        nint _Length = ftell(_File);
        fseek(_File, 0, 0);
        sbyte* _Buffer = _Length > 0 ? (sbyte*)malloc((nuint)_Length) : null;
        bool _Read = _Buffer != null && fread(_Buffer, 1, (nuint)_Length, _File) == (nuint)_Length;
        fclose(_File);
        CreateBlockLoader(&s->_loader, _Buffer, (uint)_Length);
        if (!_Read)
        {
            return false;
        }

        s->_fileAccess.m_FileLen = (nuint)_Length;
        s->_fileAccess.m_GetBlock = Marshal.GetFunctionPointerForDelegate(GetBlockCallback);
        s->_fileAccess.m_Param = &s->_loader;
        s->_fileAvail.version = 1;
        s->_fileAvail.IsDataAvail = Marshal.GetFunctionPointerForDelegate(IsDataAvailCallback);
        s->_hints.version = 1;
        s->_hints.AddSegment = Marshal.GetFunctionPointerForDelegate(AddSegmentCallback);
        s->m_pPDFAvail = FPDFAvail_Create(&s->_fileAvail, &s->_fileAccess);
        FPDFAvail_IsDocAvail(s->m_pPDFAvail, &s->_hints);
        // A linearized file (1) is loaded through the availability object.
        if (FPDFAvail_IsLinearized(s->m_pPDFAvail) == 1)
        {
            s->m_pDocument = FPDFAvail_GetDocument(s->m_pPDFAvail, null);
        }
        else
        {
            s->m_pDocument = FPDF_LoadCustomDocument(&s->_fileAccess, null);
        }
        if (s->m_pDocument == null)
        {
            return false;
        }
        FPDFAvail_IsFormAvail(s->m_pPDFAvail, &s->_hints);

        // Form filling: version 1 info with no callbacks, and a JavaScript platform that only alerts.
        // The info must outlive the form handle; CloseDocument frees it.
        _FPDF_FORMFILLINFO* _Info = (_FPDF_FORMFILLINFO*)malloc((nuint)(sizeof(_FPDF_FORMFILLINFO) + sizeof(_IPDF_JsPlatform)));
        _IPDF_JsPlatform* _JsPlatform = (_IPDF_JsPlatform*)(_Info + 1);
        *_Info = default(_FPDF_FORMFILLINFO);
        *_JsPlatform = default(_IPDF_JsPlatform);
        _JsPlatform->version = 2;
        _JsPlatform->app_alert = Marshal.GetFunctionPointerForDelegate(AppAlertCallback);
        _Info->version = 1;
        _Info->m_pJsPlatform = _JsPlatform;
        s->m_formfillinfo = _Info;
        s->m_pFormHandle = FPDFDOC_InitFormFillEnvironment(s->m_pDocument, _Info);
        FPDF_SetFormFieldHighlightColor(s->m_pFormHandle, 0, 0xFFE4DDU);
        FPDF_SetFormFieldHighlightAlpha(s->m_pFormHandle, 100);

        s->_count = FPDF_GetPageCount(s->m_pDocument);
        for (int i = 0; i < s->_count; i++)
        {
            FPDFAvail_IsPageAvail(s->m_pPDFAvail, i, &s->_hints);
        }
        FORM_DoDocumentJSAction(s->m_pFormHandle);
        FORM_DoDocumentOpenAction(s->m_pFormHandle);
        return true;
    }

    /// <summary>
    /// FPDF_FILEACCESS.m_GetBlock: copies size bytes from position of the file in memory; 0 past its end.
    /// </summary>
    private static unsafe int GetBlock(void* param, nuint position, byte* pBuf, nuint size)
    {
        BlockLoader* _Loader = (BlockLoader*)param;
        if (position + size < position || position + size > (nuint)_Loader->m_Len)
        {
            return 0;
        }
        memmove(pBuf, _Loader->m_pBuf + position, size);
        return 1;
    }

    /// <summary>
    /// Writes one rendered page (BGRx, stride bytes a row) to "name.index.ppm" as a binary PPM.
    /// </summary>
    internal static unsafe void WritePageImage(PDFiumV1* s, sbyte* name, int index, void* buffer, int stride, int width, int height)
    {
        byte[] _Header = Encoding.ASCII.GetBytes("P6\n" + width + " " + height + "\n255\n");
        byte[] _Rgb = new byte[width * height * 3];
        for (int y = 0; y < height; y++)
        {
            byte* _Row = (byte*)buffer + y * stride;
            for (int x = 0; x < width; x++)
            {
                int _At = (y * width + x) * 3;
                _Rgb[_At] = _Row[x * 4 + 2];
                _Rgb[_At + 1] = _Row[x * 4 + 1];
                _Rgb[_At + 2] = _Row[x * 4];
            }
        }
        using (FileStream _File = File.Create(Marshal.PtrToStringAnsi((IntPtr)name) + "." + index + ".ppm"))
        {
            _File.Write(_Header, 0, _Header.Length);
            _File.Write(_Rgb, 0, _Rgb.Length);
        }
    }

    private static unsafe sbyte* StringData(StdString* s)
    {
        return 15 < s->_Myres ? s->_Bx._Ptr : (sbyte*)s;
    }

    /// <summary>
    /// std::string::_Tidy: a string built on the heap moves its first newSize chars inline and frees
    /// the heap buffer; the string then holds newSize (at most 15) chars inline.
    /// </summary>
    internal static unsafe void TidyString(StdString* s, bool built, uint newSize)
    {
        if (built && 15 < s->_Myres)
        {
            sbyte* _Ptr = s->_Bx._Ptr;
            CopyChars((sbyte*)s, _Ptr, newSize);
            delete(_Ptr);
        }
        s->_Myres = 15U;
        s->_Mysize = newSize;
        ((sbyte*)s)[newSize] = 0;
    }

    /// <summary>
    /// std::string::assign(right, pos, count): the chars of right from pos, count at most.
    /// </summary>
    internal static unsafe StdString* Assign(StdString* s, StdString* right, uint pos, uint count)
    {
        return Assign(s, StringData(right) + pos, Math.Min(count, right->_Mysize - pos));
    }

    /// <summary>
    /// std::string::assign(ptr, count). The text may lie inside the string itself: it then fits, and
    /// memmove copies it in place.
    /// </summary>
    internal static unsafe StdString* Assign(StdString* s, sbyte* ptr, uint count)
    {
        if (s->_Myres < count)
        {
            sbyte* _New = (sbyte*)@new((count | 15U) + 1U);
            TidyString(s, true, 0U);
            s->_Bx._Ptr = _New;
            s->_Myres = count | 15U;
        }
        CopyChars(StringData(s), ptr, count);
        s->_Mysize = count;
        StringData(s)[count] = 0;
        return s;
    }
}
