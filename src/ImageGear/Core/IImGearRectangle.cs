namespace ImageGear.Core
{
    /// <summary>A rectangle with integer coordinates.</summary>
    public interface IImGearRectangle
    {
        /// <summary>Gets the left coordinate.</summary>
        int Left { get; }

        /// <summary>Gets the top coordinate.</summary>
        int Top { get; }

        /// <summary>Gets the right coordinate.</summary>
        int Right { get; }

        /// <summary>Gets the bottom coordinate.</summary>
        int Bottom { get; }

        /// <summary>Gets the width.</summary>
        int Width { get; }

        /// <summary>Gets the height.</summary>
        int Height { get; }
    }
}
