namespace ImageGear.Core
{
    /// <summary>A point with integer coordinates.</summary>
    public struct ImGearPoint
    {
        /// <summary>The horizontal coordinate.</summary>
        public int X;

        /// <summary>The vertical coordinate.</summary>
        public int Y;

        /// <summary>Creates a point.</summary>
        public ImGearPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
