/*
 * Declares two native page-drawing entry points and a nested builder that writes text runs as a
 * PDF text object. Callers must call Begin first, because it creates the builder, then AddText for
 * each run, End, and GetContent. Dispose drops the builder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using ImageGear.Formats.PDF;

namespace FilterDefinitions
{
    internal partial class PdfPage
    {
        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_DrawRect")]
        private static extern int NativeDrawRect(IntPtr page, ref ImGearRect source, ref ImGearRect destination, uint flags, IntPtr deviceContext, IntPtr bitmapHandle, IntPtr reserved, uint colorFormat, byte red, byte green, byte blue, bool transparent, uint drawMode, uint drawFlags, uint smoothFlags);

        [DllImport("IGPDF19nu.dll", EntryPoint = "CPDPage_DrawRectBytes")]
        private static extern int NativeDrawRectBytes(IntPtr page, ref ImGearRect source, ref ImGearRect destination, uint flags, IntPtr deviceContext, byte[] buffer, int stride, IntPtr reserved, uint colorFormat, byte red, byte green, byte blue, bool transparent, uint drawMode, uint drawFlags);

        /// <summary>Lays out free text as a content stream: one line per text run, from the top of a rectangle.</summary>
        private class FreeTextLayout : IDisposable
        {
            private readonly double margin;
            private readonly ImGearPDFFixedRect rect;
            private StringBuilder content;
            private double y;

            public FreeTextLayout(double lineWidth, ImGearPDFFixedRect rect)
            {
                this.margin = lineWidth;
                this.rect = rect;
            }

            public void Begin()
            {
                content = new StringBuilder("BT\n");
                // The first baseline starts one margin below the rectangle top: a top of 700 with
                // a margin of 2 gives 698.
                y = ImGearPDF.FixedToDouble(rect.Top) - margin;
            }

            public void AddText(PdfDocumentHandle document, ImGearPDFBasDict dict, string text, string fontName, float size, int style, byte red, byte green, byte blue)
            {
                // Each run moves down by its own font size before it is placed, so a 12-point
                // first run sits at 686.
                y -= size;
                // Colour bytes are scaled to the 0–1 range. Invariant culture keeps '.' as the
                // decimal separator, which the PDF syntax requires.
                content.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} rg /F1 {3} Tf 1 0 0 1 {4} {5} Tm (", red / 255.0, green / 255.0, blue / 255.0, size, ImGearPDF.FixedToDouble(rect.Left) + margin, y);
                // Backslashes are escaped first, so the backslashes added for parentheses are not
                // doubled.
                content.Append(text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj\n");
            }

            public void End()
            {
                content.Append("ET\n");
            }

            public void GetContent(ref string text)
            {
                // Appends to the caller's string instead of replacing it.
                text += content.ToString();
            }

            public void Dispose()
            {
                content = null;
            }
        }

        /// <summary>The index of each style key of a text run.</summary>
        private static class LookupIndexes
        {
            public static Dictionary<string, int> IndexByKey { get; set; }
        }
    }
}
