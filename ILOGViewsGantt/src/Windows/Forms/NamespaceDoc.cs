namespace ILOG.Views.Gantt.Windows.Forms {
    // ==============================================================
    // Class NamespaceDoc
    // --------------------------------------------------------------
    /// <include file='gen_doc/doc.xml' path='/ILOG.Views.Doc/Namespace[@name="ILOG.Views.Gantt.Windows.Forms"]/*' />
    /// <internalonly/>
    internal class NamespaceDoc {
    }
}
