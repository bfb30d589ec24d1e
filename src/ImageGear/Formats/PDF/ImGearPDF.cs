using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Vector;
using App.Pdf.Native;
using FilterDefinitions;
using Imaging;
using PdfConversion;

namespace ImageGear.Formats.PDF
{
	///
	/// 
	/// The ImGearPDF static class represents an entry point into the API for all functions 
	/// related to PDF format.
	/// 
	/// 
	/// <category>Vector</category>
    public sealed class ImGearPDF
    {
		///
		/// 
		/// Constructor for internal purposes only.
		/// 
		/// 
		public ImGearPDF() {}
		/// <summary>
		/// Initialize compares resourcePath with this same lookup value to tell whether it has been
		/// set yet. It only derives a path from the assembly location while the field still holds
		/// this starting value.
		/// </summary>
		private static string resourcePath = EngineStrings.GetString(1958999599);

        private static readonly string pdfEngineResourcePath = QuaternaryStrings.Lookup(1958999593);
        private static readonly string psConverterResourcePath = PathStrings.GetText(1958999593);

		/// <summary>
		/// Holds one PdfEngine per managed thread id. Initialize and Terminate lock this list for
		/// their whole body, and FindThreadEntry relies on its callers holding that lock.
		/// </summary>
		private static ArrayList threadEngines = new ArrayList();

		/// <summary>
		/// One converter is shared by all threads. It is created lazily by Initialize and disposed
		/// by Terminate once its InitCount falls to zero. Creation and teardown happen under the
		/// mutex.
		/// </summary>
		private static PdfConverter sharedEncoder = null;
		private static Mutex mutex = new Mutex();

		/// <summary>
		/// 72 points per inch means that at the 96 dpi default one point is 96 / 72 ≈ 1.33 pixels,
		/// and at the 300 dpi print value it is about 4.17 pixels.
		/// </summary>
		private static short pointsPerInch = 72;
		private static short defaultDpi = 96;
		private static short defaultDepth = 24;
		private static short printDpi = 300;
		private static short bitsPerComponent = 8;

		internal static short PointsPerInch {
			get {
				return pointsPerInch;
			}
		}
		internal static short DefaultDpi {
			get {
				return defaultDpi;
			}
		}
		internal static short DefaultDepth {
			get {
				return defaultDepth;
			}
		}
		internal static short PrintDpi {
			get {
				return printDpi;
			}
		}
		internal static short BitsPerComponent {
			get {
				return bitsPerComponent;
			}
		}

///
/// 
/// Host's character encoding used in the PDF wrapper functions.
/// 
/// 
public int HostEncoding
		{
			get { return PdfDocumentHandle.HostEncoding; }
		}

		internal static void LockEngine()
		{
			PdfEngine.Lock();
		}

		internal static void UnlockEngine()
		{
			PdfEngine.Unlock();
		}

		internal static void HandleEngineCatch()
		{
			PdfEngine.HandleCatch();
		}

		internal static void HandleConverterCatch()
		{
			PdfConverter.HandleCatch();
		}

