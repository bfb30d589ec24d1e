/*
 * Tests PDF/A-1b preflight on small PDFs built from object strings. The object strings are
 * referenced as if numbered from 1 in the order given, so the catalog is object 1 and Kids is
 * object 2. Verify loads every page of the built file and runs VerifyCompliance over the requested
 * page range. The tests check the report code, the order and text of the records, and that font
 * checks are limited to the pages in range.
 */
using System.Linq;
using ImageGear.Formats;
using Xunit;

namespace ImageGear.Formats.PDF.Tests
{
    public class PreflightTests
    {
        /// <summary>
        /// The page tree lists objects 3 and 4 as the two pages.
        /// </summary>
        private const string Kids = "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>";

        /// <summary>A document with catalog /Metadata and no fonts passes with no records.</summary>
        [Fact]
        public void DocumentWithMetadataAndNoFontsPasses()
        {
            ImGearPDFPreflightReport report = Verify(0, 2,
                "<< /Type /Catalog /Pages 2 0 R /Metadata 5 0 R >>", Kids,
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 100 100] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 100 100] >>",
                TestFiles.Stream("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"/>"));
            Assert.Equal(ImGearPDFPreflightReportCodes.OK, report.Code);
            Assert.Empty(report.Records);
        }

        /// <summary>Missing metadata and a non-embedded font fail; a page range sees only its own pages' fonts.</summary>
        [Fact]
        public void MissingMetadataAndNonEmbeddedFontFailOverTheCheckedPages()
        {
            // Page object 3 uses Helvetica, which has no font descriptor and so is not embedded.
            // Page object 4 uses a TrueType font whose descriptor points to a FontFile2 stream,
            // object 8.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>", Kids,
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 100 100] /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 100 100] /Resources << /Font << /F2 6 0 R >> >> >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Type /Font /Subtype /TrueType /BaseFont /Embedded /FontDescriptor 7 0 R >>",
                "<< /Type /FontDescriptor /FontName /Embedded /FontFile2 8 0 R >>",
                TestFiles.Stream("font")
            };

            ImGearPDFPreflightReport all = Verify(0, 2, objects);
            Assert.Equal(ImGearPDFPreflightReportCodes.NOT_COMPLIANT, all.Code);
            // The records come in a fixed order, missing metadata first and then the font; neither
            // has nested records.
            Assert.Equal(new[] { ImGearPDFPreflightReportCodes.METADATA_MISSING, ImGearPDFPreflightReportCodes.FONT_NOT_EMBEDDED },
                all.Records.Select(r => r.Code).ToArray());
            Assert.Contains("Metadata", all.Records[0].Description);
            Assert.Contains("Helvetica", all.Records[1].Description);
            Assert.All(all.Records, r => Assert.Empty(r.Records));

            // Checking only index 1, the page with the embedded font, leaves just the metadata
            // record.
            ImGearPDFPreflightReport second = Verify(1, 1, objects);
            Assert.Equal(ImGearPDFPreflightReportCodes.NOT_COMPLIANT, second.Code);
            Assert.Equal(ImGearPDFPreflightReportCodes.METADATA_MISSING, Assert.Single(second.Records).Code);

            // Swapping the Kids order makes object 4 page 0, so checking that page alone also
            // gives only the metadata record.
            objects[1] = "<< /Type /Pages /Kids [4 0 R 3 0 R] /Count 2 >>";
            Assert.Single(Verify(0, 1, objects).Records);
        }

        private static ImGearPDFPreflightReport Verify(int startPage, int pageCount, params string[] objects)
        {
            FormatDriverBase driver = TestFiles.PdfDriver();
            // The document is disposed when Verify returns, after VerifyCompliance has built the
            // report.
            using (ImGearPDFDocument document = (ImGearPDFDocument)driver.LoadDocument(
                new ByteStream(TestFiles.Pdf(objects)), 0, -1, null, driver.BuildOptions()))
                return new ImGearPDFPreflight(document).VerifyCompliance(ImGearPDFPreflightProfile.PDFA_1B_2005, startPage, pageCount);
        }
    }
}
