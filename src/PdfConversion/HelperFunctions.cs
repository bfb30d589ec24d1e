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
    internal class PdfConverter : ImGearPDFObject
    {
        #region CPSEngine DLL function external references

        #region CPSEngine External Function References
        [DllImport("IGPDF19nu.dll")]
        static extern int CPSEngine_GetInitCount(IntPtr PSEngine);

        [DllImport("IGPDF19nu.dll")]
        static extern IntPtr CPSEngine_Create(uint debuglevel);

        [DllImport("IGPDF19nu.dll")]
        static extern void CPSEngine_AddResourcePath(IntPtr PSEngine, int resource, [MarshalAs(UnmanagedType.LPStr)] string path);
        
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
        [DllImport("IGPDF19nu.dll")]
        static extern int CPSEngine_ConvertPStoPDF_file (
            IntPtr PSEngine, 
            [MarshalAs(UnmanagedType.LPStr)] string InPath, 
            int PageNum, int OutDPI, 
            [MarshalAs(UnmanagedType.LPStr)]string OutPath, 
            bool Lessmem, 
            [MarshalAs(UnmanagedType.LPStr)]  System.Text.StringBuilder psmem);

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

        public PdfConverter(string resourcePath)
        {
            try
            {
                handle = CPSEngine_Create(0u);
                string resourceDir = resourcePath;
                if (!resourceDir.EndsWith(StringTableThree.GetString(1958999580)))
                {
                    resourceDir += StringTableOne.GetString(1958999583);
                }
                CPSEngine_AddResourcePath(handle, 0, resourceDir);
                CPSEngine_AddResourcePath(handle, 1, resourceDir + sFonts);
                string hostFontDir = Environment.ExpandEnvironmentVariables(QuaternaryStrings.Lookup(1958999576));
                if (!hostFontDir.EndsWith(StringTableThree.GetString(1958999580)))
                {
                    hostFontDir += StringTableOne.GetString(1958999583);
                }
                CPSEngine_AddHostFontPath(handle, 0, hostFontDir + sFonts);
                CPSEngine_AddHostFontPath(handle, 1, resourceDir + sFonts);
                CPSEngine_SetATMFile(handle, resourceDir + CPSEngineFile);
                CPSEngine_SetICCProfilePath(handle, resourceDir + ICCProfileFile);
                CPSEngine_SetStartupFile(handle, resourceDir + CCFile);
                CPSEngine_SetVMFile(handle, resourceDir + CPSEngineCMFile);
                string tempDir = Path.GetTempPath();
                if (!tempDir.EndsWith(StringTableTwo.GetString(1958999593)))
                {
                    tempDir += PathStrings.GetText(1958999554);
                }
                CPSEngine_SetTempDir(handle, tempDir);
                InitializeEngine();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private statics

        static readonly string CPSEngineFile = PathStrings.GetText(1958999555);
        static readonly string CCFile = SecondaryStrings.Lookup(1958999575);
        static readonly string CPSEngineCMFile = StringTableThree.GetString(1958999571);
        static readonly string sFonts = TertiaryStrings.Lookup(1958999583);
        static readonly string ICCProfileFile = PrimaryStrings.Lookup(1958999581);

        #endregion
        #region External Function Wrappers

        #region CPSEngine External Function Wrappers

        /// <summary>
        /// Número de Inicialización
        /// </summary>
        public int InitCount {
            get {
                {
                    int Cc = 0;
                    try
                    {
                        Cc = CPSEngine_GetInitCount(handle);
                    }
                    catch (Exception e)
                    {
                        ReportError(e);
                    }
                    return Cc;
                }
            }
        }

        /// <summary>
        /// Borrar instancia
        /// </summary>
        internal override void ReleaseHandle()
        {
            {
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
            StringBuilder su = new StringBuilder(256);
            try
            {
                CPSEngine_ConvertPStoPDF_file(
                    handle,
                    Input,
                    PageNumber,
                    OutputDpi,
                    OutputPath,
                    Lessmem,
                    su);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            return su.ToString();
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
        public ႳႤ.ByteStream ConvertStream(ႳႤ.ByteStream PSBuffer, int PageNumber,int OutputDpi, string OutputPath, bool Lessmem)
        {
            long currentIndex = 0;
            ႳႤ.ByteStream outStream = null;
            try
            {
                currentIndex = PSBuffer.ႳႭ();
                PSBuffer.ႰႣ(StreamLockMode.Ⴗ.ႳႳ);
                PSBuffer.ႤႠ(0, StreamSeekOrigin.Ⴜ.ႤႠ);
                int psSize = (int)PSBuffer.ႳႭ();
                PSBuffer.ႤႠ(currentIndex, StreamSeekOrigin.Ⴜ.ႳႳ);
                byte[] psBytes = PSBuffer.ႰႠ(psSize);                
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
                outStream = ႳႤ.ByteStream.Ⴃ(byOutBuf, 0, OutBufSize, StreamAccessMode.Ⴀ.ႳႤ);
                outStream.ႤႠ(0, StreamSeekOrigin.Ⴜ.ႳႳ);
            }
            catch (Exception e)
            {
                ReportError(e);
            }
            finally
            {
                PSBuffer.ႤႠ(currentIndex, StreamSeekOrigin.Ⴜ.ႳႳ);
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
            bool True = true;

            if (File.Exists(resourcePath + CPSEngineFile) == false)
            {
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.ႳႳ(ImGearErrorCodes.UnableToStart, PathStrings.GetText(1958999564) + CPSEngineFile + SecondaryStrings.Lookup(1958999568));
                
                True = false;                
            }
            if (File.Exists(resourcePath + CCFile) == false)
            {
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.ႳႳ(ImGearErrorCodes.UnableToStart, PathStrings.GetText(1958999564) + CCFile + SecondaryStrings.Lookup(1958999568));
            
                True = false;                
            }
            if (File.Exists(resourcePath + CPSEngineCMFile) == false)
            {
                if (ImGearWarning.AddWarning != null)
                    ImGearWarning.ႳႳ(ImGearErrorCodes.UnableToStart, PathStrings.GetText(1958999564) + CPSEngineCMFile + SecondaryStrings.Lookup(1958999568));
            
                True = false;                
            }
            return True;
        }
        #endregion
    }
    #region EngineStrings
internal sealed class EngineStrings
{
    private static readonly char[] key;
    private static readonly string[] cache;
    internal static string GetString(int id)
    {
        int slot = id ^ 1958999595;
        string text;
        if ((text = cache[slot]) != null)
            return text;
        switch (slot)
        {
            default: text = null; break;
            case 0: text = "ଝஆ\"ૄൗ"; break;
            case 1: text = "ۙ"; break;
            case 2: text = "උ"; break;
            case 3: text = ""; break;
            case 4: text = ""; break;
            case 5: text = ""; break;
            case 6: text = "%૫ഈࣣේڜ"; break;
            case 7: text = "ஆ\t૮ഃࣧෙڗ"; break;
            case 8: text = "ଋஒ\""; break;
            case 9: text = ""; break;
            case 10: text = ""; break;
            case 11: text = ""; break;
            case 12: text = ""; break;
            case 13: text = "\u0AD1൰"; break;
            case 14: text = ""; break;
            case 15: text = "௺"; break;
            case 16: text = "୵அ"; break;
            case 17: text = "ں୷"; break;
            case 18: text = ""; break;
            case 19: text = "ࣂ\u0DE5"; break;
            case 20: text = "ാ"; break;
            case 21: text = ""; break;
            case 22: text = ""; break;
            case 23: text = "\u0BA5\u0012ૻഖࣥ"; break;
            case 24: text = "\u0B51"; break;
            case 25: text = ""; break;
            case 26: text = ""; break;
            case 27: text = ""; break;
            case 28: text = "റ"; break;
            case 29: text = ""; break;
            case 30: text = ""; break;
            case 31: text = ""; break;
            case 32: text = ""; break;
            case 33: text = ""; break;
            case 34: text = ""; break;
            case 35: text = ""; break;
            case 36: text = "മࣹෆڜ"; break;
            case 37: text = "\u0ACEടࣶීڕ"; break;
            case 38: text = "\"૧ഊࣴෞ"; break;
            case 39: text = ""; break;
            case 40: text = "୯ி\u0002\u0AF6ഒ"; break;
            case 41: text = "ڥ"; break;
            case 42: text = ""; break;
            case 43: text = ""; break;
            case 44: text = ""; break;
            case 45: text = ""; break;
            case 46: text = ""; break;
            case 47: text = ""; break;
            case 48: text = ""; break;
            case 49: text = ""; break;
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
        cache[slot] = decoded;
        return decoded;
    }
    static EngineStrings()
    {
        byte[] publicKeyToken = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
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
        cache = new string[52];
    }
}
#endregion
#region PathStrings
internal sealed class PathStrings
{
    private static readonly char[] key;
    private static readonly string[] cache;
    internal static string GetText(int id)
    {
        int slot = id ^ 1958999595;
        string text;
        if ((text = cache[slot]) != null)
            return text;
        switch (slot)
        {
            default: text = null; break;
            case 0: text = ""; break;
            case 1: text = ""; break;
            case 2: text = ""; break;
            case 3: text = ""; break;
            case 4: text = "ഴ"; break;
            case 5: text = "\u0AD6ഃࣰී"; break;
            case 6: text = "%ૃ"; break;
            case 7: text = "ாl"; break;
            case 8: text = "୫\u0BDC"; break;
            case 9: text = ""; break;
            case 10: text = "෮ڷ"; break;
            case 11: text = "ࣂ\u0DF1"; break;
            case 12: text = "ഷ"; break;
            case 13: text = "ુൈࣗ"; break;
            case 14: text = "%"; break;
            case 15: text = "\u0B81"; break;
            case 16: text = "\u0B7C\u0B97"; break;
            case 17: text = "ڻ୫"; break;
            case 18: text = "\u0DE4ڽ"; break;
            case 19: text = ""; break;
            case 20: text = "ഉࣰ\u0DD7ڗ"; break;
            case 21: text = "એ൰"; break;
            case 22: text = ""; break;
            case 23: text = ""; break;
            case 24: text = ""; break;
            case 25: text = ""; break;
            case 26: text = ""; break;
            case 27: text = ""; break;
            case 28: text = ""; break;
            case 29: text = "ૄക࣮ෂ"; break;
            case 30: text = ""; break;
            case 31: text = "௸"; break;
            case 32: text = ""; break;
            case 33: text = ""; break;
            case 34: text = ""; break;
            case 35: text = "ࣄීډୌா"; break;
            case 36: text = ""; break;
            case 37: text = ""; break;
            case 38: text = ""; break;
            case 39: text = ""; break;
            case 40: text = ""; break;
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
        cache[slot] = decoded;
        return decoded;
    }
    static PathStrings()
    {
        byte[] publicKeyToken = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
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
        cache = new string[42];
    }
}
#endregion
}