		/// <summary>
		/// Probes the stream with a fixed series of signatures, in order, and returns the first
		/// match. Each probe reads forward and then seeks back, so the next probe starts at the
		/// same offset. Any exception is swallowed, and the default format is returned.
		/// </summary>
		internal static ImGearMetadataFormats DetectMetadataFormat(ByteStream stream)
		{
			long position = 0;
			byte[] bytes = null;
			ASCIIEncoding encoding = new ASCIIEncoding();
			string text;
			ImGearMetadataFormats format = default(ImGearMetadataFormats);

			try
			{
				position = stream.GetPosition();

				stream.SetLockMode(StreamLockMode.None);

				if (stream.HasBytes(4))
				{
					// This is the only numeric probe. The later probes decode the bytes as ASCII
					// and compare them as strings.
					uint signature = (uint)stream.ReadInt32();
					if (signature == 0xC6D3D0C5)
					{
						format = ImGearMetadataFormats.PS;
						return format;
					}
					// Rewind the bytes just read so the next probe sees the same starting bytes.
					stream.Seek( -4, StreamSeekOrigin.Current);
				}
				if (stream.HasBytes(5))
				{
					bytes = stream.ReadBytes(5);
					text = encoding.GetString(bytes);
					if (text == QuaternaryStrings.Lookup(1958999595))
					{
						format = ImGearMetadataFormats.PDF;
						return format;
					}
					stream.Seek( -5, StreamSeekOrigin.Current);
				}
				if (stream.HasBytes(15))
				{
					bytes = stream.ReadBytes(15);
					text = encoding.GetString(bytes);
					if (text == SecondaryStrings.Lookup(1958999595))
					{
						format = ImGearMetadataFormats.PDF;
						return format;
					}
					stream.Seek( -15, StreamSeekOrigin.Current);
				}
				if (stream.HasBytes(2))
				{
					bytes = stream.ReadBytes(2);
					text = encoding.GetString(bytes);
					if (text == SecondaryStrings.Lookup(1958999594))
					{
						format = ImGearMetadataFormats.PS;
						return format;
					}
					stream.Seek( -2, StreamSeekOrigin.Current);
				}
				if (stream.GetLength() >= 9)
				{
					bytes = stream.ReadBytes(9);
					text = encoding.GetString(bytes);
					// A 9-byte match is reported as PS only if HasPdfSignature finds no PDF
					// markers. HasPdfSignature restores the position it was given, so the seek
					// below still rewinds correctly.
					if (text == TertiaryStrings.Lookup(1958999595) && !HasPdfSignature(stream))
					{
						format = ImGearMetadataFormats.PS;
						return format;
					}
					stream.Seek( -9, StreamSeekOrigin.Current);
				}
				if(stream.HasBytes(512))
				{
					bytes = stream.ReadBytes(512);
					// The loop stops early so that bytes[i + 4] stays inside the 512-byte buffer,
					// provided the lookup string has at least five characters. Each of the five
					// comparisons indexes a character from it.
					for(int i = 0; i < bytes.Length - StringTableOne.GetString(1958999595).Length; i++)
					{
						if (bytes[i] == PrimaryStrings.Lookup(1958999595)[0] &&
							bytes[i + 1] == StringTableTwo.GetString(1958999595)[1] &&
							bytes[i + 2] == StringTableOne.GetString(1958999595)[2] &&
							bytes[i + 3] == EngineStrings.GetString(1958999595)[3] &&
							bytes[i + 4] == QuaternaryStrings.Lookup(1958999595)[4])
						{
							format = ImGearMetadataFormats.PDF;
							return format;
						}
					}
					stream.Seek( -512, StreamSeekOrigin.Current);
				}
			}
			catch (ImGearException)
			{
			}
			catch (Exception)
			{
			}
			finally
			{
				// This runs on every early return as well, so the caller's stream position is
				// always restored.
				stream.Seek(position, StreamSeekOrigin.Begin);
			}

			return format;
		}

		/// <summary>
		/// Scans only the first 4096 bytes from the start of the stream, whatever the current
		/// position is, and then puts the position back. Returns true only when the first marker is
		/// present, the second appears at or after it, and the third appears nowhere in the scanned
		/// text.
		/// </summary>
		internal static bool HasPdfSignature(ByteStream stream)
		{
			long position;
			string text;
			int index;
			bool found;
			long length;
			byte[] buffer;
			ASCIIEncoding encoding;

			position = stream.GetPosition();
			stream.SetPosition(0);
			// Example: a 1000-byte stream gives a 1000-byte buffer, while a 10000-byte stream is
			// capped at 4096.
			length = Math.Min(4096, stream.GetLength());
			buffer = new byte[length];
			stream.Read(buffer, 0, (int)length);

			encoding = new System.Text.ASCIIEncoding();
			text = encoding.GetString(buffer);
			// The text is normalised before any marker search, so every IndexOf below runs on the
			// replaced text.
			text = text.Replace(EngineStrings.GetString(1958999594), TertiaryStrings.Lookup(1958999594));

			index = text.IndexOf(StringTableThree.GetString(1958999595), 0);
			found = false;

			if(index >= 0)
			{
				index = text.IndexOf(EngineStrings.GetString(1958999593), index);
				if(index >= 0)
				{
					if(text.IndexOf(EngineStrings.GetString(1958999592)) < 0)
					{
						found = true;
					}
				}
			}

			stream.SetPosition(position);

			return found;
		}

