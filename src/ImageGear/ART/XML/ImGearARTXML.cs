namespace ImageGear.ART.XML
{
    /// <summary>An annotation mark as ART XML describes it.</summary>
    public class ImGearARTMarkXML
    {
        /// <summary>Gets or sets whether the mark is visible.</summary>
        public bool Visible { get; set; }
    }

    /// <summary>A color.</summary>
    public class ImGearARTXMLrgb
    {
        /// <summary>Red.</summary>
        public byte Red { get; set; }
        /// <summary>Green.</summary>
        public byte Green { get; set; }
        /// <summary>Blue.</summary>
        public byte Blue { get; set; }
        /// <summary>Reserved (alpha).</summary>
        public byte Reserved { get; set; }
    }

    /// <summary>A line style.</summary>
    public class ImGearARTXMLline
    {
        /// <summary>Color, or null.</summary>
        public ImGearARTXMLrgb Color { get; set; }
        /// <summary>Dash style.</summary>
        public int Style { get; set; }
        /// <summary>Width.</summary>
        public int Width { get; set; }
    }

    /// <summary>A font.</summary>
    public class ImGearARTXMLfont
    {
        /// <summary>Family name.</summary>
        public string Name { get; set; }
        /// <summary>Size in points.</summary>
        public float Size { get; set; }
        /// <summary>Style bits.</summary>
        public int Style { get; set; }
    }

    /// <summary>A line ending.</summary>
    public class ImGearARTXMLhead
    {
        /// <summary>Kind of ending.</summary>
        public int Type { get; set; }
        /// <summary>Angle in degrees.</summary>
        public int Angle { get; set; }
        /// <summary>Length.</summary>
        public int Length { get; set; }
    }

    /// <summary>A point.</summary>
    public class ImGearARTXMLpoint
    {
        /// <summary>Horizontal coordinate.</summary>
        public int X { get; set; }
        /// <summary>Vertical coordinate.</summary>
        public int Y { get; set; }
    }

    /// <summary>A rectangle.</summary>
    public class ImGearARTXMLrect
    {
        /// <summary>Left.</summary>
        public int X { get; set; }
        /// <summary>Top.</summary>
        public int Y { get; set; }
        /// <summary>Width.</summary>
        public int Width { get; set; }
        /// <summary>Height.</summary>
        public int Height { get; set; }
    }

    /// <summary>A callout point.</summary>
    public class ImGearARTXMLcallout
    {
        /// <summary>Kind of callout.</summary>
        public int Type { get; set; }
        /// <summary>Horizontal coordinate.</summary>
        public int X { get; set; }
        /// <summary>Vertical coordinate.</summary>
        public int Y { get; set; }
    }
}
