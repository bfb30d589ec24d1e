/*
 * Tests the licence refusal, the driver identities, the option defaults and format recognition for
 * the PDF and PostScript drivers. Every ImGearPDF factory call must throw PDFNotSupported with a
 * non-empty message. Option defaults are read as public fields through reflection by Field.
 * Recognize must tell PDF from PostScript bytes and leave the stream position as it found it.
 * Ascii wraps a string's ASCII bytes in a ByteStream.
 */
using System;
using System.Text;
using ImageGear.Core;
using Xunit;

namespace ImageGear.Formats.PDF.Tests
{
    public class LicenceAndDriverTests
    {
        [Fact]
        public void EveryFormatCreationIsRefusedWithAMessage()
        {
            // Covers both factories, each called with and without a folder argument.
            Func<IImGearFormat>[] creations =
            {
                () => ImGearPDF.CreatePDFFormat(), () => ImGearPDF.CreatePDFFormat("/tmp"),
                () => ImGearPDF.CreatePSFormat(), () => ImGearPDF.CreatePSFormat("/tmp")
            };
            foreach (Func<IImGearFormat> create in creations)
            {
                ImGearException e = Assert.Throws<ImGearException>(() => create());
                Assert.Equal(ImGearErrorCodes.PDFNotSupported, e.ErrorCode);
                Assert.False(string.IsNullOrEmpty(e.Message));
            }
            Assert.False(ImGearLicense.IsLicensed());
        }

        [Fact]
        public void DriversHaveTheirIdentity()
        {
            FormatDriverBase pdf = TestFiles.PdfDriver();
            Assert.Equal(ImGearFormats.PDF, pdf.ID);
            // Comparing arrays checks all four identity strings in one assertion and shows the
            // whole mismatch.
            Assert.Equal(new[] { "PDF", "Adobe PDF (Portable Document Format)", "pdf", "application/pdf" },
                new[] { pdf.Name, pdf.FullName, pdf.DefaultExtension, pdf.MIMEType });
            FormatDriverBase ps = TestFiles.PsDriver();
            Assert.Equal(ImGearFormats.PS, ps.ID);
            Assert.Equal(new[] { "PS", "Adobe PS (Adobe PostScript)", "ps", "application/postscript" },
                new[] { ps.Name, ps.FullName, ps.DefaultExtension, ps.MIMEType });
        }

        [Fact]
        public void OptionsHoldTheParameterDefaults()
        {
            // The options are held as object because every value below is read by field name
            // through Field.
            object pdf = TestFiles.PdfDriver().BuildOptions();
            Assert.Equal(72, Field<int>(pdf, "ResolutionX"));
            Assert.Equal(72, Field<int>(pdf, "ResolutionY"));
            Assert.Equal(300, Field<int>(pdf, "PrintResolutionX"));
            Assert.Equal(8, Field<int>(pdf, "PrintDepth"));
            Assert.Equal("", Field<string>(pdf, "Password"));
            // The PDF smoothing default combines three flags; the PostScript default below is
            // NONE.
            Assert.Equal(ImGearPDFSmoothFlags.TEXT | ImGearPDFSmoothFlags.IMAGE | ImGearPDFSmoothFlags.BICUBIC, Field<ImGearPDFSmoothFlags>(pdf, "SmoothFlags"));
            Assert.Equal(ImGearPDFSaveFlags.FULL | ImGearPDFSaveFlags.COLLECT_GARBAGE, Field<ImGearPDFSaveFlags>(pdf, "SaveFlags"));
            Assert.Equal(ImGearCompressions.Deflate, Field<ImGearCompressions>(pdf, "DefaultCompression"));
            Assert.Equal(ImGearPDFPageDrawMode.NORMAL, Field<ImGearPDFPageDrawMode>(pdf, "DrawMode"));

            object ps = TestFiles.PsDriver().BuildOptions();
            Assert.Equal(ImGearPSType.POSTSCRIPT, Field<ImGearPSType>(ps, "Type"));
            Assert.Equal(ImGearPSLevel.LEVEL_3, Field<ImGearPSLevel>(ps, "Level"));
            Assert.Equal(24, Field<int>(ps, "Depth"));
            Assert.Equal("", Field<string>(ps, "JobOptionsFile"));
            Assert.True(Field<bool>(ps, "AutoPosition"));
            Assert.Equal(ImGearPDFSmoothFlags.NONE, Field<ImGearPDFSmoothFlags>(ps, "SmoothFlags"));
        }

        [Fact]
        public void RecogniseTellsPdfFromPostScriptAndKeepsThePosition()
        {
            FormatDriverBase pdf = TestFiles.PdfDriver();
            FormatDriverBase ps = TestFiles.PsDriver();
            ByteStream pdfStream = Ascii("%PDF-1.4\n%%EOF\n");
            ByteStream psStream = Ascii("%!PS-Adobe-3.0\nshowpage\n");
            // "%PDF-" starts at offset 100 of a 600-byte stream, so PDF recognition must look past
            // the first bytes.
            ByteStream late = Ascii(new string('x', 100) + "%PDF-" + new string('y', 495));
            ByteStream png = new ByteStream(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13 });
            // These bytes are a binary header rather than text, and the PS driver still accepts
            // them.
            ByteStream eps = new ByteStream(new byte[] { 0xC5, 0xD0, 0xD3, 0xC6, 30, 0, 0, 0 });

            // Moving the position to 3 first lets the later check prove that a failed Recognize
            // puts the position back where it was.
            psStream.SetPosition(3);
            Assert.True(pdf.Recognize(pdfStream));
            Assert.True(pdf.Recognize(late));
            Assert.False(pdf.Recognize(psStream));
            Assert.Equal(3, psStream.GetPosition());
            Assert.False(pdf.Recognize(png));
            psStream.SetPosition(0);
            Assert.True(ps.Recognize(psStream));
            Assert.True(ps.Recognize(eps));
            Assert.False(ps.Recognize(pdfStream));
            // The successful scan past 100 bytes still left late at position 0.
            Assert.Equal(0, late.GetPosition());
        }

        /// <summary>
        /// GetField(string) finds public fields only; an unknown name returns null and GetValue
        /// then throws NullReferenceException.
        /// </summary>
        private static T Field<T>(object options, string name)
        {
            return (T)options.GetType().GetField(name).GetValue(options);
        }

        internal static ByteStream Ascii(string text)
        {
            // Encoding.ASCII turns any non-ASCII character into '?'.
            return new ByteStream(Encoding.ASCII.GetBytes(text));
        }
    }
}