		/// <summary>
		/// Returns whether a page can be saved with the given compression. PDF pages allow only
		/// Uncompressed. Vector pages and null pages give false. Raster pages are decided by bit
		/// depth. Any exception, and any depth not listed (for example 16), gives false.
		/// </summary>
		internal static bool CanCompressPage(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions options)
		{
			bool result;

			result = false;
			try
			{
				if(page is ImGearPDFPage)
				{
					if(compression == ImGearCompressions.Uncompressed)
						result = true;
				}
				else if(!(page is ImGearVectorPage) && page != null)
				{
					switch(page.DIB.BitDepth)
					{
						case 1:
							// Only 1-bit images may use the fax schemes and JBIG2.
							if(compression == ImGearCompressions.RunLength ||
								compression == ImGearCompressions.Deflate ||
								compression == ImGearCompressions.JPEG ||
								compression == ImGearCompressions.Fax ||
								compression == ImGearCompressions.JBIG2 ||
								compression == ImGearCompressions.FaxGroup4 ||
								(ImGearFileFormats.Filters.Contains(ImGearFormats.TIFF) &&
									compression == ImGearCompressions.TIFFg4) ||
								compression == ImGearCompressions.JPEG2000)
							{
								result = true;
							}
							break;

						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
						case 7:
							if(compression == ImGearCompressions.RunLength ||
								compression == ImGearCompressions.Deflate ||
								compression == ImGearCompressions.JPEG ||
								(ImGearFileFormats.Filters.Contains(ImGearFormats.TIFF) &&
									compression == ImGearCompressions.TIFFg4) ||
								compression == ImGearCompressions.JPEG2000)
							{
								result = true;
							}
							break;

						case 8:
							// Grayscale 8-bit images additionally allow LZW, and palette 8-bit
							// images do not. Both allow JPEG2000.
							if(PaletteHelper.IsGrayscale(page.DIB.Palette))
							{
								if(compression == ImGearCompressions.RunLength ||
									compression == ImGearCompressions.Deflate ||
									compression == ImGearCompressions.JPEG ||
									compression == ImGearCompressions.LempelZivWelch ||
									(ImGearFileFormats.Filters.Contains(ImGearFormats.TIFF) &&
										compression == ImGearCompressions.TIFFg4) ||
									compression == ImGearCompressions.JPEG2000)
								{
									result = true;
								}
							}
							else if(compression == ImGearCompressions.RunLength ||
								compression == ImGearCompressions.JPEG ||
								compression == ImGearCompressions.Deflate ||
								(ImGearFileFormats.Filters.Contains(ImGearFormats.TIFF) &&
									compression == ImGearCompressions.TIFFg4) ||
								compression == ImGearCompressions.JPEG2000)
							{
								result = true;
							}
							break;

						case 24:
						case 32:
							// 24-bit and 32-bit images allow LZW but not JPEG2000, which is the
							// reverse of the palette 8-bit case.
							if(compression == ImGearCompressions.RunLength ||
								compression == ImGearCompressions.Deflate ||
								compression == ImGearCompressions.JPEG ||
								(ImGearFileFormats.Filters.Contains(ImGearFormats.TIFF) &&
									compression == ImGearCompressions.TIFFg4) ||
								compression == ImGearCompressions.LempelZivWelch)
							{
								result = true;
							}
							break;

						default:
							break;
					}
				}
			}
			catch(Exception)
			{
			}
			return result;
		}

		internal static ByteStream ConvertPostScriptStream(ByteStream stream, int first, int count, string name, bool flag)
		{
			// The encoder exists only after Initialize has run with the PS filter registered and
			// valid converter resources. Otherwise this throws instead of converting.
			if(sharedEncoder == null)
				ImGearException.ThrowError(ImGearErrorCodes.PDFCantFindRegistry, PrimaryStrings.Lookup(1958999594));
			return sharedEncoder.ConvertStream(stream, first, count, name, flag);
		}

		internal static string ConvertPostScriptFile(string source, int first, int count, string name, bool flag)
		{
			if(sharedEncoder == null)
				ImGearException.ThrowError(ImGearErrorCodes.PDFCantFindRegistry, StringTableTwo.GetString(1958999594));
			return sharedEncoder.ConvertFile(source, first, count, name, flag);
		}

