namespace Agent.UI.Extensions {

    /// <summary>
    /// Enum that lists availbale shapes.
    /// </summary>
    public enum Shape {

        /// <summary>
        /// Triangle
        /// </summary>
        Triangle,

        /// <summary>
        /// Circle
        /// </summary>
        Circle
    }
}
