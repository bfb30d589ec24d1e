namespace ImageGear.Core
{
    /// <summary>Orientations of an image (numbered as the TIFF Orientation tag).</summary>
    public enum ImGearOrientationModes
    {
        /// <summary>Row 0 at the top, column 0 at the left.</summary>
        TOP_LEFT = 1,
        /// <summary>Rotated by 180 degrees.</summary>
        BOTTOM_RIGHT = 3,
        /// <summary>Row 0 at the right, column 0 at the top.</summary>
        RIGHT_TOP = 6,
        /// <summary>Row 0 at the left, column 0 at the bottom.</summary>
        LEFT_BOTTOM = 8
    }
}
