namespace Activities.PDF.Enums
{
    /// <summary>
    /// <para>Represents the available oprions for extraction text strategy.</para>
    /// </summary>
    public enum ExtractionStrategy
    {
        /// <summary>
        /// Will not extract only tables.
        /// </summary>
        None,
        /// <summary>
        /// It extracts text in just one direction.
        /// </summary>
        SimpleText,
        /// <summary>
        /// It extracts text in a interium way (up-down, left-right)
        /// </summary>
        LocationText,
        /// <summary>
        /// The values follow member order, 0 to 3. Inserting a member before this one shifts its
        /// value.
        /// </summary>
        SimpleTextWithoutChekWidth
    }
}
