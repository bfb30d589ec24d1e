using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ImageGear.Formats;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageGear.Formats.PDF.Tests
{
    /// <summary>Makes the PDF files the tests read, and the drivers behind the licence.</summary>
    internal static class TestFiles
    {
        /// <summary>A PDF of the given objects (object 1 is the catalog), with a correct cross-reference table.</summary>
        public static byte[] Pdf(params string[] objects)
        {
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                // Recorded before the object is written, so the offset points at "n 0 obj".
                // Characters count as bytes because the text is ASCII and is encoded in Latin-1.
                offsets.Add(pdf.Length);
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            int xref = pdf.Length;
            // Entry 0 is the free list head with generation 65535, so /Size is the object count
            // plus one.
            pdf.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Length + 1);
            foreach (int offset in offsets)
                pdf.AppendFormat("{0:D10} 00000 n \n", offset);
            pdf.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Length + 1, xref);
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(pdf.ToString());
        }

        /// <summary>A stream object holding the text.</summary>
        public static string Stream(string content)
        {
            // /Length counts only the content. The newline before endstream is not part of the
            // stream data.
            return string.Format("<< /Length {0} >>\nstream\n{1}\nendstream", content.Length, content);
        }

        /// <summary>A PDF of empty pages of the given sizes (width, height in points).</summary>
        public static byte[] Pages(params int[] sizes)
        {
            // Object 2 (the Pages node) is left null until its kids are known, so page objects
            // start at number 3.
            List<string> objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null };
            StringBuilder kids = new StringBuilder();
            // The sizes are read in pairs of width and height.
            for (int i = 0; i < sizes.Length; i += 2)
            {
                kids.AppendFormat("{0} 0 R ", objects.Count + 1);
                objects.Add(string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] >>", sizes[i], sizes[i + 1]));
            }
            objects[1] = string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", kids, sizes.Length / 2);
            return Pdf(objects.ToArray());
        }

        /// <summary>A one-page PDF of 200 x 100 points, black on its left half and white on its right; pageEntries go into the page dictionary.</summary>
        public static byte[] HalfBlack(string pageEntries = "")
        {
            // The content fills a black 100 x 100 square at the origin, which is the left half of
            // the 200 x 100 media box. pageEntries go before /Contents.
            return Pdf("<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 200 100] " + pageEntries + " /Contents 4 0 R >>",
                Stream("0 0 0 rg 0 0 100 100 re f"));
        }

        /// <summary>The PDF driver, created behind the licence check.</summary>
        public static FormatDriverBase PdfDriver()
        {
            return (FormatDriverBase)App.Pdf.Native.PdfFormat.Create();
        }

        /// <summary>The PostScript driver, created behind the licence check.</summary>
        public static FormatDriverBase PsDriver()
        {
            return (FormatDriverBase)App.Pdf.Native.PdfFormatDriver.CreateInstance();
        }
    }
}
