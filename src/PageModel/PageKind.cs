namespace PageModel
{
    /// <summary>Kinds of pages.</summary>
    internal enum PageKind
    {
        /// <summary>A PDF page.</summary>
        PDF
    }
}
