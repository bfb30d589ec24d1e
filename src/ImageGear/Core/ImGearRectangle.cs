namespace ImageGear.Core
{
    /// <summary>A rectangle with integer coordinates.</summary>
    public class ImGearRectangle : IImGearRectangle
    {
        /// <summary>Creates a rectangle from its left and top coordinates, width and height.</summary>
        public ImGearRectangle(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Right = left + width;
            Bottom = top + height;
        }

        /// <summary>Creates a copy of a rectangle.</summary>
        public ImGearRectangle(IImGearRectangle rectangle)
        {
            Left = rectangle.Left;
            Top = rectangle.Top;
            Right = rectangle.Right;
            Bottom = rectangle.Bottom;
        }

        /// <summary>Gets or sets the left coordinate.</summary>
        public int Left { get; set; }

        /// <summary>Gets or sets the top coordinate.</summary>
        public int Top { get; set; }

        /// <summary>Gets or sets the right coordinate.</summary>
        public int Right { get; set; }

        /// <summary>Gets or sets the bottom coordinate.</summary>
        public int Bottom { get; set; }

        /// <summary>Gets the width.</summary>
        public int Width
        {
            get { return Right - Left; }
        }

        /// <summary>Gets the height.</summary>
        public int Height
        {
            get { return Bottom - Top; }
        }

        /// <summary>Extends the rectangle so that it contains a point.</summary>
        public void Join(ImGearPoint point)
        {
            if (point.X < Left) Left = point.X;
            if (point.X > Right) Right = point.X;
            if (point.Y < Top) Top = point.Y;
            if (point.Y > Bottom) Bottom = point.Y;
        }
    }
}
