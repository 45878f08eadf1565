namespace Bribevia.Windows.Forms.DynamicHelp
{
    /// <summary>
    /// The kind of a help link, read as a number from the LinkType attribute of the context file.
    /// </summary>
    public enum LinkType
    {
        /// <summary>A topic of the help file.</summary>
        HelpTopic = 0,
        /// <summary>An address opened outside the help file.</summary>
        Url = 1
    }
}
