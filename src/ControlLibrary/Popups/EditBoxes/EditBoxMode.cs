namespace ControlLibrary.Popups.EditBoxes
{
    /// <summary>
    /// How many lines an edit box accepts.
    /// </summary>
    public enum EditBoxMode
    {
        /// <summary>
        /// Multi-line text.
        /// </summary>
        Text,

        /// <summary>
        /// A single line.
        /// </summary>
        Line,
    }
}
