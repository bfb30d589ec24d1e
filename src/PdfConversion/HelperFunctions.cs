/*
 * Wraps a native PostScript engine through P/Invoke and adds two id-to-text lookup classes. The
 * constructor creates the engine and registers resource, font, support-file and temp paths on it.
 * It builds each path by appending looked-up names to normalized directories, then initializes the
 * engine. InitCount, ConvertFile, ConvertStream, InitializeEngine and TerminateEngine all reuse
 * that inherited handle, and ReleaseHandle deletes it. Each instance wrapper catches exceptions,
 * hands them to ReportError, and then returns its default or partial result. The lookup classes
 * decode an entry on first request and keep it in a per-slot cache.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace PdfConversion
{
    /// <summary>
    /// Holds one native engine in the inherited handle, which every instance method passes as the
    /// first native argument.
    /// </summary>
    internal class PdfConverter : ImGearPDFObject
    {
        #region CPSEngine DLL function external references

        #region CPSEngine External Function References
        /// <summary>
        /// Every entry point below comes from the same native library and takes the engine pointer,
        /// except CPSEngine_Create, which returns that pointer, and CPS_HandleCatch, which takes
        /// nothing.
        /// </summary>
        [DllImport("IGPDF19nu.dll")]
        static extern int CPSEngine_GetInitCount(IntPtr PSEngine);

        [DllImport("IGPDF19nu.dll")]
        static extern IntPtr CPSEngine_Create(uint debuglevel);

        /// <summary>
        /// The constructor calls this twice: with 0 for the normalized resource directory and with
        /// 1 for that directory plus the sFonts name.
        /// </summary>
        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_AddResourcePath(IntPtr PSEngine, int resource, [MarshalAs(UnmanagedType.LPStr)] string path);
        
        /// <summary>
        /// The constructor registers the expanded host font directory as 0 and the resource fonts
        /// directory as 1.
        /// </summary>
        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_AddHostFontPath(IntPtr PSEngine, int resource, [MarshalAs(UnmanagedType.LPStr)] string path);
        
        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_SetATMFile(IntPtr PSEngine, [MarshalAs(UnmanagedType.LPStr)] string atm);
        
        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_SetICCProfilePath(IntPtr PSEngine, [MarshalAs(UnmanagedType.LPStr)] string path);
        
        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_SetStartupFile(IntPtr PSEngine, [MarshalAs(UnmanagedType.LPStr)] string startup);

        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_SetVMFile(IntPtr PSEngine, [MarshalAs(UnmanagedType.LPStr)] string vm);

        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_SetTempDir(IntPtr PSEngine, [MarshalAs(UnmanagedType.LPStr)] string tempdir);

        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_Delete(IntPtr PSEngine);
        #endregion

        #region  CPS_Handle External Function References
        [DllImport("IGPDF19nu.dll")]
        static extern void CPS_HandleCatch();
        #endregion

        #region Conversion Function External references
        /// <summary>
        /// The StringBuilder is marshalled as an ANSI buffer sized from the builder's capacity, and
        /// its text is copied back after the call; ConvertFile reads its result only through this
        /// buffer.
        /// </summary>
        [DllImport("IGPDF19nu.dll")]
        static extern int CPSEngine_ConvertPStoPDF_file (
            IntPtr PSEngine, 
            [MarshalAs(UnmanagedType.LPStr)] string InPath, 
            int PageNum, int OutDPI, 
            [MarshalAs(UnmanagedType.LPStr)]string OutPath, 
            bool Lessmem, 
            [MarshalAs(UnmanagedType.LPStr)]  System.Text.StringBuilder psmem);

        /// <summary>
        /// ConvertStream calls this twice. The first call passes a null OutBuf with size 0 and
        /// takes the return value as the output length. The second call passes a buffer of that
        /// length to receive the PDF bytes.
        /// </summary>
        [DllImport("IGPDF19nu.dll")]
        static extern int CPSEngine_ConvertPStoPDF_buf(
            IntPtr PSEngine, 
            [MarshalAs(UnmanagedType.LPArray)]byte [] InBuf, 
            int InBufSize, 
            int PageNum, 
            int OutDPI, 
            [MarshalAs(UnmanagedType.LPStr)]string OutPath, 
            bool Lessmem, 
            [MarshalAs(UnmanagedType.LPArray)] byte [] OutBuf, 
            int OutBufSize);

        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_InitializePS(IntPtr PSEngine);

        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_TerminatePS(IntPtr PSEngine);
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Every engine path is a plain string concatenation, so each directory is given a
        /// consistent ending before names such as sFonts or AtmFile are appended to it.
        /// </summary>
        public PdfConverter(string resourcePath)
        {
            try
            {
                // Debug level 0 is requested; the returned pointer goes into the inherited handle,
                // which every later call in this class uses.
                handle = CPSEngine_Create(0u);
                string resourceDir = resourcePath;
                // The ending check and the appended text come from different lookup entries. A
                // path that already passes the check is left unchanged rather than extended a
                // second time.
                if (!resourceDir.EndsWith(StringTableThree.GetString(1958999580)))
                {
                    resourceDir += StringTableOne.GetString(1958999583);
                }
                CPSEngine_AddResourcePath(handle, 0, resourceDir);
                CPSEngine_AddResourcePath(handle, 1, resourceDir + sFonts);
                // The host font directory comes from a lookup string with its environment
                // variables expanded, and it then gets the same ending check as resourceDir.
                string hostFontDir = Environment.ExpandEnvironmentVariables(QuaternaryStrings.Lookup(1958999576));
                if (!hostFontDir.EndsWith(StringTableThree.GetString(1958999580)))
                {
                    hostFontDir += StringTableOne.GetString(1958999583);
                }
                // Host fonts are registered first as path 0, with the resource fonts folder as
                // path 1; both joins use the same sFonts name.
                CPSEngine_AddHostFontPath(handle, 0, hostFontDir + sFonts);
                CPSEngine_AddHostFontPath(handle, 1, resourceDir + sFonts);
                // The ATM, ICC profile, startup and VM files are all resolved against the
                // normalized resourceDir.
                CPSEngine_SetATMFile(handle, resourceDir + AtmFile);
                CPSEngine_SetICCProfilePath(handle, resourceDir + ICCProfileFile);
                CPSEngine_SetStartupFile(handle, resourceDir + StartupFile);
                CPSEngine_SetVMFile(handle, resourceDir + VmFile);
                // The system temp path gets its own ending check, using other lookup entries than
                // the resource and font directories, before the engine receives it.
                string tempDir = Path.GetTempPath();
                if (!tempDir.EndsWith(StringTableTwo.GetString(1958999593)))
                {
                    tempDir += PathStrings.GetText(1958999554);
                }
                CPSEngine_SetTempDir(handle, tempDir);
                // Initialization is the last step, after every path has been set on the handle.
                // Any exception thrown in these steps, including one from CPSEngine_Create, is
                // caught here and handed to ReportError.
                InitializeEngine();
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        #endregion

        #region Private statics

        /// <summary>
        /// These names are fetched once, when the type is initialized, before any constructor runs.
        /// They are appended to directories by the constructor, and three of them are also checked
        /// by ValidateResourceFiles.
        /// </summary>
        static readonly string AtmFile = PathStrings.GetText(1958999555);
        static readonly string StartupFile = SecondaryStrings.Lookup(1958999575);
        static readonly string VmFile = StringTableThree.GetString(1958999571);
        static readonly string sFonts = TertiaryStrings.Lookup(1958999583);
        static readonly string ICCProfileFile = PrimaryStrings.Lookup(1958999581);

        #endregion
        #region External Function Wrappers

        #region CPSEngine External Function Wrappers

        /// <summary>
        /// Número de Inicialización
        /// </summary>
        public int InitCount {
            // Queries the engine on every read instead of caching the count; when the native call
            // throws, the error is reported and 0 is returned.
            get {
                {
                    int initCount = 0;
                    try
                    {
                        initCount = CPSEngine_GetInitCount(handle);
                    }
                    catch (Exception e)
                    {
                        ReportError(e);
                    }
                    return initCount;
                }
            }
        }

        /// <summary>
        /// Borrar instancia
        /// </summary>
        internal override void ReleaseHandle()
        {
            {
                // Deletes only the native engine behind the handle; TerminateEngine is a separate
                // call and is not made here.
                try
                {
                    CPSEngine_Delete(handle);
                }
                catch (Exception e)
                {
                    ReportError(e);
                }
            }
        }
        #endregion

        #region CPS_Handle External Function Wrappers
        /// <summary>
        /// Static and handle-free, so it needs no PdfConverter instance. Unlike the other wrappers
        /// it has no try/catch, so a native exception reaches the caller.
        /// </summary>
        internal static void HandleCatch()
        {
            CPS_HandleCatch();
        }
        #endregion

        #region Conversion Function External Wrappers
        /// <summary>
        /// Convertir archivo PostScript a Archivo PDF.
        /// </summary>
        /// 
        /// <param name="Input">
        /// Archivo (PostScript) de entrada para su conversión.
        /// </param>
        /// 
        /// <param name="OutputPath">
        /// Archivo (PDF) de salida después de la conversión.
        /// </param>
        /// 
        /// <param name="Lessmem">
        /// Escribir a archivo Memoria Virtual.
        /// </param>
        /// 
        /// <param name="PageNumber">
        /// Numero de pagina a convertir en la fuente.
        /// </param>
        /// 
        /// <param name="OutputDpi">
        ///  DPI y la salida resulta.
        /// </param>
        public string ConvertFile(string Input, int PageNumber, int OutputDpi, string OutputPath, bool Lessmem)
        {
            // The capacity of 256 sets the size of the ANSI buffer that the marshaller gives the
            // engine for its text output.
            StringBuilder output = new StringBuilder(256);
            try
            {
                // The native int result is discarded, so callers see only the text written into
                // output.
                CPSEngine_ConvertPStoPDF_file(
                    handle,
                    Input,
                    PageNumber,
                    OutputDpi,
                    OutputPath,
                    Lessmem,
                    output);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            // When the call throws, the error is reported and the builder's current text is still
            // returned.
            return output.ToString();
        }

        /// <summary>
        /// Convertir memoria PostScript a memoria PDF.
        /// </summary>
        /// 
        /// <param name="PSBuffer">
        /// Entrada (PostScript) de la memoria intermedia para su conversión.
        /// </param>
        /// 
        /// <param name="PageNumber">
        /// Numero de pagina a convertit en la fuente.
        /// </param>
        /// 
        /// <param name="OutputDpi">
        /// DPI y la salida resultante.
        /// </param>
        /// 
        /// <param name="Lessmem">
        /// Escribir el archivo Memoria Virtual a disco.
        /// </param>
        public ByteStream ConvertStream(ByteStream PSBuffer, int PageNumber,int OutputDpi, string OutputPath, bool Lessmem)
        {
            // Only the bytes from the stream's current position to its end are converted. The
            // starting position is saved first so that the finally block can restore it.
            long currentIndex = 0;
            ByteStream outStream = null;
            try
            {
                currentIndex = PSBuffer.GetPosition();
                // The lock mode is set to None before the seeks and the read that follow.
                PSBuffer.SetLockMode(StreamLockMode.None);
                PSBuffer.Seek(0, StreamSeekOrigin.End);
                // Remaining length: position 100 in a 1000-byte stream gives 1000 - 100 = 900. The
                // seek back to 100 then lets ReadBytes take exactly those 900 bytes.
                int psSize = (int)(PSBuffer.GetPosition() - currentIndex);
                PSBuffer.Seek(currentIndex, StreamSeekOrigin.Begin);
                byte[] psBytes = PSBuffer.ReadBytes(psSize);                
                // This is the size query: with a null buffer and a size of 0, the return value is
                // used as the PDF length.
                int OutBufSize = CPSEngine_ConvertPStoPDF_buf(
                    handle,
                    psBytes,
                    psSize,
                    PageNumber,
                    OutputDpi,
                    OutputPath,
                    Lessmem,
                    null,
                    0);
                // The second pass converts the same input again and fills a buffer of exactly the
                // queried size.
                byte[] byOutBuf = new byte[OutBufSize];
                CPSEngine_ConvertPStoPDF_buf(
                    handle,
                    psBytes,
                    psSize,
                    PageNumber,
                    OutputDpi,
                    OutputPath,
                    Lessmem,
                    byOutBuf,
                    byOutBuf.Length);
                // The buffer is wrapped as read-only and rewound, so the caller reads from the
                // first PDF byte.
                outStream = ByteStream.FromBuffer(byOutBuf, 0, OutBufSize, StreamAccessMode.ReadOnly);
                outStream.Seek(0, StreamSeekOrigin.Begin);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            finally
            {
                // Runs on both success and failure, so the caller's stream is left at its original
                // position. On failure outStream is still null, and null is returned.
                PSBuffer.Seek(currentIndex, StreamSeekOrigin.Begin);
            }
            return outStream;
        }

        /// <summary>
        /// Inicializa el motor PostScript para ser utilizado después.
        /// </summary>
        public void InitializeEngine()
        {
            try
            {
                // The constructor already calls this once, after all paths are configured;
                // exceptions are handed to ReportError.
                CPSEngine_InitializePS(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        /// <summary>
        /// Libera el motor PostScript inicializado.
        /// </summary>
        public void TerminateEngine()
        {
            try
            {
                // Pairs with InitializeEngine; the handle itself stays allocated until
                // ReleaseHandle deletes it.
                CPSEngine_TerminatePS(handle);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }

        #endregion

        #endregion

        #region Static Functions

        /// <summary>
        /// Comprueba que exista los archivos init necesarios
        /// </summary>
        static internal bool ValidateResourceFiles(string resourcePath)
        {
            // Checks only the ATM, startup and VM files, not the ICC profile or the font folders.
            // Every file is tested even after one is found missing, so each missing file gets its
            // own warning.
            bool allFound = true;

            // resourcePath is joined directly to the file name; unlike the constructor, no ending
            // is added here, so the caller must pass a path that already has one.
            if (File.Exists(resourcePath + AtmFile) == false)
            {
                // A warning is reported only when AddWarning has a handler, but the result becomes
                // false either way.
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.Report(ImGearErrorCodes.UnableToStart, PathStrings.GetText(1958999564) + AtmFile + SecondaryStrings.Lookup(1958999568));
                
                allFound = false;                
            }
            if (File.Exists(resourcePath + StartupFile) == false)
            {
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.Report(ImGearErrorCodes.UnableToStart, PathStrings.GetText(1958999564) + StartupFile + SecondaryStrings.Lookup(1958999568));
            
                allFound = false;                
            }
            if (File.Exists(resourcePath + VmFile) == false)
            {
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.Report(ImGearErrorCodes.UnableToStart, PathStrings.GetText(1958999564) + VmFile + SecondaryStrings.Lookup(1958999568));
            
                allFound = false;                
            }
            return allFound;
        }
        #endregion
    }
    #region EngineStrings
/// <summary>
/// Maps an id to text in four steps. The id is XORed with a fixed constant to pick a slot. The
/// slot's stored string is XORed char by char with an eight-char key. The result is then cached in
/// that slot.
/// </summary>
internal sealed class EngineStrings
{
    /// <summary>
    /// The eight chars are built once by the static constructor and only read after that.
    /// </summary>
    private static readonly char[] key;
    /// <summary>
    /// Holds one entry per slot, 0 through 51; null means the slot has not been decoded yet.
    /// </summary>
    private static readonly string[] cache;
    internal static string GetString(int id)
    {
        // Valid ids map to slots 0 through 51; for example, id 1958999595 gives slot 0. Any other
        // slot, including a negative one, makes the cache read throw IndexOutOfRangeException
        // before the switch is reached.
        int slot = id ^ 1958999595;
        string text;
        // A decoded empty string is not null, so even entries with no text are decoded only once.
        if ((text = cache[slot]) != null)
            return text;
        switch (slot)
        {
            // Slots 0 to 51 each have a case, and other slots fail at the cache read, so control
            // never reaches this branch.
            default: text = null; break;
            case 0: text = "ଝஆ\"ૄൗ"; break;
            case 1: text = "ۙ"; break;
            case 2: text = "උ"; break;
            case 3: text = "\u08D0\u0DF9\u06AA\u0B6C\u0B85%\u0AD0\u0D33\u08D0\u0DE2"; break;
            case 4: text = ""; break;
            case 5: text = "\u0AD2\u0D15\u08F3\u0DC2\u06AA\u0B5B\u0BA4\u000F\u0AF2\u0D0E\u08A0\u0DC4\u069C\u0B4B\u0BB9\u0013\u0AF0\u0D19\u08E5\u0D96\u069F\u0B51\u0BBA\u0003\u0AF1\u0D5A\u08F7\u0DD3\u068B\u0B5D\u0BF6\u0008\u0AED\u0D0E\u08A0\u0DD0\u0696\u0B4D\u0BB8\u0002\u0AB9\u0D5A\u08D0\u0DD9\u068A\u0B4C\u0B85\u0005\u0AF0\u0D13\u08F0\u0DC2\u06D9\u0B4B\u0BA3\u0016\u0AF2\u0D15\u08F2\u0DC2\u06D9\u0B51\u0BA5F\u0AEC\u0D15\u08F4\u0D96\u0698\u0B4E\u0BB7\u000F\u0AEE\u0D1B\u08E2\u0DDA\u069C\u0B16"; break;
            case 6: text = "%૫ഈࣣේڜ"; break;
            case 7: text = "ஆ\t૮ഃࣧෙڗ"; break;
            case 8: text = "ଋஒ\""; break;
            case 9: text = ""; break;
            case 10: text = "\u0DF0\u0696\u0B4A\u0BBB"; break;
            case 11: text = "\u08C8\u0DD3\u0695\u0B48"; break;
            case 12: text = "\u0D01\u08B0\u0DCB\u06D9\u0B43\u0BE7\u001B\u0AA2\u0D01\u08B2\u0DCB\u06D9\u0B6A\u0B91l"; break;
            case 13: text = "\u0AD1൰"; break;
            case 14: text = "\u001D\u0AB2\u0D07\u08A0\u0DCD\u06C8\u0B45\u0BF6\u000A\u0A88"; break;
            case 15: text = "௺"; break;
            case 16: text = "୵அ"; break;
            case 17: text = "ں୷"; break;
            case 18: text = "\u0DF7\u06AA\u0B7B\u0B9F/\u0ABA\u0D4F\u08C4\u0DD3\u069A\u0B57\u0BB2\u0003"; break;
            case 19: text = "ࣂ\u0DE5"; break;
            case 20: text = "ാ"; break;
            case 21: text = "\u0AC1\u0D16\u08EF\u0DC5\u069C\u0B5C\u0B97\u0014\u0AF0\u0D15\u08F7"; break;
            case 22: text = ")\u0AF2\u0D1F\u08EE\u0DF7\u068B\u0B4A\u0BB9\u0011"; break;
            case 23: text = "\u0BA5\u0012ૻഖࣥ"; break;
            case 24: text = "\u0B51"; break;
            case 25: text = "\u06D9\u0B40\u0BBB\u000A\u0AEC\u0D09\u08BA\u0DCE\u069F\u0B59\u0BEBD\u0AEA\u0D0E\u08F4\u0DC6\u06C3\u0B17\u0BF9\u0011\u0AF5\u0D0D\u08AE\u0DCE\u069F\u0B59\u0BF8\u0009\u0AF0\u0D1D\u08AF\u0DC5\u069A\u0B50\u0BB3\u000B\u0AE3\u0D55\u08F8\u0DD0\u0698\u0B15\u0BB2\u0007\u0AF6\u0D1B\u08AF\u0D87\u06D7\u0B08\u0BF9D"; break;
            case 26: text = "\u0D88"; break;
            case 27: text = "\u08BC\u0D99\u0689\u0B06"; break;
            case 28: text = "റ"; break;
            case 29: text = ""; break;
            case 30: text = ""; break;
            case 31: text = ""; break;
            case 32: text = ""; break;
            case 33: text = ""; break;
            case 34: text = ""; break;
            case 35: text = "\u08E1\u0DC6\u0689\u0B54\u0BBF\u0005\u0AE3\u0D0E\u08E9\u0DD9\u0697\u0B17\u0BA6\u0009\u0AF1\u0D0E\u08F3\u0DD5\u068B\u0B51\u0BA6\u0012"; break;
            case 36: text = "മࣹෆڜ"; break;
            case 37: text = "\u0ACEടࣶීڕ"; break;
            case 38: text = "\"૧ഊࣴෞ"; break;
            case 39: text = "\u0B82\u0003\u0AFA\u0D0E\u08C5\u0DD8\u069A\u0B57\u0BB2\u000F\u0AEC\u0D1D"; break;
            case 40: text = "୯ி\u0002\u0AF6ഒ"; break;
            case 41: text = "ڥ"; break;
            case 42: text = ""; break;
            case 43: text = "\u08E1\u0DC6\u0689\u0B54\u0BBF\u0005\u0AE3\u0D0E\u08E9\u0DD9\u0697\u0B17\u0BA6\u0002\u0AE4"; break;
            case 44: text = "\u0D29\u08E1\u0DC0\u069C\u0B7E\u0BBA\u0007\u0AE5\u0D09"; break;
            case 45: text = "\u0AC6\u0D08\u08E1\u0DC1\u06B4\u0B57\u0BB2\u0003"; break;
            case 46: text = ""; break;
            case 47: text = ""; break;
            case 48: text = "\u0B5B\u0BA4\u0003\u0AE3\u0D0E\u08EF\u0DC4"; break;
            case 49: text = "\u06AF\u0B59\u0BBA\u0013\u0AE7"; break;
            case 50: text = "෴ژୟ"; break;
            case 51: text = "ࣨෂڍୈ"; break;
        }
        string encoded = text;
        int capacity;
        char[] chArray = new char[capacity = encoded.Length];
        char[] keyChars = key;
        int length = keyChars.Length;
        for (int index = 0; index < capacity; ++index)
            chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
        string decoded = new string(chArray);
        // Storing the result lets later calls for the same id skip both the switch and the loop.
        cache[slot] = decoded;
        return decoded;
    }
    static EngineStrings()
    {
        // Each byte is masked to 0–255, XORed with itself shifted left four bits, and stored as a
        // char, so key chars can go above 255.
        byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
        int length = publicKeyToken.Length;
        key = new char[length];
        for (int index = 0; index < length; ++index)
        {
            char[] chArray = key;
            int num = index;
            int value = publicKeyToken[index] & byte.MaxValue;
            int int32 = (char)(value ^ value << 4);
            chArray[num] = (char)int32;
        }
        // The size of 52 matches the slots covered by the cases in GetString.
        cache = new string[52];
    }
}
#endregion
#region PathStrings
/// <summary>
/// Uses the same scheme, constant and key bytes as EngineStrings, but has its own table of 42 slots
/// and its own cache, so an id is resolved against this class's entries only.
/// </summary>
internal sealed class PathStrings
{
    private static readonly char[] key;
    private static readonly string[] cache;
    internal static string GetText(int id)
    {
        // Slots 0 through 41 are valid. For example, id 1958999555, read into AtmFile, differs
        // from the constant only in its low bits: 3 XOR 43 gives slot 40.
        int slot = id ^ 1958999595;
        string text;
        // Entries decoded to empty text are cached as empty strings, not null, so they are also
        // decoded only once.
        if ((text = cache[slot]) != null)
            return text;
        switch (slot)
        {
            default: text = null; break;
            case 0: text = "\u0B6C\u0BBE\u0003\u0AA2\u0D2A\u08C4\u0DF0\u06D9\u0B5E\u0BB9\u0014\u0AEF\u0D1B\u08F4\u0D96\u0690\u0B4B\u0BF6\u0008\u0AED\u0D0E\u08A0\u0DDA\u0690\u0B5B\u0BB3\u0008\u0AF1\u0D1F\u08E4\u0D98"; break;
            case 1: text = ""; break;
            case 2: text = "\u0DE4\u069C\u0B4B\u0BB9\u0013\u0AF0\u0D19\u08E5\u0D99\u06A9\u0B6B\u0BF9"; break;
            case 3: text = ""; break;
            case 4: text = "ഴ"; break;
            case 5: text = "\u0AD6ഃࣰී"; break;
            case 6: text = "%ૃ"; break;
            case 7: text = "ாl"; break;
            case 8: text = "୫\u0BDC"; break;
            case 9: text = "\u06D6\u0B7E\u0BE7"; break;
            case 10: text = "෮ڷ"; break;
            case 11: text = "ࣂ\u0DF1"; break;
            case 12: text = "ഷ"; break;
            case 13: text = "ુൈࣗ"; break;
            case 14: text = "%"; break;
            case 15: text = "\u0B81"; break;
            case 16: text = "\u0B7C\u0B97"; break;
            case 17: text = "ڻ୫"; break;
            case 18: text = "\u0DE4ڽ"; break;
            case 19: text = "\u08C3\u0DDF\u068B\u0B5B\u0BBA\u0003"; break;
            case 20: text = "ഉࣰ\u0DD7ڗ"; break;
            case 21: text = "એ൰"; break;
            case 22: text = ""; break;
            case 23: text = ""; break;
            case 24: text = ""; break;
            case 25: text = ""; break;
            case 26: text = ""; break;
            case 27: text = "\u08D2\u0DD3\u068A\u0B57\u0BBA\u0013\u0AF6\u0D13\u08EF\u0DD8\u06A1"; break;
            case 28: text = "\u0D3B\u08F5\u0DC2\u0696\u0B68\u0BB9\u0015\u0AEB\u0D0E\u08E9\u0DD9\u0697"; break;
            case 29: text = "ૄക࣮ෂ"; break;
            case 30: text = ""; break;
            case 31: text = "௸"; break;
            case 32: text = ""; break;
            case 33: text = "\u06BD\u0B5D\u0BB0\u0007\u0AF7\u0D16\u08F4\u0DF5\u0696\u0B55\u0BA6\u0014\u0AE7\u0D09\u08F3\u0DDF\u0696\u0B56"; break;
            case 34: text = ""; break;
            case 35: text = "ࣄීډୌா"; break;
            case 36: text = "\u0D4A\u08BA\u0DF7\u068C\u0B4C\u0BBE\u0009\u0AF0"; break;
            case 37: text = "\u0AB2\u0D40\u08C3\u0DC4\u069C\u0B59\u0BA2\u0009\u0AF0"; break;
            case 38: text = "V\u0AB8\u0D37\u08EF\u0DD2\u06BD\u0B59\u0BA2\u0003"; break;
            case 39: text = "\u0B83\u0008\u0AE3\u0D18\u08EC\u0DD3\u06D9\u0B4C\u0BB9F\u0AE4\u0D13\u08EE\u0DD2\u06D9\u0B4C\u0BBE\u0003\u0AA2\u0D2A\u08EF\u0DC5\u068D\u0B6B\u0BB5\u0014\u0AEB\u0D0A\u08F4\u0D96\u068B\u0B5D\u0BA5\u0009\u0AF7\u0D08\u08E3\u0DD3\u06D9\u0B5E\u0BBF\u000A\u0AE7\u0D5A\u08A7"; break;
            case 40: text = "\u0B68\u0B85#\u0AEC\u0D1D\u08E9\u0DD8\u069C\u0B16\u0BB7\u0012\u0AEF"; break;
            case 41: text = "ڥ"; break;
        }
        string encoded = text;
        int capacity;
        char[] chArray = new char[capacity = encoded.Length];
        char[] keyChars = key;
        int length = keyChars.Length;
        for (int index = 0; index < capacity; ++index)
            chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
        string decoded = new string(chArray);
        // Caching here means each slot's loop runs at most once per decoded entry, unless two
        // callers race on the same slot.
        cache[slot] = decoded;
        return decoded;
    }
    static PathStrings()
    {
        byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
        int length = publicKeyToken.Length;
        key = new char[length];
        for (int index = 0; index < length; ++index)
        {
            char[] chArray = key;
            int num = index;
            int value = publicKeyToken[index] & byte.MaxValue;
            // Same derivation as EngineStrings: each masked byte is XORed with its four-bit left
            // shift and kept as a char.
            int int32 = (char)(value ^ value << 4);
            chArray[num] = (char)int32;
        }
        // The size of 42 covers slots 0 through 41, one for each case in GetText.
        cache = new string[42];
    }
}
#endregion
}
