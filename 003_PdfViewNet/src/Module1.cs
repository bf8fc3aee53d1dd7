using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using PdfViewNet;
using std;

internal partial class Module1
{
    /// <summary>
    /// Win32 pointer-encoding pair: a pointer run through EncodePointer gives back its original
    /// value only when DecodePointer is called on it in the same process.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint="DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    unsafe public static extern void* DecodePointer(void* Ptr);

    [DllImport("KERNEL32.dll", EntryPoint="EncodePointer")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    unsafe public static extern void* EncodePointer(void* Ptr);

    /// <summary>
    /// ThisCall passes p0 as the object being constructed, and the call returns that same pointer.
    /// </summary>
    [DllImport("libc", EntryPoint="??0id@locale@std@@QAE@I@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.locale.id* ConstructLocaleId(std.locale.id* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe StdString* ConstructString(StdString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StringAt(StdString* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ResizeString(StdString* p0, uint p1);

    /// <summary>
    /// Standard Win32 conversion from UTF-16 to a multibyte code page: p3 of -1 means the source is
    /// zero-terminated, and p5 of 0 makes the call return the byte count it needs without writing
    /// to p4.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint="WideCharToMultiByte", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    /// <summary>
    /// This operator new is bound to malloc, so it returns null on failure instead of throwing; the
    /// allocate helpers below test for null and call ThrowBadAlloc themselves.
    /// </summary>
    [DllImport("libc", EntryPoint="malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(nuint p0);

    /// <summary>
    /// MallocBase and FreeBase form a pair, used by the char_buffer helpers; a block from one must
    /// go back through the other.
    /// </summary>
    [DllImport("libc", EntryPoint="\x3f$malloc_base@@YAPAXI@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* MallocBase(uint p0);

    [DllImport("libc", EntryPoint="\x3f$free_base@@YAXPAX@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeBase(void* p0);

    [DllImport("libc", EntryPoint="free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    [DllImport("libc", EntryPoint="\x3f_Xbad_alloc@std@@YAXXZ", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ThrowBadAlloc();

    [DllImport("libc", EntryPoint="\x3f_Xlength_error@std@@YAXPBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ThrowLengthError(sbyte* p0);

    /// <summary>
    /// Returns nonzero on success and writes the page's unzoomed width and height, in PDF points,
    /// through p2 and p3; GetPageSize passes this result on.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDF_GetPageSizeByIndex(void* p0, int p1, double* p2, double* p3);

    [DllImport("libc", EntryPoint="fread", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe nuint fread(void* p0, nuint p1, nuint p2, _iobuf* p3);

    [DllImport("libc", EntryPoint="malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* malloc(nuint p0);

    [DllImport("libc", EntryPoint="ftell", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe nint ftell(_iobuf* p0);

    [DllImport("libc", EntryPoint="fseek", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fseek(_iobuf* p0, nint p1, int p2);

    [DllImport("libc", EntryPoint="fclose", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int fclose(_iobuf* p0);

    [DllImport("libc", EntryPoint="fwrite", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe nuint fwrite(void* p0, nuint p1, nuint p2, _iobuf* p3);

    [DllImport("libc", EntryPoint="fopen", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _iobuf* fopen(sbyte* p0, sbyte* p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDF_ClosePage(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDFText_ClosePage(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FORM_OnBeforeClosePage(void* p0, void* p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDFBitmap_Destroy(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDFBitmap_GetBuffer(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDFBitmap_GetStride(void* p0);

    /// <summary>
    /// Draws form-field appearances onto an existing bitmap; the arguments after the page are start
    /// x, start y, width, height, rotation and flags, in the same order as FPDF_RenderPageBitmap.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDF_FFLDraw(void* p0, void* p1, void* p2, int p3, int p4, int p5, int p6, int p7, int p8);

    /// <summary>
    /// Draws the page into the bitmap over whatever the bitmap already holds, which is why
    /// RenderPage fills the bitmap first.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDF_RenderPageBitmap(void* p0, void* p1, int p2, int p3, int p4, int p5, int p6, int p7);

    /// <summary>
    /// p5 is the fill colour as a 32-bit ARGB value.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDFBitmap_FillRect(void* p0, int p1, int p2, int p3, int p4, nuint p5);

    /// <summary>
    /// A zero third argument creates the bitmap without an alpha channel, at 4 bytes per pixel.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDFBitmap_Create(int p0, int p1, int p2);

    /// <summary>
    /// RenderPage passes 0 and UnloadPage passes 1, so these two calls bracket the time a page is
    /// open.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FORM_DoPageAAction(void* p0, void* p1, int p2);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FORM_OnAfterLoadPage(void* p0, void* p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDFText_LoadPage(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double FPDF_GetPageHeight(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double FPDF_GetPageWidth(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDF_LoadPage(void* p0, int p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDFAvail_Destroy(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDF_CloseDocument(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDFDOC_ExitFormFillEnvironment(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FORM_DoDocumentAAction(void* p0, int p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FORM_DoDocumentOpenAction(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FORM_DoDocumentJSAction(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDF_GetPageCount(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDFAvail_IsPageAvail(void* p0, int p1, _FX_DOWNLOADHINTS* p2);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDFAvail_GetFirstPageNum(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDF_SetFormFieldHighlightAlpha(void* p0, byte p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FPDF_SetFormFieldHighlightColor(void* p0, int p1, nuint p2);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDFDOC_InitFormFillEnvironment(void* p0, _FPDF_FORMFILLINFO* p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDFAvail_IsFormAvail(void* p0, _FX_DOWNLOADHINTS* p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe nuint FPDF_GetDocPermissions(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDFAvail_GetDocument(void* p0, sbyte* p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDF_LoadCustomDocument(FPDF_FILEACCESS* p0, sbyte* p1);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDFAvail_IsLinearized(void* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FPDFAvail_IsDocAvail(void* p0, _FX_DOWNLOADHINTS* p1);

    /// <summary>
    /// Builds the availability object from a file-availability block and a file-access block;
    /// IsDataAvailable and AddSegment below have the callback shapes used for those blocks.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* FPDFAvail_Create(_FX_FILEAVAIL* p0, FPDF_FILEACCESS* p1);

    /// <summary>
    /// FPDF_DestroyLibrary undoes FPDF_InitLibrary; ShutdownLibrary calls it only when the last
    /// user lets go.
    /// </summary>
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void FPDF_DestroyLibrary();

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FSDK_SetUnSpObjProcessHandler(_UNSUPPORT_INFO* p0);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void FPDF_InitLibrary();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return:MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool CheckFile(sbyte* p0);

    [DllImport("libc", EntryPoint="\x3f_Xout_of_range@std@@YAXPBD@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ThrowOutOfRange(sbyte* p0);

    [DllImport("libc", EntryPoint="\x3f_Ugetptr@?$allocator@D@std@@QAEPADH@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetAllocatorPointer(int p0);

    [DllImport("libc", EntryPoint="\x3f_Uptr@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAADI@Z", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* GetStringPointer(int p0);

    /// <summary>
    /// __CxxRegisterExceptionObject and __CxxUnregisterExceptionObject form a pair around handling
    /// a caught C++ exception; __CxxQueryExceptionSize gives the size of the buffer the register
    /// call needs.
    /// </summary>
    [DllImport("libc", EntryPoint="__CxxUnregisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("libc", EntryPoint="__CxxQueryExceptionSize", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("libc", EntryPoint="__CxxDetectRethrow", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("libc", EntryPoint="__CxxRegisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("libc", EntryPoint="__CxxExceptionFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("libc", EntryPoint="\x3f$ExceptionSafeFetchAssign@Vexception@std@@@fixup_copyCtr@@YAPAU12@QBU12@00@Z", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe exception* ExceptionSafeFetchAssign(exception* p0, exception* p1);

    /// <summary>
    /// Raises a C++ exception from the thrown object p0 and its throw-info p1; it does not return.
    /// </summary>
    [DllImport("libc", EntryPoint="_CxxThrowException", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("libc", EntryPoint="__ExceptionPtrCopy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    [DllImport("libc", EntryPoint="\x3f??1exception@std@@UAE@XZ", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyException(exception* p0);

    [DllImport("libc", EntryPoint="free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);

    /// <summary>
    /// memmove, unlike memcpy, allows the source and destination to overlap, so CopyChars can move
    /// characters within a single string buffer.
    /// </summary>
    [DllImport("libc", EntryPoint="memmove", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, nuint p2);

    /// <summary>
    /// Computes the square root of x squared plus y squared without overflowing on the intermediate
    /// squares.
    /// </summary>
    [DllImport("libc", EntryPoint="_hypot", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double _hypot(double p0, double p1);

    [DllImport("libc", EntryPoint="__iob_func", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _iobuf* __iob_func();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("libc", EntryPoint="_amsg_exit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// p0 is the delay in milliseconds.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint="Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// Runs the C runtime's exit-time cleanup without ending the process.
    /// </summary>
    [DllImport("libc", EntryPoint="_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("libc", EntryPoint="__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("libc", EntryPoint="terminate", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    // Global functions
    internal static unsafe void* DeletePdfium(PDFiumV1* s, uint flags)
    {
        // The StdString at byte offset 40 of PDFiumV1 is the output-name string that
        // ConvertAllPages passes to WritePage; it is released before the block itself can be
        // freed.
        DestroyString((StdString*)((nuint)s + 40U));
        // Bit 0 of flags chooses between destruction only (clear) and destruction followed by
        // freeing the block (set); when the block has been freed, the pointer returned must not be
        // used.
        if ((flags & 1U) != 0U)
        {
            delete(s);
        }
        return s;
    }

    internal static unsafe void DestructPdfium(PDFiumV1* s)
    {
        // Same cleanup as DeletePdfium, but the PDFiumV1 block stays allocated.
        DestroyString((StdString*)((nuint)s + 40U));
    }

    /// <summary>
    /// Stores a MallocBase block of _size bytes in the buffer's first pointer slot; the bytes are
    /// not initialised, and the buffer owns the block until it is released or destroyed.
    /// </summary>
    internal static unsafe msclr.interop.details.char_buffer* CreateCharBuffer(msclr.interop.details.char_buffer* s, uint _size)
    {
        *(sbyte**)s = (sbyte*)MallocBase(_size);
        return s;
    }

    internal static unsafe void DestroyCharBuffer(msclr.interop.details.char_buffer* s)
    {
        // Frees whatever is in the slot; after ReleaseCharBuffer that is null.
        FreeBase(*(sbyte**)s);
    }

    internal static unsafe sbyte* GetCharBuffer(msclr.interop.details.char_buffer* s)
    {
        return *(sbyte**)s;
    }

    internal static unsafe sbyte* ReleaseCharBuffer(msclr.interop.details.char_buffer* s)
    {
        // Hands ownership of the block to the caller and nulls the slot, so a later
        // DestroyCharBuffer does not free memory the caller now holds.
        sbyte* _Buffer = *(sbyte**)s;
        *(sbyte**)s = null;
        return _Buffer;
    }

    internal static double hypot(double _X, double _Y)
    {
        // For example, hypot(3, 4) gives 5.
        return _hypot(_X, _Y);
    }

    [SpecialName]
    internal static unsafe exception_ptr* AssignExceptionPtr(exception_ptr* s, exception_ptr* _Rhs)
    {
        // The runtime copies the exception reference; returning s allows the assignments to be
        // chained.
        __ExceptionPtrCopy(s, _Rhs);
        return s;
    }

    internal static unsafe void* @new(uint __unnamed000, void* _Where)
    {
        // Placement form: nothing is allocated, and the object is built at _Where.
        return _Where;
    }

    internal static unsafe void delete(void* A_0, void* A_1)
    {
    }

    /// <summary>
    /// Counts bytes up to the first zero and excludes that zero; _First must not be null, because
    /// it is dereferenced at once.
    /// </summary>
    internal static unsafe uint StringLength(sbyte* _First)
    {
        sbyte* _Ptr;
        uint _Diff;
        // Empty string: the first byte is already zero, so the length is 0 and no scan runs.
        if (*_First == 0)
        {
            _Diff = 0;
        }
        else
        {
            _Ptr = _First;
            do
            {
                _Ptr++;
            }
            while (*_Ptr != 0);
            // For "abc", _Ptr stops on the zero at offset 3, so the difference is 3.
            _Diff = (uint)(_Ptr - _First);
        }
        return _Diff;
    }

    internal static unsafe sbyte* CopyChars(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        sbyte* _Result;
        // A zero count returns the destination at once, without calling memmove.
        if (_Count == 0U)
        {
            _Result = _First1;
        }
        else
        {
            _Result = (sbyte*)memmove(_First1, _First2, _Count);
        }
        return _Result;
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe void AdoptProxy(_Iterator_base12* s, _Container_base12* _Parent)
    {
        // A null parent leaves the iterator unchanged; otherwise the container's first word, its
        // proxy pointer, is copied into the iterator's first word.
        if (_Parent != null)
        {
            *(int*)s = *(int*)_Parent;
        }
    }

    [SpecialName]
    internal static unsafe StdBase* CopyBase(StdBase* s, StdBase* A_0)
    {
        // The base has no state, so the copy writes nothing and returns s.
        return s;
    }

    internal static unsafe void DestroyRuntimeError(runtime_error* s)
    {
        // Destroys through the std::exception destructor by casting s to its base.
        // DestroySystemErrorBase, DestroySystemError and DestroyFailure below do the same.
        DestroyException((exception*)s);
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CategoryEquals(error_category* s, error_category* _Right)
    {
        // Categories are equal only if they are the same object; two categories of the same kind
        // at different addresses are not equal.
        return s == _Right;
    }

    internal static unsafe int CodeValue(error_code* s)
    {
        return s->_Myval;
    }

    internal static unsafe error_category* CodeCategory(error_code* s)
    {
        return s->_Mycat;
    }

    internal static unsafe error_condition* ConstructCondition(error_condition* s, int _Val, error_category* _Cat)
    {
        s->_Myval = _Val;
        s->_Mycat = _Cat;
        return s;
    }

    internal static unsafe int ConditionValue(error_condition* s)
    {
        return s->_Myval;
    }

    internal static unsafe error_category* ConditionCategory(error_condition* s)
    {
        return s->_Mycat;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ConditionEquals(error_condition* s, error_condition* _Right)
    {
        // Both the category (by address) and the value must match. For example, {2, cat} equals
        // {2, cat}, but {2, cat} does not equal {3, cat}.
        return s->_Mycat == _Right->_Mycat && s->_Myval == _Right->_Myval;
    }

    /// <summary>
    /// Builds the condition in the caller's storage t with this category; for example, _Errval 2
    /// gives t = {2, s}, and t is returned.
    /// </summary>
    internal static unsafe error_condition* DefaultErrorCondition(error_category* s, error_condition* t, int _Errval)
    {
        t->_Myval = _Errval;
        t->_Mycat = s;
        return t;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CategoryEquivalent(error_category* s, error_code* _Code, int _Errval)
    {
        // True only when the code belongs to this exact category object and its value equals
        // _Errval; code {5, s} with _Errval 5 gives true, and code {5, other} gives false.
        return s == _Code->_Mycat && _Code->_Myval == _Errval;
    }

    internal static unsafe void DestroySystemErrorBase(_System_error* s)
    {
        DestroyException((exception*)s);
    }

    internal static unsafe void DestroySystemError(system_error* s)
    {
        DestroyException((exception*)s);
    }

    internal static unsafe void DestroyFailure(ios_base.failure* s)
    {
        DestroyException((exception*)s);
    }

    internal static unsafe BlockLoader* CreateBlockLoader(BlockLoader* s, sbyte* pBuf, uint len)
    {
        // Keeps the pointer without copying it, so the buffer must outlive the loader; in PDFiumV1
        // that buffer is _loader.m_pBuf, which CloseDocument frees.
        s->m_pBuf = pBuf;
        s->m_Len = (int)len;
        return s;
    }

    /// <summary>
    /// Synchronized locks the Module1 type, so the decrement and the zero test cannot interleave
    /// with another engine's call of this method or of any other Synchronized method here.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static unsafe void ShutdownLibrary(PDFiumV1* s)
    {
        // The library goes only with its last user (see _libraryUsers), so one engine's shutdown
        // leaves the documents that others opened working.
        if (--_libraryUsers == 0)
            FPDF_DestroyLibrary();
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static unsafe void CloseDocument(PDFiumV1* s)
    {
        // The document-level action runs first, while the form handle is still valid.
        FORM_DoDocumentAAction(s->m_pFormHandle, 16);
        // The form environment belongs to the document, so it is exited before FPDF_CloseDocument.
        FPDFDOC_ExitFormFillEnvironment(s->m_pFormHandle);
        // The form-fill info block must stay valid until the form environment is torn down, so it
        // is freed only now.
        free(s->m_formfillinfo);
        // Both the document and the availability object read from the _loader buffer, so they are
        // closed before that buffer is freed.
        FPDF_CloseDocument(s->m_pDocument);
        FPDFAvail_Destroy(s->m_pPDFAvail);
        // The file that LoadDocument read into memory is no longer read.
        free(s->_loader.m_pBuf);
        // The open document kept the library up (see LoadDocument); its hold goes with it.
        ShutdownLibrary(s);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LoadPage(PDFiumV1* s, int pageNumber)
    {
        // Any previously loaded page is not closed here; UnloadPage must run first, or that page's
        // handle is overwritten and lost.
        void* _PdfPage = FPDF_LoadPage(s->m_pDocument, pageNumber);
        s->m_pPDFPage = _PdfPage;
        // On failure, m_pPDFPage is already null and the page is marked as not shown; the false
        // result makes ConvertAllPages skip rendering, writing and unloading for this index.
        if (_PdfPage == null)
        {
            s->_viewer_page = 0;
            return false;
        }
        s->_index = pageNumber;
        // The bitmap, the text page and the scaled size are cleared, so GetPageBitmap returns null
        // until RenderPage has run for this page.
        s->_bgraBuffer = null;
        s->_textPage = null;
        // The size is truncated to whole points; for example, a width of 612.5 is stored as 612.
        s->_width = (int)FPDF_GetPageWidth(_PdfPage);
        s->_height = (int)FPDF_GetPageHeight(s->m_pPDFPage);
        s->_bitmapScaledWidth = 0;
        s->_bitmapScaledHeight = 0;
        s->_viewer_page = 1;
        return true;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static unsafe void RenderPage(PDFiumV1* s)
    {
        // _zoom is a percentage; 150 gives a factor of 1.5.
        double _ZoomFactor = s->_zoom / 100.0;
        // The text page made here is closed in UnloadPage.
        s->_textPage = FPDFText_LoadPage(s->m_pPDFPage);
        FORM_OnAfterLoadPage(s->m_pPDFPage, s->m_pFormHandle);
        FORM_DoPageAAction(s->m_pPDFPage, s->m_pFormHandle, 0);
        // The size is taken again from pdfium rather than from _width, so fractional points count
        // before truncation: 612.5 × 1.5 = 918.75 gives 918, and 792 × 1.5 gives 1188.
        s->_bitmapScaledWidth = (int)(FPDF_GetPageWidth(s->m_pPDFPage) * _ZoomFactor);
        s->_bitmapScaledHeight = (int)(FPDF_GetPageHeight(s->m_pPDFPage) * _ZoomFactor);
        s->_bgraBuffer = FPDFBitmap_Create(s->_bitmapScaledWidth, s->_bitmapScaledHeight, 0);
        // uint.MaxValue sets every channel to 255, which is opaque white; the fill gives the page
        // a background, because rendering draws over the bitmap's existing contents.
        FPDFBitmap_FillRect(s->_bgraBuffer, 0, 0, s->_bitmapScaledWidth, s->_bitmapScaledHeight, uint.MaxValue);
        FPDF_RenderPageBitmap(s->_bgraBuffer, s->m_pPDFPage, 0, 0, s->_bitmapScaledWidth, s->_bitmapScaledHeight, 0, 0);
        if (s->formsSupport != 0)
        {
            // Form fields are drawn after the page, so they appear on top of it.
            FPDF_FFLDraw(s->m_pFormHandle, s->_bgraBuffer, s->m_pPDFPage, 0, 0, s->_bitmapScaledWidth, s->_bitmapScaledHeight, 0, 0);
        }
        s->_bufferWrited = 1;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static unsafe void WritePage(PDFiumV1* s, StdString* name)
    {
        sbyte* _Name;
        int _Stride = FPDFBitmap_GetStride(s->_bgraBuffer);
        void* _Buffer = FPDFBitmap_GetBuffer(s->_bgraBuffer);
        // Capacities above 15 keep the characters on the heap behind _Bx._Ptr; otherwise they sit
        // inline at the start of the string.
        if (15 < name->_Myres)
        {
            _Name = name->_Bx._Ptr;
        }
        else
        {
            _Name = (sbyte*)name;
        }
        // Requires RenderPage to have run, because the stride and buffer are read from _bgraBuffer
        // and the scaled size comes from that call.
        WritePageImage(s, _Name, s->_index, _Buffer, _Stride, s->_bitmapScaledWidth, s->_bitmapScaledHeight);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static unsafe Bitmap GetPageBitmap(PDFiumV1* s)
    {
        Bitmap _Result;
        // A zero width or height gives null instead of an empty bitmap.
        if (s->_bitmapScaledWidth > 0 && s->_bitmapScaledHeight > 0)
        {
            int _Stride = FPDFBitmap_GetStride(s->_bgraBuffer);
            int _Height = s->_bitmapScaledHeight;
            // For a 918 × 1188 page the stride is 918 × 4 = 3672 bytes, so 4,362,336 bytes are
            // copied.
            int _ByteCount = _Height * _Stride;
            // Format32bppRgb also uses 4 bytes per pixel, with the same blue-green-red-unused
            // order as the bitmap pdfium creates without alpha, so the whole buffer can be copied
            // as one block.
            _Result = new Bitmap(s->_bitmapScaledWidth, _Height, PixelFormat.Format32bppRgb);
            Rectangle _Rect = new Rectangle(0, 0, s->_bitmapScaledWidth, s->_bitmapScaledHeight);
            BitmapData _BitmapData = _Result.LockBits(_Rect, ImageLockMode.ReadWrite, _Result.PixelFormat);
            byte[] _Data = new byte[_ByteCount];
            // The pixels pass through a managed array, from pdfium's buffer into _Data and then
            // into the locked bitmap rows; the returned Bitmap belongs to the caller.
            Marshal.Copy((IntPtr)FPDFBitmap_GetBuffer(s->_bgraBuffer), _Data, 0, _ByteCount);
            Marshal.Copy(_Data, 0, _BitmapData.Scan0, _ByteCount);
            _Result.UnlockBits(_BitmapData);
            // Bitmaps made under Mono have no resolution; the callers scale by it as by the
            // screen's 96 dpi.
            _Result.SetResolution(96f, 96f);
        }
        else
        {
            _Result = null;
        }
        return _Result;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    internal static unsafe void UnloadPage(PDFiumV1* s)
    {
        // The bitmap is freed first; the page-close action then runs while the page and form
        // handle are still valid.
        FPDFBitmap_Destroy(s->_bgraBuffer);
        FORM_DoPageAAction(s->m_pPDFPage, s->m_pFormHandle, 1);
        // The form layer must let go of the page before the page is closed, and the text page,
        // which is built from the page, is closed before the page too.
        FORM_OnBeforeClosePage(s->m_pPDFPage, s->m_pFormHandle);
        FPDFText_ClosePage(s->_textPage);
        FPDF_ClosePage(s->m_pPDFPage);
        s->_bufferWrited = 0;
        s->_viewer_page = 0;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ConvertFile(PDFiumV1* s, StdString* fileName)
    {
        // The document is opened through LoadDocument before conversion. The result is always true,
        // whatever LoadDocument or the per-page steps did.
        LoadDocument(s, fileName);
        // CloseDocument releases everything LoadDocument set up, including the library hold.
        ConvertAllPages(s);
        CloseDocument(s);
        return true;
    }

    internal static unsafe void ConvertAllPages(PDFiumV1* s)
    {
        int i = 0;
        // A page count of zero or less runs nothing; a count of 3 processes pages 0, 1 and 2.
        if (0 < s->_count)
        {
            // The int at byte offset 24 of PDFiumV1 receives the index being processed, and it is
            // set before LoadPage is attempted.
            int* _CurrentPage = (int*)((nuint)s + 24U);
            do
            {
                *_CurrentPage = i;
                // This method is not itself Synchronized, so calls from other engines can run
                // between these steps, although each step holds the lock while it runs.
                if (LoadPage(s, i))
                {
                    RenderPage(s);
                    // Every page is written with the output-name string at offset 40;
                    // WritePageImage also receives the page index.
                    WritePage(s, (StdString*)((nuint)s + 40U));
                    UnloadPage(s);
                }
                i++;
            }
            while (i < s->_count);
        }
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetPageSize(PDFiumV1* s, int page_index, double* width, double* height)
    {
        void* _PdfDoc = s->m_pDocument;
        // With no document open, false is returned without calling pdfium, and width and height
        // are left untouched.
        if (_PdfDoc == null)
        {
            return false;
        }
        // The sizes returned are the unzoomed page size in points, unaffected by _zoom.
        return FPDF_GetPageSizeByIndex(_PdfDoc, page_index, width, height) != 0;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDataAvailable(_FX_FILEAVAIL* pThis, uint offset, uint size)
    {
        // Every byte range is reported as present, which fits a file that LoadDocument has read
        // fully into memory.
        return true;
    }

    /// <summary>
    /// No download hints are recorded, because no data is ever missing.
    /// </summary>
    internal static unsafe void AddSegment(_FX_DOWNLOADHINTS* pThis, uint offset, uint size)
    {
    }

    internal static unsafe int AppAlert(_IPDF_JsPlatform* A_0, ushort* A_1, ushort* A_2, int A_3, int A_4)
    {
        // Script alerts are not shown, and the caller always gets 0 back.
        return 0;
    }

    [SpecialName]
    internal static unsafe StdString* ConstructString(StdString* s, StdString* _Right)
    {
        // Size and capacity are zeroed before TidyString, so the string starts in the empty inline
        // state before the copy.
        s->_Mysize = 0U;
        s->_Myres = 0U;
        TidyString(s, false, 0U);
        // Offset 0 with count uint.MaxValue asks for all of _Right from its start.
        Assign(s, _Right, 0U, uint.MaxValue);
        return s;
    }

    internal static unsafe StdString* ConstructString(StdString* s, sbyte* _Ptr)
    {
        s->_Mysize = 0U;
        s->_Myres = 0U;
        TidyString(s, false, 0U);
        // _Ptr must be non-null and zero-terminated, because its length comes from StringLength.
        Assign(s, _Ptr, StringLength(_Ptr));
        return s;
    }

    internal static unsafe void DestroyString(StdString* s)
    {
        // Passes true here, whereas the constructors pass false on a string they have just zeroed.
        TidyString(s, true, 0U);
    }

    internal static unsafe StdString* AssignOperator(StdString* s, StdString* _Right)
    {
        // A string assigned to itself is left as it is, with no copy made.
        if (s != _Right)
        {
            Assign(s, _Right, 0U, uint.MaxValue);
        }
        return s;
    }

    internal static unsafe StdString* AssignOperator(StdString* s, sbyte* _Ptr)
    {
        // There is no self-check here; IsInside below tests whether a pointer lies within the
        // string's own characters.
        return Assign(s, _Ptr, StringLength(_Ptr));
    }

    internal static unsafe StdString* AssignString(StdString* s, StdString* _Right)
    {
        return Assign(s, _Right, 0U, uint.MaxValue);
    }

    internal static unsafe StdString* AssignString(StdString* s, sbyte* _Ptr)
    {
        return Assign(s, _Ptr, StringLength(_Ptr));
    }

    internal static unsafe uint StringSize(StdString* s)
    {
        // The number of characters held, excluding the terminating zero.
        return s->_Mysize;
    }

    internal static unsafe StdAllocator* ConstructAllocator(StdAllocator* s)
    {
        // The allocators have no fields, so construction and copying write nothing.
        return s;
    }

    internal static unsafe StdStringValue* ConstructStringValue(StdStringValue* s, StdAllocator* A_0)
    {
        // Zero size and capacity put the string in the empty inline state.
        s->_Mysize = 0U;
        s->_Myres = 0U;
        return s;
    }

    internal static unsafe void FreeProxy(StdStringValue* s, StdCharAllocator* A_0)
    {
    }

    internal static unsafe StdCharAllocator* SelectAllocator(StdStringValue* s, StdCharAllocator* t)
    {
        // The supplied allocator is used as it is.
        return t;
    }

    internal static unsafe StdCharAllocator* SelectCharAllocator(StdCharAllocator* s, StdCharAllocator* t)
    {
        return t;
    }

    /// <summary>
    /// True when _Ptr lies in the half-open range from the first character to first plus size; the
    /// terminator's position does not count.
    /// </summary>
    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsInside(StdString* s, sbyte* _Ptr)
    {
        if (_Ptr != null)
        {
            sbyte* _Ptr2;
            uint _Capacity = s->_Myres;
            // As in WritePage, a capacity of 15 or less means the characters are stored inline in
            // the struct itself.
            if (15 < _Capacity)
            {
                _Ptr2 = s->_Bx._Ptr;
            }
            else
            {
                _Ptr2 = (sbyte*)s;
            }
            if ((nuint)_Ptr >= (nuint)_Ptr2)
            {
                if (15 < _Capacity)
                {
                    _Ptr2 = s->_Bx._Ptr;
                }
                else
                {
                    _Ptr2 = (sbyte*)s;
                }
                // For "hello" stored inline at address A, A+4 gives true and A+5, the terminator,
                // gives false.
                if ((nuint)(_Ptr2 + s->_Mysize) > (nuint)_Ptr)
                {
                    return true;
                }
            }
        }
        return false;
    }

    internal static unsafe StdCharAllocator* ConstructCharAllocator(StdCharAllocator* s)
    {
        return s;
    }

    internal static unsafe StdCharAllocator* ConstructCharAllocator(StdCharAllocator* s, StdAllocator* _Right)
    {
        return s;
    }

    internal static unsafe void DeallocateChars(StdCharAllocator* s, sbyte* _Ptr, uint _Count)
    {
        // The count is not used; free releases the whole block.
        delete(_Ptr);
    }

    internal static unsafe StdAllocator* CopyAllocator(StdAllocator* s, StdAllocator* _Al)
    {
        return s;
    }

    internal static unsafe StdStringStorage* ConstructStringStorage(StdStringStorage* s)
    {
        s->_Mysize = 0U;
        s->_Myres = 0U;
        return s;
    }

    internal static unsafe uint MaxStringSize(StdString* s)
    {
        // The largest string length reported is 4294967294 characters.
        return uint.MaxValue - 1U;
    }

    internal static unsafe StdAllocator* SelectAllocatorCopy(StdAllocator* s, StdAllocator* t)
    {
        return t;
    }

    [SpecialName]
    internal static unsafe StdAllocator* ConstructAllocator(StdAllocator* s, StdAllocator* A_0)
    {
        return s;
    }

    internal static unsafe void DeallocateWithAllocator(StdAllocator* s, sbyte* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    [SpecialName]
    internal static unsafe StdPair* ConstructPair(StdPair* s, StdPair* A_0)
    {
        return s;
    }

    internal static unsafe sbyte* AllocateChars(StdCharAllocator* s, uint _Count)
    {
        void* _Result = null;
        // A zero count returns null without allocating; a nonzero count that malloc cannot satisfy
        // goes to ThrowBadAlloc.
        if (_Count != 0U)
        {
            if (uint.MaxValue < _Count || (_Result = @new(_Count)) == null)
            {
                ThrowBadAlloc();
                // This is reached only if ThrowBadAlloc returns, and the caller then gets null.
                return null;
            }
        }
        return (sbyte*)_Result;
    }

    internal static unsafe uint MaxCharCount(StdCharAllocator* s)
    {
        return uint.MaxValue;
    }

    internal static unsafe sbyte* AllocateWithAllocator(StdAllocator* s, uint _Count)
    {
        void* _Result = null;
        if (_Count != 0U)
        {
            if (uint.MaxValue < _Count || (_Result = @new(_Count)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)_Result;
    }

    internal static unsafe uint MaxAllocatorCount(StdAllocator* _Al)
    {
        return uint.MaxValue;
    }

    internal static unsafe uint MaxCount(StdAllocator* s)
    {
        return uint.MaxValue;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllocatorsDiffer(StdCharAllocator* _Left, StdCharAllocator* _Right)
    {
        return false;
    }

    internal static unsafe void ConstructPointer(StdCharAllocator* s, sbyte** _Ptr, sbyte** t)
    {
        sbyte** _Left = _Ptr;
        bool _Complete = false;
        try
        {
            // A null target skips the store but still counts as complete.
            if (_Ptr != null)
            {
                *_Ptr = *t;
            }
            _Complete = true;
        }
        finally
        {
            // The placement delete runs only if the copy threw; it frees nothing.
            if (!_Complete)
            {
                delete(_Left, _Ptr);
            }
        }
    }

    internal static unsafe void DestroyPointer(StdCharAllocator* s, sbyte** _Ptr)
    {
    }

    internal static unsafe sbyte* ForwardChar(sbyte* _Val)
    {
        // Returns its argument unchanged.
        return _Val;
    }

    internal static unsafe sbyte* AllocateRaw(uint _Count, sbyte* __unnamed001)
    {
        void* _Result = null;
        // Same allocation rule as AllocateChars: null for a zero count, and ThrowBadAlloc when
        // malloc fails.
        if (_Count != 0U)
        {
            if (uint.MaxValue < _Count || (_Result = @new(_Count)) == null)
            {
                ThrowBadAlloc();
                return null;
            }
        }
        return (sbyte*)_Result;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllocatorsEqual(StdCharAllocator* _Left, StdCharAllocator* _Right)
    {
        // Always true for the same stateless-allocator reason that AllocatorsDiffer is always
        // false.
        return true;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AllocatorEqual(StdAllocator* A_0, StdAllocator* A_1)
    {
        return true;
    }

    internal static unsafe sbyte** ForwardPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructPointerWithAllocator(StdAllocator* _Al, sbyte** _Ptr, sbyte** s)
    {
        sbyte** _Left = _Ptr;
        bool _Complete = false;
        try
        {
            // Same pattern as ConstructPointer: the pointer at s is copied into *_Ptr unless _Ptr
            // is null.
            if (_Ptr != null)
            {
                *_Ptr = *s;
            }
            _Complete = true;
        }
        finally
        {
            if (!_Complete)
            {
                delete(_Left, _Ptr);
            }
        }
    }

    internal static unsafe void DestroyPointerWithAllocator(StdAllocator* _Al, sbyte** _Ptr)
    {
    }

    internal static unsafe void ConstructPointerInAllocator(StdAllocator* s, sbyte** _Ptr, sbyte** t)
    {
        sbyte** _Left = _Ptr;
        bool _Complete = false;
        try
        {
            // Same copy-with-cleanup pattern as ConstructPointer, applied to the StdAllocator
            // type.
            if (_Ptr != null)
            {
                *_Ptr = *t;
            }
            _Complete = true;
        }
        finally
        {
            if (!_Complete)
            {
                delete(_Left, _Ptr);
            }
        }
    }

    internal static unsafe void DestroyPointerInAllocator(StdAllocator* s, sbyte** _Ptr)
    {
    }
}
