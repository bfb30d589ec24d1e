namespace ImageGear.Core
{
    /// <summary>A size in pixels.</summary>
    public struct ImGearSize
    {
        /// <summary>The width.</summary>
        public int cX;

        /// <summary>The height.</summary>
        public int cY;
    }
}
