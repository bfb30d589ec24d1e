namespace ImageGear.Formats
{
    /// <summary>A file format that can be registered in <see cref="ImGearFileFormats.Filters"/>.</summary>
    public interface IImGearFormat
    {
        /// <summary>Gets the format identifier.</summary>
        ImGearFormats ID { get; }
    }
}
