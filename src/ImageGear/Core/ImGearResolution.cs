namespace ImageGear.Core
{
    /// <summary>Resolution units.</summary>
    public enum ImGearResolutionUnits
    {
        /// <summary>Dots per inch.</summary>
        INCH
    }

    /// <summary>The resolution of an image, as two fractions.</summary>
    public class ImGearResolution
    {
        /// <summary>Creates a resolution from the numerators and denominators of both directions.</summary>
        public ImGearResolution(int numeratorX, int denominatorX, int numeratorY, int denominatorY, ImGearResolutionUnits units)
        {
            NumeratorX = numeratorX;
            DenominatorX = denominatorX;
            NumeratorY = numeratorY;
            DenominatorY = denominatorY;
            Units = units;
        }

        /// <summary>Gets the numerator of the horizontal resolution.</summary>
        public int NumeratorX { get; }

        /// <summary>Gets the denominator of the horizontal resolution.</summary>
        public int DenominatorX { get; }

        /// <summary>Gets the numerator of the vertical resolution.</summary>
        public int NumeratorY { get; }

        /// <summary>Gets the denominator of the vertical resolution.</summary>
        public int DenominatorY { get; }

        /// <summary>Gets the units.</summary>
        public ImGearResolutionUnits Units { get; }
    }
}