		//
		// Internal helper functions and objects
		//

		internal static PdfEngine FindThreadEntry(int threadId)
		{
			// Linear search of the registry. Returns null when the thread has no engine.
			foreach(PdfEngine entry in threadEngines)
			{
				if(entry.ThreadId == threadId)
				{
					return entry;
				}
			}
			return null;
		} 

        /// 
        ///<overloads>
        ///<summary>The ImGearPDF class represents an entry point into the API for the PDF format.  This class
        ///cannot be inherited.</summary>
        ///</overloads>
        /// 
        /// <summary>Creates and instance of the <see cref="ImGearFormatPDF"/> structure used to manipulate the file format.</summary>
        /// <returns>Returns an <see cref="IImGearFormat"/> interface which you use to perform regular tasks associated with the format.</returns>
        /// <remarks>In order to use this method, you must first call <a href="ImGearLicense.html">ImGearLicense</a>.<see cref="ImageGear.Core.ImGearLicense.SetLicense"/> to set your ImageGear license.
        /// 
        /// You must also ensure you have ImageGear's DLL files in your PATH.  Once your license has been set, you must
        /// then set PATH to include the directory in which the DLL's reside (for example, set PATH= d:\ImageGear\BIN).
        /// In addition to ImageGear's main DLL files, you must also include the PDF library.</remarks>
        /// <seealso cref="CreatePDFFormat(string libraryPath)">CreatePDFFormat (string libraryPath)</seealso>
        public static IImGearFormat CreatePDFFormat()
        {
            return CreatePDFFormat(EngineStrings.GetString(1958999599));
        }

        ///
        /// <summary>Creates and instance of the <see cref="ImGearFormatPDF"/> structure used to manipulate the file format with
        /// a specific PDF library path.</summary>
        /// <returns>Returns an <see cref="IImGearFormat"/> interface which you use to perform regular tasks associated with the format.</returns>
        /// <remarks>In order to use this method, you must first call <a href="ImGearLicense.html">ImGearLicense</a>.<see cref="ImageGear.Core.ImGearLicense.SetLicense"/> to set your ImageGear license.</remarks>
        /// <seealso cref="CreatePDFFormat()">CreatePDFFormat ()</seealso>
        public static IImGearFormat CreatePDFFormat(string libraryPath)
        {
            // The feature is requested before the license check. The library path is recorded only
            // once licensing has passed.
            ImGearLicense.RequestFeature(LicenseComponent.Pdf, 10);
            bool licensed = ImGearLicense.IsLicensed();
            if (!licensed)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PDFNotSupported, PathStrings.GetText(1958999595));
            }

            ImGearPDFObject.License.SetLibraryPath(libraryPath);

