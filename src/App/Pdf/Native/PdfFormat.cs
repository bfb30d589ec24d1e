/*
 * Describes PDF as an ImageGear format driver. The constructor fills the identity fields and
 * registers nineteen named control parameters with defaults. BuildOptions copies those parameter
 * values into a private SaveOptions object, and the load methods expect that object back so they
 * can read the document password. Each load opens the stream through
 * FilterDefinitions.PdfDocumentHandle: GetPageCount and LoadPage dispose the handle before
 * returning, while LoadDocument hands it to an ImGearPDFDocument with null placeholder pages for
 * the chosen range. SavePage defers to ImGearPDF.CanCompressPage, and LoadRasterPage returns null.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace App.Pdf.Native
{
    class PdfFormat : FormatDriverBase
    {
        /// <summary>
        /// The constructor is private, so instances come only from Create; the basic fields are set
        /// before the parameter list is filled.
        /// </summary>
        PdfFormat()
        {
            // fill the basic parameters
            FillBasicParameters();

            // fill the control parameters
            FillControlParameters();
        }

        public static IImGearFormat Create()
        {
            return new PdfFormat();
        }

        private void FillBasicParameters()
        {
            // The ID is the PDF format constant; the name, full name, default extension and MIME
            // type are read from string tables.
            m_ID = ImGearFormats.PDF;
            m_Name = PdfConversion.SecondaryStrings.Lookup(1958999583);
            m_FullName = PdfConversion.TertiaryStrings.Lookup(1958999559);
            m_DefaultExtension = PdfConversion.StringTableTwo.GetString(1958999553);
            m_MIMEType = PdfConversion.EngineStrings.GetString(1958999552);
        }
        private void FillControlParameters()
        {
            // Registers nineteen parameters, and each default's type decides which cast
            // BuildOptions can apply. For example, the key registered with default 0 below is read
            // back for PageWidth with an (int) cast.
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.QuaternaryStrings.Lookup(1958999560), ImGearPDFTextEncoding.NONE));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.QuaternaryStrings.Lookup(1958999567), false));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.QuaternaryStrings.Lookup(1958999592), 0));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.QuaternaryStrings.Lookup(1958999566), 0));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.QuaternaryStrings.Lookup(1958999565), (int)ImGearPDF.PointsPerInch));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.TertiaryStrings.Lookup(1958999565), (int)ImGearPDF.PointsPerInch));
            // Save flags default to FULL combined with COLLECT_GARBAGE.
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.EngineStrings.GetString(1958999559), ImGearPDFSaveFlags.FULL | ImGearPDFSaveFlags.COLLECT_GARBAGE));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.QuaternaryStrings.Lookup(1958999552), (int)ImGearPDF.PrintDpi));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.TertiaryStrings.Lookup(1958999558), (int)ImGearPDF.PrintDpi));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.EngineStrings.GetString(1958999565), (int)ImGearPDF.DefaultDepth));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableThree.GetString(1958999553), (int)ImGearPDF.BitsPerComponent));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableOne.GetString(1958999562), PdfConversion.StringTableThree.GetString(1958999593)));
            // Smoothing defaults to TEXT, IMAGE and BICUBIC together, and the compression entry
            // below defaults to Deflate.
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableTwo.GetString(1958999552), ImGearPDFSmoothFlags.TEXT | ImGearPDFSmoothFlags.IMAGE | ImGearPDFSmoothFlags.BICUBIC));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableOne.GetString(1958999564), ImGearCompressions.Deflate));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableOne.GetString(1958999555), false));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableOne.GetString(1958999554), 0));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableOne.GetString(1958999553), 0));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.StringTableOne.GetString(1958999552), (int)ImGearPDF.PointsPerInch));
            m_Parameters.AddParameter(new ImGearControlParameter(PdfConversion.SecondaryStrings.Lookup(1958999582), 1));
        }

        /// <summary>
        /// Creates a fresh SaveOptions from the current parameter values on each call, so an
        /// options object that was already returned keeps the values it copied.
        /// </summary>
        public override ExportOptionsBase BuildOptions()
        {
            PdfFormat.SaveOptions save_options = new PdfFormat.SaveOptions();

            // Each line unboxes Value, so a stored value of a type that does not fit the target
            // field throws InvalidCastException; enum fields such as TextEncoding need a stored
            // value of that enum or its underlying type.
            save_options.TextEncoding = (ImGearPDFTextEncoding)this.m_Parameters.GetByName(PdfConversion.EngineStrings.GetString(1958999564)).Value;
            save_options.IndependentPagesize = (bool)this.m_Parameters.GetByName(PdfConversion.TertiaryStrings.Lookup(1958999564)).Value;
            save_options.PageWidth = (int)this.m_Parameters.GetByName(PdfConversion.QuaternaryStrings.Lookup(1958999592)).Value;
            save_options.PageHeight = (int)this.m_Parameters.GetByName(PdfConversion.PrimaryStrings.Lookup(1958999558)).Value;
            save_options.ResolutionX = (int)this.m_Parameters.GetByName(PdfConversion.PathStrings.GetText(1958999600)).Value;
            save_options.ResolutionY = (int)this.m_Parameters.GetByName(PdfConversion.StringTableTwo.GetString(1958999555)).Value;
            save_options.SaveFlags = (ImGearPDFSaveFlags)this.m_Parameters.GetByName(PdfConversion.SecondaryStrings.Lookup(1958999581)).Value;
            save_options.PrintResolutionX = (int)this.m_Parameters.GetByName(PdfConversion.StringTableOne.GetString(1958999559)).Value;
            save_options.PrintResolutionY = (int)this.m_Parameters.GetByName(PdfConversion.StringTableThree.GetString(1958999552)).Value;
            save_options.Depth = (int)this.m_Parameters.GetByName(PdfConversion.EngineStrings.GetString(1958999565)).Value;
            save_options.PrintDepth = (int)this.m_Parameters.GetByName(PdfConversion.TertiaryStrings.Lookup(1958999557)).Value;
            // A null parameter value gives a null Password, which the load methods pass unchanged
            // to OpenFromStream.
            save_options.Password = (string)this.m_Parameters.GetByName(PdfConversion.QuaternaryStrings.Lookup(1958999559)).Value;
            save_options.SmoothFlags = (ImGearPDFSmoothFlags)this.m_Parameters.GetByName(PdfConversion.PrimaryStrings.Lookup(1958999577)).Value;
            save_options.DefaultCompression = (ImGearCompressions)this.m_Parameters.GetByName(PdfConversion.PathStrings.GetText(1958999562)).Value;
            save_options.IncRend = (bool)this.m_Parameters.GetByName(PdfConversion.StringTableTwo.GetString(1958999559)).Value;
            save_options.SaveMajor = (int)this.m_Parameters.GetByName(PdfConversion.SecondaryStrings.Lookup(1958999578)).Value;
            save_options.SaveMinor = (int)this.m_Parameters.GetByName(PdfConversion.StringTableOne.GetString(1958999553)).Value;
            save_options.Resolution3D = (int)this.m_Parameters.GetByName(PdfConversion.StringTableThree.GetString(1958999559)).Value;
            save_options.DrawMode = (ImGearPDFPageDrawMode)this.m_Parameters.GetByName(PdfConversion.EngineStrings.GetString(1958999558)).Value;
            
            return save_options;
        }

        public override bool Recognize(ByteStream stream)
        {
            bool result = false;
            // Returns true only when the detector classifies the stream as PDF; every other
            // result, including other recognised formats, gives false.
            if (ImGearPDF.DetectMetadataFormat(stream) == ImGearMetadataFormats.PDF)
            {
                result = true;
            }
            return result;
        }

        public override int GetPageCount(ByteStream stream, ExportOptionsBase options)
        {
            // The cast needs a SaveOptions, and since that class is private to PdfFormat, such
            // objects come from BuildOptions. Options from any other source throw
            // InvalidCastException, and null options fail when Password is read.
            PdfFormat.SaveOptions save_options = (PdfFormat.SaveOptions)options;
            int pages_count = 0;

            FilterDefinitions.PdfDocumentHandle doc = FilterDefinitions.PdfDocumentHandle.OpenFromStream(stream, save_options.Password);
            pages_count = doc.PageCount;
            // The handle is closed right after the count is read; nothing from it is kept.
            doc.Dispose();

            return pages_count;
        }

        public override ImGearRasterPage LoadRasterPage(ByteStream stream, int page, PageSpec pageSpec, ExportOptionsBase params_)
        {
            // Always returns null, whatever the stream or page.
            return null;
        }

        public override ImGearPage LoadPage(ByteStream stream, int page, PageSpec pageSpec, ExportOptionsBase params_)
        {
            PdfFormat.SaveOptions save_options = (PdfFormat.SaveOptions)params_;
            ImGearPDFPage pdf_page;

            // Reopens the stream on each call; the page wrapper is built from doc.GetPage before
            // doc.Dispose runs.
            FilterDefinitions.PdfDocumentHandle doc = FilterDefinitions.PdfDocumentHandle.OpenFromStream(stream, save_options.Password);
            pdf_page = new ImGearPDFPage(doc.GetPage(page), ImGearMetadataFormats.PDF);
            doc.Dispose();

            return pdf_page;
        }

        public override ImGearDocument LoadDocument(ByteStream stream, int page_start, int page_count, PageSpec pageSpec, ExportOptionsBase params_)
        {
            PdfFormat.SaveOptions save_options = (PdfFormat.SaveOptions)params_;

            // Unlike GetPageCount and LoadPage, this handle is not disposed here; it is passed
            // into the returned ImGearPDFDocument.
            FilterDefinitions.PdfDocumentHandle doc = FilterDefinitions.PdfDocumentHandle.OpenFromStream(stream, save_options.Password);
            ImGearPDFDocument document = new ImGearPDFDocument(doc, pageSpec);

            int first_page;

            // Clamps the start into the document. With 10 pages, -3 gives 0, 4 stays 4, and 12
            // gives 9; an empty document gives 0 through Math.Max.
            if (page_start < 0)
            {
                first_page = 0;
            }
            else if (page_start < doc.PageCount)
            {
                first_page = page_start;
            }
            else
            {
                first_page = System.Math.Max(0, doc.PageCount - 1);
            }

            int pages_to_load;

            // A negative or oversized count means load to the end. Starting at 4 of 10 pages, a
            // count of 3 stays 3, while 8 or -1 both become 6; an empty document yields 0.
            if (page_count >= 0 && page_count <= doc.PageCount - first_page)
            {
                pages_to_load = page_count;
            }
            else
            {
                pages_to_load = doc.PageCount - first_page;
            }

            // Adds one null placeholder per page in the range; no page content is read here.
            for (int i = first_page; i < first_page + pages_to_load; i++)
            {
                ImGearPDFDocumentPageArray pages = (ImGearPDFDocumentPageArray)document.Pages;
                pages.AddPage(null);
            }

            // Records the chosen start and length on the document, matching the placeholders just
            // added.
            document.FirstPageIndex = first_page;
            document.LoadedPageCount = pages_to_load;

            return document;
        }

        public override bool SavePage(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions params_)
        {
            // Writes nothing itself; the result is whatever CanCompressPage reports for this page,
            // compression and options.
            return ImGearPDF.CanCompressPage(page, compression, params_);
        }

        /// <summary>
        /// A plain bag of fields filled by BuildOptions; among the load methods, only Password is
        /// read.
        /// </summary>
        class SaveOptions : ExportOptionsBase
        {
            public ImGearPDFTextEncoding TextEncoding;
            public bool IndependentPagesize;
            public int PageWidth;
            public int PageHeight;
            public int ResolutionX;
            public int ResolutionY;
            public ImGearPDFSaveFlags SaveFlags;
            public int PrintResolutionX;
            public int PrintResolutionY;
            public int Depth;
            public int PrintDepth;
            public string Password;
            public ImGearPDFSmoothFlags SmoothFlags;
            public ImGearCompressions DefaultCompression;
            public bool IncRend;
            public int SaveMajor;
            public int SaveMinor;
            public int Resolution3D;
            public ImGearPDFPageDrawMode DrawMode;
        };
    }
}
