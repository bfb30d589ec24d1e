namespace ImageGear.Core
{
    /// <summary>A point with double coordinates.</summary>
    public class ImGearDoublePoint
    {
        /// <summary>Gets or sets the horizontal coordinate.</summary>
        public double X { get; set; }

        /// <summary>Gets or sets the vertical coordinate.</summary>
        public double Y { get; set; }
    }
}