            return PdfFormat.Create();
        }

        /// <summary>Creates and instance of the <see cref="ImGearFormatPS"/> structure used to manipulate the file format.</summary>
        /// <returns>Returns an <see cref="IImGearFormat"/> interface which you use to perform regular tasks associated with the format.</returns>
        /// <remarks>In order to use this method, you must first call <a href="ImGearLicense.html">ImGearLicense</a>.<see cref="ImageGear.Core.ImGearLicense.SetLicense"/> to set your ImageGear license.

        /// 
        /// You must also ensure you have ImageGear's DLL files in your PATH.  Once your license has been set, you must
        /// then set PATH to include the directory in which the DLL's reside (for example, set PATH= d:\ImageGear\BIN).
        /// In addition to ImageGear's main DLL files, you must also include the PDF library.</remarks>
        /// <seealso cref="CreatePSFormat(string libraryPath)">CreatePSFormat (string libraryPath)</seealso>
        public static IImGearFormat CreatePSFormat()
        {
            return CreatePSFormat(PathStrings.GetText(1958999594));
        }

        /// <summary>Creates and instance of the <see cref="ImGearFormatPS"/> structure used to manipulate the file format
        /// with a specific PDF library path.</summary>
        /// <returns>Returns an <see cref="IImGearFormat"/> interface which you use to perform regular tasks associated with the format.</returns>
        /// <remarks>In order to use this method, you must first call <a href="ImGearLicense.html">ImGearLicense</a>.<see cref="ImageGear.Core.ImGearLicense.SetLicense"/> to set your ImageGear license.</remarks>
        /// <seealso cref="CreatePSFormat()">CreatePSFormat ()</seealso>
        public static IImGearFormat CreatePSFormat(string libraryPath)
		{
			ImGearLicense.RequestFeature(LicenseComponent.Pdf, 10);
			bool licensed = ImGearLicense.IsLicensed();
			if (!licensed)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PDFNotSupported, StringTableThree.GetString(1958999594));
			}

			ImGearPDFObject.License.SetLibraryPath(libraryPath);

			// PS shares the PDF license and library path, but it is created through a different
			// factory from CreatePDFFormat.
			return PdfFormatDriver.CreateInstance();
		}


        /// <summary>Initializes the format encoder.  This method must be called before using any other element of the PDF API.</summary>
        /// <remarks>Note that this method only needs to be called once per process.</remarks>
        /// <seealso cref="Initialize(string resourcePath)">Initialize (string resourcePath)</seealso>
        /// <seealso cref="ImageGear.Formats.PDF.ImGearPDF.Terminate"/>
        public static void Initialize()
        {
            Initialize(StringTableThree.GetString(1958999593));
        }

        /// <summary>Initializes the format encoder.  This method must be called before using any other element of the PDF API.</summary>
        /// <param name="resourcePath">Refers to the directory where the encoder is to look for the fonts and encoding files, if applicable, to
        /// be used by the format encoder, if a trail "\" was not appended to the string value of this parameter, it will implicitly
        /// be added during the runtime of this function.  If the filenames do not exist in the specified <paramref name="resourcePath"/> then
        /// the format will not be able to encode text.  Also, once calling this method, multiple calls to <a href="ImGearPDF.html">ImGearPDF.</a><see cref="Initialize()"/> is
        /// valid without calling <a href="ImGearPDF.html">ImGearPDF.</a><see cref="Terminate"/>.  Only the first call to <a href="ImGearPDF.html">ImGearPDF.</a><see cref="Initialize()"/> 
        /// should then take the
        /// <paramref name="resourcePath"/> into account until <a href="ImGearPDF.html">ImGearPDF.</a><see cref="Terminate"/> is called to reset the state of the encoder.</param>
        /// <remarks>Note that this method only needs to be called once per process.</remarks>
        /// <seealso cref="Initialize()">Initialize ()</seealso>
        /// <seealso cref="ImageGear.Formats.PDF.ImGearPDF.Terminate"/>
        public static void Initialize(string resourcePath)
			{
				int index;
				int threadId;
				PdfEngine pdfEntry;
				PdfEngine psEntry;

				// The registry lock is held across the whole method, so resourcePath updates and
				// engine creation are serialised between threads.
				System.Collections.ArrayList syncRoot = threadEngines;
				System.Threading.Monitor.Enter(syncRoot);
				try
				{
					// With this argument, the path is derived from the assembly location only on
					// the first call. Later calls keep whatever path is already stored.
					if(resourcePath == QuaternaryStrings.Lookup(1958999594))
					{
						if(ImGearPDF.resourcePath == EngineStrings.GetString(1958999599))
						{
							ImGearPDF.resourcePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
							index = ImGearPDF.resourcePath.LastIndexOf(TertiaryStrings.Lookup(1958999593));
							// Keeps the characters up to and including index. Example: a location
							// of length 20 with index 10 gives Remove(11, 9), leaving the first 11
							// characters.
							ImGearPDF.resourcePath = ImGearPDF.resourcePath.Remove(index + 1, ImGearPDF.resourcePath.Length - index - 1);
						}
					}
					else
						ImGearPDF.resourcePath = resourcePath;
					// The suffix is appended once, so the engine and converter resource names
					// concatenated below join onto the directory.
					if(!ImGearPDF.resourcePath.EndsWith(StringTableTwo.GetString(1958999593)))
					{
						ImGearPDF.resourcePath = ImGearPDF.resourcePath + PrimaryStrings.Lookup(1958999593);
					}

					// Engines are keyed by managed thread id, so each thread that uses the API
					// needs its own Initialize and Terminate.
					threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

					if (ImGearFileFormats.Filters.Contains(ImGearFormats.PDF))
                    {
						pdfEntry = FindThreadEntry(threadId);
						// The first call on a thread adds an engine. Repeat calls reinitialize the
						// existing entry instead of adding a second one for the same thread.
						if(pdfEntry == null)
						{
							threadEngines.Add(new PdfEngine(threadId, ImGearPDF.resourcePath + pdfEngineResourcePath));
						}
						else
						{
							pdfEntry.InitializePdf();
						}
					}
                    if (ImGearFileFormats.Filters.Contains(ImGearFormats.PS))
					{
						// PS support depends on this thread already having an engine entry. If the
						// PDF filter is absent and no entry exists, this throws.
						psEntry = FindThreadEntry(threadId);
						if(psEntry == null)
						{
                            ImGearException.ThrowError(ImGearErrorCodes.PDFCantFindRegistry, StringTableOne.GetString(1958999594));
						}

						// If validation fails, no encoder is created and no exception is thrown. A
						// warning is reported only when a handler is attached, and later
						// PostScript conversions will throw.
						if(PdfConverter.ValidateResourceFiles(ImGearPDF.resourcePath + psConverterResourcePath))
						{
							try
							{
								// The mutex is taken inside the registry lock. Callers that take
								// both must use that same order.
								mutex.WaitOne();
								if(sharedEncoder == null)
								{
									sharedEncoder = new PdfConverter(ImGearPDF.resourcePath + psConverterResourcePath);
								}
								else
								{
									sharedEncoder.InitializeEngine();
								}
							}
							finally
							{
								mutex.ReleaseMutex();
							}
						}
						else
						{
							if(ImGearWarning.AddWarning != null)
							{
								ImGearWarning.Report(ImGearErrorCodes.PDFCantFindRegistry, EngineStrings.GetString(1958999598));
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}

        /// <summary>Disposes of data related to the format encoder.  Should be called after all calls
        /// to the format encoder have been made for the process.  For each time this function is called
        /// an opposite Initialize call should have been made.</summary>
        /// <seealso cref="Initialize(string resourcePath)">Initialize (string resourcePath)</seealso>
        /// <seealso cref="Initialize()">Initialize ()</seealso>
        public static void Terminate()
		{
			int threadId;
			PdfEngine entry;

			System.Collections.ArrayList syncRoot = threadEngines;
			System.Threading.Monitor.Enter(syncRoot);
			try
			{
				threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
			
				// first we take care of the encoder
				try
				{
					// The shared encoder's count is decremented on every Terminate call, from any
					// thread. It is disposed only when that count reaches zero.
					mutex.WaitOne();
					if(sharedEncoder != null)
					{
						sharedEncoder.TerminateEngine();
						if(sharedEncoder.InitCount == 0)
						{
							sharedEncoder.Dispose();
							sharedEncoder = null;
						}
					}
				}
				finally
				{
					mutex.ReleaseMutex();
				}

				// now we take care of the per-thread engine registry
				entry = FindThreadEntry(threadId);
				// Only the calling thread's entry is touched, so Terminate must run on the thread
				// that called Initialize. The entry leaves the registry only when its count
				// reaches zero.
				if(entry!=null)
				{
					entry.TerminatePdf();
					if(entry.InitCount == 0)
					{
						entry.Dispose();
						threadEngines.Remove(entry);
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(syncRoot);
			}
		}

		/// <summary>Returns the current state parameters for the device-independent graphics state.</summary>
		/// <returns>Returns a <see cref="ImGearPDEGraphicState"/> object which represents the current state of the
		/// device-independent graphics state.</returns>
		public static ImGearPDEGraphicState GetDefaultGraphicState()
		{
			return GraphicStateFactory.CreateDefaultState();
		}

		// utility conversion functions
		
		/// <summary>Converts a <b>short</b> to a <b>fixed</b> type.</summary>
		/// <param name="value"><b>short</b> value to convert</param>
		/// <returns><b>fixed</b> value of <i>value</i></returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction.</remarks>
		public static int ShortToFixed(short value)
		{
			// Example: 3 becomes 196608, and -1 becomes -65536. Any short fits without overflow.
			return value<<16;
		}

		/// <summary>Converts a <b>fixed</b> value back to a <b>short</b> using
		/// round-to-nearest convention.</summary>
		/// <param name="value"><b>fixed</b> value to convert</param>
		/// <returns><b>short</b> value of <i>value</i></returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction.</remarks>
		public static short FixedRoundToShort(int value)
		{
			// Adding half a unit before shifting rounds halves upward. 1.5 (98304) gives 2, and
			// -1.5 (-98304) gives -1. Integer parts outside the short range are cut down by the
			// cast.
			return (short)((value + 32768) >> 16);
		}

		/// <summary>Converts a <b>fixed</b> value back to a <b>short</b> by
		/// truncating the fraction.</summary>
		/// <param name="value"><b>fixed</b> value to convert</param>
		/// <returns><b>short</b> value of <i>value</i></returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction.</remarks>
		public static short FixedTruncToShort(int value)
		{
			// An arithmetic shift rounds toward negative infinity, so -1.5 (-98304) gives -2, not
			// -1.
			return (short)(value>>16);
		}

		/// <summary>Converts an <b>int</b> to a <b>fixed</b> type.</summary>
		/// <param name="value"><b>int</b> value to convert</param>
		/// <returns><b>fixed</b> value of <i>value</i></returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction. If the
		/// <i>value</i> exceeds the limits of a <b>fixed</b> type <b>Int32.MaxValue</b>
		/// or <b>Int32.MinValue</b> is returned.</remarks>
		public static int IntToFixed(int value)
		{
			int result = 0;

			// -32768 << 16 would equal Int32.MinValue anyway, so the clamp changes results only
			// below -32768 and above 32767. Example: 100 gives 6553600.
			if(value < -32767)
			{
				result = Int32.MinValue;
			}
			else if(value > 32767)
			{
				result = Int32.MaxValue;
			}
			else
			{
				result = value<<16;
			}

			return result;
		}

		/// <summary>Converts a <b>fixed</b> value back to an <b>int</b>
		/// using round-to-nearest convention.</summary>
		/// <param name="value"><b>fixed</b> value to convert</param>
		/// <returns><b>int</b> value of <i>value</i> rounded to the nearest value</returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction.</remarks>
		public static int FixedRoundToInt(int value)
		{
			int result = 0;
			
			// Same rounding as FixedRoundToShort but without the narrowing cast. For example,
			// 98304 gives 2.
			result = (value + 32768) >> 16;
			
			return result;
		}

		/// <summary>Converts a <b>fixed</b> value back to an <b>int</b>
		/// by truncating the fraction.</summary>
		/// <param name="value"><b>fixed</b> value to convert</param>
		/// <returns><b>int</b> value of <i>value</i></returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction.</remarks>
		public static int FixedTruncToInt(int value)
		{
			int result = 0;
			
			result = value >> 16;
			
			return result;
		}

		/// <summary>Converts a <b>fixed</b> value to a <b>double</b> without
		/// a loss of information.</summary>
		/// <param name="value"> <b>fixed</b> value to convert</param>
		/// <returns><b>double</b> value of <i>value</i></returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction.</remarks>
		public static double FixedToDouble(int value)
		{
			double result = 0D;
			
			// This is exact, because 65536 is a power of two and every int fits in a double's
			// mantissa. Example: 98304 gives 1.5.
			result = (value / 65536.0d);
			
			return result;
		}

		/// <summary>Converts a <b>double</b> value back to a <b>fixed</b>
		/// using round-to-nearest convention.</summary>
		/// <param name="value"> <b>double</b> value to convert</param>
		/// <returns><b>fixed</b> value of <i>value</i> rounded to the nearest value</returns>
		/// <remarks>A <b>fixed</b> value is a 32-bit value with a 16-bit
		/// signed integer followed by a 16 bit unsigned fraction.</remarks>
		public static int DoubleToFixed(double value)
		{
			int result = 0;
			
			// Floor(x + 0.5) rounds halves upward. Example: 0.1 gives 6553.6 + 0.5, floored to
			// 6554. Only values within the 16-bit integer range give a meaningful result, because
			// out-of-range double-to-int casts are unspecified in unchecked C#.
			result = (int)Math.Floor(value * 65536.0d + .5d);
			
			return result;
		}

		/// <summary>
		/// Native flags are passed as 0 or 1 in a ushort.
		/// </summary>
		internal static ushort ToPdfFlag(bool value)
		{
			if(!value)
			{
				return 0;
			}
			return 1;
		}
	}
}
