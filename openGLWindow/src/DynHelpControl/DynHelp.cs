using System;
using System.IO;
using System.Windows.Forms;
using Bribevia.Windows.Forms.DynamicHelp;
using commonnet;

namespace DynHelpControl
{
    /// <summary>
    /// The dynamic help pane of the main window: a DynamicHelpViewer whose context is the
    /// keywords the window hands it (the part of the program in use, e.g. "GettingStarted",
    /// "Pack"). Its topics come from Help\DynamicHelp.xml beside the program.
    /// </summary>
    public class DynHelp : UserControl, IDynamicHelpContext
    {
        private DynamicHelpViewer dynamicHelpViewer1;
        private IDynamicHelpHost _host;
        private string[] _context = new string[0];

        public DynHelp()
        {
            this.dynamicHelpViewer1 = new DynamicHelpViewer();
            this.dynamicHelpViewer1.Dock = DockStyle.Fill;
            this.dynamicHelpViewer1.Name = "dynamicHelpViewer1";
            this.Controls.Add(this.dynamicHelpViewer1);
            this.Name = "DynHelp";

            string helpDir = Path.Combine(RaldezaUtil.Stratadir, "Help");
            string contextFile = Path.Combine(helpDir, "DynamicHelp.xml");
            if (File.Exists(contextFile))
            {
                this.dynamicHelpViewer1.Initialize(this, contextFile, Path.Combine(helpDir, "index.htm"), helpDir);
            }
        }

        /// <summary>The keywords of the current context.</summary>
        public string[] Context
        {
            get { return (string[])_context.Clone(); }
        }

        public DynamicHelpViewer Viewer
        {
            get { return this.dynamicHelpViewer1; }
        }

        /// <summary>Shows the help links of a new context.</summary>
        public void SetContext(string[] context)
        {
            _context = (context == null) ? new string[0] : (string[])context.Clone();
            if (_host != null)
            {
                _host.ContextChanged();
            }
        }

        void IDynamicHelpContext.Initialize(IDynamicHelpHost host)
        {
            _host = host;
        }

        void IDynamicHelpContext.QueryContext(KeywordCollection keywords, AttributeValueCollection attributes)
        {
            foreach (string keyword in _context)
            {
                if (!String.IsNullOrEmpty(keyword) && !keywords.ContainsKey(keyword))
                {
                    keywords.Add(keyword);
                }
            }
        }
    }
}
