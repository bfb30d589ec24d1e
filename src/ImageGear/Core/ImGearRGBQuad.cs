namespace ImageGear.Core
{
    /// <summary>A palette entry.</summary>
    public struct ImGearRGBQuad
    {
        /// <summary>The red component.</summary>
        public byte Red;

        /// <summary>The green component.</summary>
        public byte Green;

        /// <summary>The blue component.</summary>
        public byte Blue;
    }
}
