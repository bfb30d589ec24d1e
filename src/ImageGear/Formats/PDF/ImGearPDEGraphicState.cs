using System;
using FilterDefinitions;

namespace ImageGear.Formats.PDF
{
    /// <summary>A device-independent graphics state.</summary>
    public class ImGearPDEGraphicState
    {
        internal ImGearPDEGraphicState(GraphicStateData data)
        {
            FillColorSpace = new ImGearPDFAtom(data.FillColorSpace);
            FillColor = (int[])data.FillColor.Clone();
            StrokeColorSpace = new ImGearPDFAtom(data.StrokeColorSpace);
            StrokeColor = (int[])data.StrokeColor.Clone();
            DashPhase = data.DashPhase;
            Dashes = new int[Math.Max(0, Math.Min(data.DashCount, data.Dashes.Length))];
            Array.Copy(data.Dashes, Dashes, Dashes.Length);
            LineWidth = data.LineWidth;
            MiterLimit = data.MiterLimit;
            Flatness = data.Flatness;
            LineCap = data.LineCap;
            LineJoin = data.LineJoin;
            RenderIntent = new ImGearPDFAtom(data.RenderIntent);
        }

        /// <summary>Gets the name of the fill color space.</summary>
        public ImGearPDFAtom FillColorSpace { get; }

        /// <summary>Gets the fill color components (fixed-point).</summary>
        public int[] FillColor { get; }

        /// <summary>Gets the name of the stroke color space.</summary>
        public ImGearPDFAtom StrokeColorSpace { get; }

        /// <summary>Gets the stroke color components (fixed-point).</summary>
        public int[] StrokeColor { get; }

        /// <summary>Gets the dash phase (fixed-point).</summary>
        public int DashPhase { get; }

        /// <summary>Gets the dash array (fixed-point).</summary>
        public int[] Dashes { get; }

        /// <summary>Gets the line width (fixed-point).</summary>
        public int LineWidth { get; }

        /// <summary>Gets the miter limit (fixed-point).</summary>
        public int MiterLimit { get; }

        /// <summary>Gets the flatness (fixed-point).</summary>
        public int Flatness { get; }

        /// <summary>Gets the line cap style.</summary>
        public int LineCap { get; }

        /// <summary>Gets the line join style.</summary>
        public int LineJoin { get; }

        /// <summary>Gets the name of the rendering intent.</summary>
        public ImGearPDFAtom RenderIntent { get; }
    }
}
