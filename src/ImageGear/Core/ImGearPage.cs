namespace ImageGear.Core
{
    /// <summary>A page of a document.</summary>
    public class ImGearPage
    {
        /// <summary>Gets the bitmap of the page.</summary>
        public ImGearDIB DIB { get; protected set; }

        /// <summary>Gets the metadata of the page.</summary>
        public ImGearMetadataHead Metadata { get; } = new ImGearMetadataHead();
    }

    /// <summary>A page made of pixels.</summary>
    public class ImGearRasterPage : ImGearPage
    {
        /// <summary>Creates a page with a bitmap of the given size, color space and channel depths.</summary>
        /// <param name="width">Width in pixels.</param>
        /// <param name="height">Height in pixels.</param>
        /// <param name="colorSpace">Color space.</param>
        /// <param name="channelDepths">Bits of each channel.</param>
        /// <param name="isPlanar">Unused: channels are always interleaved.</param>
        public ImGearRasterPage(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool isPlanar)
        {
            int bitDepth = 0;
            foreach (int depth in channelDepths)
                bitDepth += depth;
            DIB = new ImGearDIB(width, height, bitDepth, colorSpace);
        }
    }

    /// <summary>A page made of vector graphics.</summary>
    public abstract class ImGearVectorPage : ImGearPage
    {
        internal abstract PageModel.PageKind Kind { get; }
    }

    /// <summary>A document: metadata and pages.</summary>
    public class ImGearDocument
    {
        /// <summary>Gets the metadata of the document.</summary>
        public ImGearMetadataHead Metadata { get; } = new ImGearMetadataHead();
    }
}
