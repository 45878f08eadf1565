namespace Bribevia.Windows.Forms.DynamicHelp
{
    /// <summary>
    /// Supplies the current help context to a DynamicHelpViewer.
    /// </summary>
    public interface IDynamicHelpContext
    {
        /// <summary>
        /// Hands the provider its host, to be told of context changes and help requests.
        /// </summary>
        void Initialize(IDynamicHelpHost host);

        /// <summary>
        /// Fills the empty collections with the keywords and attribute values of the current
        /// context.
        /// </summary>
        void QueryContext(KeywordCollection keywords, AttributeValueCollection attributes);
    }
}
