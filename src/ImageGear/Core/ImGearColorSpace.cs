namespace ImageGear.Core
{
    /// <summary>Color space identifiers.</summary>
    public enum ImGearColorSpaceIDs
    {
        /// <summary>Red, green, blue.</summary>
        RGB,
        /// <summary>Gray levels or black and white.</summary>
        MONOCHROME,
        /// <summary>Cyan, magenta, yellow, black.</summary>
        CMYK
    }

    /// <summary>The color space of an image.</summary>
    public class ImGearColorSpace
    {
        /// <summary>Creates a color space.</summary>
        public ImGearColorSpace(ImGearColorSpaceIDs value)
        {
            Value = value;
        }

        /// <summary>Gets the color space identifier.</summary>
        public ImGearColorSpaceIDs Value { get; }
    }
}
