namespace ImageGear.Core
{
    /// <summary>A color given by its red, green and blue components.</summary>
    public interface IImGearRGBQuad
    {
        /// <summary>Gets or sets the red component.</summary>
        byte Red { get; set; }

        /// <summary>Gets or sets the green component.</summary>
        byte Green { get; set; }

        /// <summary>Gets or sets the blue component.</summary>
        byte Blue { get; set; }

        /// <summary>Gets or sets the reserved (alpha) component.</summary>
        byte Reserved { get; set; }
    }
}
