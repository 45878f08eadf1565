/*
 * Shows context-sensitive help links in an embedded WebBrowser inside a WinForms user control.
 * Initialize stores a context provider, loads the context file into a DynamicHelpRuntime and
 * resolves the help file path. Refresh restarts tmrUpdate, and its tick calls BuildHtml, which
 * asks the provider for keywords and attributes, renders the matching links grouped by link group,
 * and replaces the browser document only when the HTML changed. When that document finishes
 * loading, tmrEvents is restarted and its tick raises ContextChanged once. Link clicks are
 * cancelled in Browser_Navigating and routed through ShowHelp, which raises ShowingHelp and,
 * unless cancelled, opens a help topic or launches the URL.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Bribevia.Windows.Forms.DynamicHelp {
	[DesignerGenerated]
	[DefaultProperty("BorderStyle")]
	[DefaultEvent("ShowingHelp")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(DynamicHelpViewer), "DynamicHelpViewerToolbox")]
	public class DynamicHelpViewer : UserControl, IDynamicHelpHost {

		/// <summary>
		/// Raised from tmrEvents_Tick about one second after a non-empty generated document
		/// finishes loading, not when the host reports a change.
		/// </summary>
		public event EventHandler ContextChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				ContextChangedEvent = (EventHandler)Delegate.Combine(this.ContextChangedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				ContextChangedEvent = (EventHandler)Delegate.Remove(this.ContextChangedEvent, value);
			}
		}

		/// <summary>
		/// Raised by ShowHelp before its default action, so a handler can set CancelDefault to take
		/// over opening the link.
		/// </summary>
		public event EventHandler<ShowingHelpEventArgs> ShowingHelp {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				ShowingHelpEvent = (EventHandler<ShowingHelpEventArgs>)Delegate.Combine(this.ShowingHelpEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				ShowingHelpEvent = (EventHandler<ShowingHelpEventArgs>)Delegate.Remove(this.ShowingHelpEvent, value);
			}
		}

		[DebuggerNonUserCode]
		protected override void Dispose(bool disposing) {
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		[DebuggerStepThrough]
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.Browser = new WebBrowser();
			this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
			this.tmrEvents = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			this.Browser.AllowWebBrowserDrop = false;
			this.Browser.Dock = DockStyle.Fill;
			this.Browser.IsWebBrowserContextMenuEnabled = false;
			this.Browser.Location = new Point(0, 0);
			this.Browser.MinimumSize = new Size(20, 20);
			this.Browser.Name = "Browser";
			this.Browser.Size = new Size(150, 149);
			this.Browser.TabIndex = 0;
			this.Browser.WebBrowserShortcutsEnabled = false;
			this.tmrUpdate.Interval = 1000;
			this.tmrEvents.Interval = 1000;
			base.Controls.Add(this.Browser);
			this.Name = "DynamicHelpViewer";
			base.Size = new Size(150, 149);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The setter moves the Navigating and DocumentCompleted handlers from the old browser to
		/// the new one, so a replaced browser still has its link clicks intercepted.
		/// </summary>
		internal virtual WebBrowser Browser {
			[DebuggerNonUserCode]
			get {
				return this._Browser;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode]
			set {
				if (this._Browser != null) {
					this._Browser.Navigating -= new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.Browser_Navigating);
					this._Browser.DocumentCompleted -= new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.Browser_DocumentCompleted);
				}
				this._Browser = value;
				if (this._Browser != null) {
					this._Browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.Browser_Navigating);
					this._Browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.Browser_DocumentCompleted);
				}
			}
		}

		internal virtual System.Windows.Forms.Timer tmrUpdate {
			[DebuggerNonUserCode]
			get {
				return this._tmrUpdate;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode]
			set {
				if (this._tmrUpdate != null) {
					this._tmrUpdate.Tick -= new EventHandler(this.tmrUpdate_Tick);
				}
				this._tmrUpdate = value;
				if (this._tmrUpdate != null) {
					this._tmrUpdate.Tick += new EventHandler(this.tmrUpdate_Tick);
				}
			}
		}

		internal virtual System.Windows.Forms.Timer tmrEvents {
			[DebuggerNonUserCode]
			get {
				return this._tmrEvents;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			[DebuggerNonUserCode]
			set {
				if (this._tmrEvents != null) {
					this._tmrEvents.Tick -= new EventHandler(this.tmrEvents_Tick);
				}
				this._tmrEvents = value;
				if (this._tmrEvents != null) {
					this._tmrEvents.Tick += new EventHandler(this.tmrEvents_Tick);
				}
			}
		}

		/// <summary>
		/// The timer is not stopped here; BuildHtml stops it, except while the control is hidden,
		/// when it keeps ticking each second until the control is visible.
		/// </summary>
		private void tmrUpdate_Tick(object sender, EventArgs e) {
			this.BuildHtml();
		}

		private void tmrEvents_Tick(object sender, EventArgs e) {
			// Disabled first so each restart of the timer raises ContextChanged only once.
			this.tmrEvents.Enabled = false;
			EventHandler contextChangedEvent = this.ContextChangedEvent;
			if (contextChangedEvent != null) {
				contextChangedEvent(this, new EventArgs());
			}
		}

		private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
			// Only a document assigned by BuildHtml, which sets mBody, counts. Toggling Enabled
			// restarts the 1000 ms countdown, so several completions within a second give one
			// ContextChanged.
			if (this.mBody != null && this.mBody.Length > 0) {
				this.tmrEvents.Enabled = false;
				this.tmrEvents.Enabled = true;
			}
		}

		private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
			// Setting DocumentText loads about:blank, so any URI with the "about:" scheme is
			// left to the browser. Every other navigation is cancelled and passed to ShowHelp
			// instead.
			if (!e.Url.AbsoluteUri.StartsWith("about:", StringComparison.OrdinalIgnoreCase)) {
				e.Cancel = true;
				this.ShowHelp(e.Url.AbsoluteUri);
			}
		}

		/// <summary>
		/// Does not rebuild at once; Refresh restarts the update timer, so the HTML is regenerated
		/// about a second later.
		/// </summary>
		protected void ContextChanged1() {
			this.Refresh();
		}

		void IDynamicHelpHost.ContextChanged() {
			this.ContextChanged1();
		}

		protected void HelpRequest(string href) {
			// The bool result of ShowHelp is discarded for host requests.
			this.ShowHelp(href);
		}

		void IDynamicHelpHost.HelpRequest(string href) {
			this.HelpRequest(href);
		}

		public DynamicHelpViewer() {
			// The string fields start empty so BuildHtml's mBody.CompareTo and the public getters
			// never see null before Initialize. mHelp holds a runtime that has not yet been given
			// a context file.
			this.mHelp = new DynamicHelpRuntime();
			this.mContextFilename = "";
			this.mHelpFilename = "";
			this.mResourcePath = "";
			this.mBody = "";
			this.InitializeComponent();
			base.BorderStyle = BorderStyle.Fixed3D;
			// The container control style is cleared and applied through UpdateStyles.
			this.SetStyle(ControlStyles.ContainerControl, false);
			this.UpdateStyles();
		}

		/// <summary>
		/// This and the following overrides only forward to the base control while hiding the
		/// member from the designer and IntelliSense.
		/// </summary>
		[Description("This property is not relevant for this class.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public new Color BackColor {
			get {
				return base.BackColor;
			}
			set {
				base.BackColor = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("This property is not relevant for this class.")]
		[Browsable(false)]
		public new Image BackgroundImage {
			get {
				return base.BackgroundImage;
			}
			set {
				base.BackgroundImage = value;
			}
		}

		[Browsable(false)]
		[Description("This property is not relevant for this class.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ImageLayout BackgroundImageLayout {
			get {
				return base.BackgroundImageLayout;
			}
			set {
				base.BackgroundImageLayout = value;
			}
		}

		[Browsable(false)]
		[Description("This property is not relevant for this class.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Color ForeColor {
			get {
				return base.ForeColor;
			}
			set {
				base.ForeColor = value;
			}
		}

		[Browsable(false)]
		[Description("This property is not relevant for this class.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Cursor Cursor {
			get {
				return base.Cursor;
			}
			set {
				base.Cursor = value;
			}
		}

		[Description("This property is not relevant for this class.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Font Font {
			get {
				return base.Font;
			}
			set {
				base.Font = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("This property is not relevant for this class.")]
		public new bool AutoSize {
			get {
				return base.AutoSize;
			}
			set {
				base.AutoSize = value;
			}
		}

		[Description("This property is not relevant for this class.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new AutoSizeMode AutoSizeMode {
			get {
				return base.AutoSizeMode;
			}
			set {
				base.AutoSizeMode = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Description("This property is not relevant for this class.")]
		public new bool AutoScroll {
			get {
				return base.AutoScroll;
			}
			set {
				base.AutoScroll = value;
			}
		}

		[Description("This property is not relevant for this class.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Size AutoScrollMinSize {
			get {
				return base.AutoScrollMinSize;
			}
			set {
				base.AutoScrollMinSize = value;
			}
		}

		[Description("This property is not relevant for this class.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new Size AutoScrollMargin {
			get {
				return base.AutoScrollMargin;
			}
			set {
				base.AutoScrollMargin = value;
			}
		}

		/// <summary>
		/// When true, GenerateOutputHtml appends a dump of the keywords and attributes; the change
		/// shows at the next rebuild.
		/// </summary>
		[DefaultValue(typeof(bool), "False")]
		[Category("Behavior")]
		public bool DebugMode {
			get {
				return this.mDebugMode;
			}
			set {
				this.mDebugMode = value;
			}
		}

		/// <summary>
		/// The default matches the Fixed3D set in the constructor, so the designer does not write
		/// it out unless changed.
		/// </summary>
		[DefaultValue(typeof(BorderStyle), "Fixed3D")]
		public new BorderStyle BorderStyle {
			get {
				return base.BorderStyle;
			}
			set {
				base.BorderStyle = value;
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for any null argument and IOException when the context file
		/// does not exist. The provider's Initialize is called before the context file is loaded,
		/// and a new runtime replaces the current one.
		/// </summary>
		public void Initialize(IDynamicHelpContext provider, string contextFile, string helpFile, string resourcePath) {
			string helpFolder = null;
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\HTML Help", false);
			if (provider == null) {
				throw new ArgumentNullException("provider");
			}
			if (contextFile == null) {
				throw new ArgumentNullException("contextFile");
			}
			if (helpFile == null) {
				throw new ArgumentNullException("helpFile");
			}
			if (resourcePath == null) {
				throw new ArgumentNullException("resourcePath");
			}
			if (!File.Exists(contextFile)) {
				string message = string.Format(CultureInfo.CurrentCulture, "File '{0}' does not exist.", new object[]
                {
                    contextFile
                });
				throw new IOException(message);
			}
			this.mContextFilename = contextFile;
			this.mProvider = provider;
			this.mProvider.Initialize(this);
			this.mHelp = new DynamicHelpRuntime();
			this.mHelp.Load(contextFile);
			// A bare file name is looked up as a value under the HTML Help registry key; with
			// helpFile "app.chm" and a value "C:\Help", mHelpFilename becomes "C:\Help\app.chm".
			// Names containing a backslash, or without a registry value, are used as given.
			if (!helpFile.Contains("\\") && registryKey != null) {
				helpFolder = Conversions.ToString(registryKey.GetValue(helpFile));
			}
			if (helpFolder != null && helpFolder.Length > 0) {
				if (!helpFolder.EndsWith("\\")) {
					helpFolder += "\\";
				}
				this.mHelpFilename = helpFolder + helpFile;
			}
			else {
				this.mHelpFilename = helpFile;
			}
			this.mResourcePath = resourcePath.Replace("\\", "/");
			this.Refresh();
		}

		/// <summary>
		/// Restarting the timer instead of rebuilding directly means repeated calls within a second
		/// lead to a single rebuild.
		/// </summary>
		public override void Refresh() {
			this.tmrUpdate.Enabled = false;
			this.tmrUpdate.Enabled = true;
			base.Refresh();
		}

		/// <summary>
		/// Emits a pre block listing each keyword name, then each attribute as Name=Value.
		/// </summary>
		protected virtual string GenerateDebugHtml(KeywordCollection keywords, AttributeValueCollection attributes) {
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<pre>");
			stringBuilder.AppendLine("Keywords");
			stringBuilder.AppendLine("--------");
			foreach (Keyword item in keywords) {
				stringBuilder.AppendLine(item.Name);
			}
			stringBuilder.AppendLine();
			stringBuilder.AppendLine("Attributes");
			stringBuilder.AppendLine("----------");
			foreach (AttributeValue current in attributes) {
				stringBuilder.AppendLine(current.Name + "=" + current.Value.ToString());
			}
			stringBuilder.AppendLine("</pre>");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Links returned by the runtime for the given keywords and attributes are bucketed by
		/// their LinkGroup id, then each group listed in LinkGroups is written in priority order. A
		/// link whose group id is not in LinkGroups is never rendered.
		/// </summary>
		protected virtual string GenerateOutputHtml(KeywordCollection keywords, AttributeValueCollection attributes) {
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			Hashtable hashtable = new Hashtable();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("<html>");
			stringBuilder.AppendLine("<head>");
			stringBuilder.AppendLine("<link rel=\"stylesheet\" type=\"text/css\" href=\"file://" + this.mResourcePath + "/dynamichelp.css\">");
			stringBuilder.AppendLine("<style>");
			stringBuilder.AppendLine("<!--");
			stringBuilder.AppendLine("-->");
			stringBuilder.AppendLine("</style>");
			stringBuilder.AppendLine("</head>");
			stringBuilder.Append("<style type=\"text/css\">body {border:\"none\"; ");
			stringBuilder.AppendLine("}</style>");
			stringBuilder.AppendLine("<body>");
			if (this.mHelp != null) {
				LinkCollection contextLinks = this.mHelp.GetContextLinks(keywords, attributes);
				if (contextLinks.Count != 0) {
					foreach (Link link in contextLinks) {
						string prefix;
						if (!link.Href.Contains(":")) {
							prefix = "http://helplink/";
						}
						else {
							prefix = "";
						}
						string item = string.Format(currentCulture, "<a href=\"{2}{0}\">{1}</a>", new object[]
                        {
                            link.Href,
                            link.Caption,
                            prefix
                        });
						ArrayList arrayList;
						if (!hashtable.ContainsKey(link.LinkGroup)) {
							arrayList = new ArrayList();
							hashtable.Add(link.LinkGroup, arrayList);
						}
						else {
							arrayList = (ArrayList)hashtable[link.LinkGroup];
						}
						arrayList.Add(item);
					}
				}
				SortedList sortedList = new SortedList();
				foreach (LinkGroup linkGroup in this.mHelp.LinkGroups) {
					// Groups are rendered in ascending Priority. Groups that share a priority
					// keep their order in LinkGroups.
					ArrayList samePriority = (ArrayList)sortedList[linkGroup.Priority];
					if (samePriority == null) {
						samePriority = new ArrayList();
						sortedList.Add(linkGroup.Priority, samePriority);
					}
					samePriority.Add(linkGroup);
				}
				foreach (DictionaryEntry dictionaryEntry in sortedList) {
					foreach (LinkGroup linkGroup in (ArrayList)dictionaryEntry.Value) {
					// Groups without links are skipped, so a heading only appears for a group with
					// at least one link. The heading div gets the id plus "_s" and the link list
					// uses the bare id.
					if (hashtable.ContainsKey(linkGroup.Id)) {
						stringBuilder.AppendLine(string.Format(currentCulture, "<div class=\"section\" id=\"{0}_s\">", new object[]
                        {
                            linkGroup.Id
                        }));
						stringBuilder.AppendLine(string.Format(currentCulture, "<img src=\"file://{0}/{1}\"/>&nbsp;<b>{2}</b>", new object[]
                        {
                            this.mResourcePath, 
                            linkGroup.Glyph, 
                            linkGroup.Name
                        }));
						stringBuilder.AppendLine("</div>");
						stringBuilder.AppendLine(string.Format(currentCulture, "<div class=\"contents\" id=\"{0}\">", new object[]
                        {
                            linkGroup.Id
                        }));
						ArrayList arrayList = (ArrayList)hashtable[linkGroup.Id];
						foreach (object entry in arrayList) {
							string item = Conversions.ToString(entry);
							stringBuilder.AppendLine(item);
							stringBuilder.AppendLine("<br>");
						}
						stringBuilder.AppendLine("</div><p style=\"margin-top: -5px\">&nbsp;</p>");
					}
					}
				}
			}
			// The debug dump goes inside the body, after all link groups.
			if (this.mDebugMode) {
				stringBuilder.AppendLine(this.GenerateDebugHtml(keywords, attributes));
			}
			stringBuilder.AppendLine("</body>");
			stringBuilder.AppendLine("</html>");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// While hidden, nothing happens and the timer keeps running, so the rebuild is retried
		/// each second. Without a provider the timer is just stopped. Otherwise the provider fills
		/// fresh collections and the browser is reloaded only when the HTML differs from mBody; an
		/// unchanged context causes no reload and so no ContextChanged.
		/// </summary>
		private void BuildHtml() {
			if (!this.Visible) {
			}
			else {
				if (this.mProvider == null) {
					this.tmrUpdate.Enabled = false;
				}
				else {
					this.tmrUpdate.Enabled = false;
					KeywordCollection keywords = new KeywordCollection();
					AttributeValueCollection attributes = new AttributeValueCollection();
					this.mProvider.QueryContext(keywords, attributes);
					string text = this.GenerateOutputHtml(keywords, attributes);
					if (this.mBody.CompareTo(text) != 0) {
						this.Browser.DocumentText = text;
						this.mBody = text;
					}
				}
			}
		}

		/// <summary>
		/// Returns false when href is null or a handler set CancelDefault, and true otherwise, even
		/// when nothing was opened, as with file or UNC URIs.
		/// </summary>
		protected internal virtual bool ShowHelp(string href) {
			ShowingHelpEventArgs showingHelpEventArgs = new ShowingHelpEventArgs(href);
			bool result = false;
			if (href != null) {
				EventHandler<ShowingHelpEventArgs> showingHelpEvent = this.ShowingHelpEvent;
				if (showingHelpEvent != null) {
					showingHelpEvent(this, showingHelpEventArgs);
				}
				bool cancelDefault = showingHelpEventArgs.CancelDefault;
				if (!cancelDefault) {
					string lowerHref = href.ToLower(CultureInfo.InvariantCulture);
					string value = "http://helplink/";
					if (lowerHref.StartsWith(value)) {
						href = href.Substring(value.Length);
						href = href.Replace(" ", "%20");
						Help.ShowHelp(this, this.mHelpFilename, HelpNavigator.Topic, href);
					}
					else {
						try {
							Uri uri;
							// Only absolute URIs that are neither file nor UNC paths are launched,
							// and the two caught launch errors are ignored.
							if (Uri.TryCreate(href, UriKind.Absolute, out uri) && !uri.IsFile && !uri.IsUnc) {
								Process.Start(href);
							}
						}
						catch (Win32Exception) {
						}
						catch (FileNotFoundException) {
						}
					}
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Read from the current runtime, which Initialize replaces.
		/// </summary>
		public LinkGroupCollection LinkGroups {
			get {
				return this.mHelp.LinkGroups;
			}
		}

		public HelpContextCollection HelpContexts {
			get {
				return this.mHelp.HelpContexts;
			}
		}

		/// <summary>
		/// The path resolved by Initialize, possibly with the registry folder prepended.
		/// </summary>
		public string HelpFileName {
			get {
				return this.mHelpFilename;
			}
		}

		public string ResourcePath {
			get {
				return this.mResourcePath;
			}
		}

		public string ContextFileName {
			get {
				return this.mContextFilename;
			}
		}

		private IContainer components;

		[AccessedThroughProperty("Browser")]
		private WebBrowser _Browser;

		[AccessedThroughProperty("tmrUpdate")]
		private System.Windows.Forms.Timer _tmrUpdate;

		[AccessedThroughProperty("tmrEvents")]
		private System.Windows.Forms.Timer _tmrEvents;

		/// <summary>
		/// Backing delegate for ContextChanged, invoked only by tmrEvents_Tick.
		/// </summary>
		private EventHandler ContextChangedEvent;

		/// <summary>
		/// Backing delegate for ShowingHelp, invoked only by ShowHelp.
		/// </summary>
		private EventHandler<ShowingHelpEventArgs> ShowingHelpEvent;

		private bool mDebugMode;

		private DynamicHelpRuntime mHelp;

		/// <summary>
		/// Null until Initialize; BuildHtml stops the update timer while it is null.
		/// </summary>
		private IDynamicHelpContext mProvider;

		private string mContextFilename;

		private string mHelpFilename;

		private string mResourcePath;

		/// <summary>
		/// The last HTML assigned to the browser, compared in BuildHtml to skip identical reloads
		/// and checked in Browser_DocumentCompleted before ContextChanged is scheduled.
		/// </summary>
		private string mBody;
	}
}
