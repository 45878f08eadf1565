namespace Bribevia.Windows.Forms.DynamicHelp
{
    /// <summary>
    /// The control that shows the help links (DynamicHelpViewer), as the context provider sees it.
    /// </summary>
    public interface IDynamicHelpHost
    {
        /// <summary>
        /// The provider's context (keywords, attributes) has changed; the host queries it again.
        /// </summary>
        void ContextChanged();

        /// <summary>
        /// The provider asks the host to show the help behind a link address.
        /// </summary>
        void HelpRequest(string href);
    }
}
