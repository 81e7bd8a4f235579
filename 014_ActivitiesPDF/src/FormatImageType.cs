namespace Activities.PDF
{
    /// <summary>
    /// Lists the possible format for images.
    /// </summary>
    public enum FormatImageType
    {
        /// <summary>
        /// Each value maps to an ImageFormat in SystemDrawingPdfImage.Save. A new value needs a
        /// case there or it throws.
        /// </summary>
        bmp = 0,
        emf,
        jpeg,
        png,
        tiff 
    }
}
