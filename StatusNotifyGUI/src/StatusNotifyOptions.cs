/*
 * Shows and edits one StatusNotifySettings object: the enable flag, SMTP server, sender address,
 * e-mail recipients with per-address on/off, and a checked subset of modelers. A settings-taking
 * constructor fills the controls, the user edits, btnOK_Click validates and closes with
 * DialogResult.OK, and the caller then calls SaveSettings to write the controls back. Recipients
 * live in _reciplist; lvRecipients is rebuilt from it by pvtRecipientsBindFull and kept in step by
 * lvRecipients_ItemCheck. pvtSetEnabledSensitivity and pvtAdjustRecipientsButtonSensitivity
 * recompute which controls are usable, and rerun on load, checkbox, selection and text changes. An
 * optional TestNotify delegate sends a test message from a snapshot of the current values.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Specialized;
using System.Resources;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using commonnet;
using ModelServerTypes;

namespace StatusNotifyGUI
{
	/// <summary>
	/// The StatusNotifyOptions class is the GUI to allow the user to change the values for
	/// StatusNotifySettings, either for the Status Notify feature of Modeler View or, on a
	/// per modeler basis, for the Email Notification feature of Modeler Setup.  The class appears
	/// as a simple Form, not a dialog, and users must code accordingly.
	/// <p>
	/// You should construct a StatusNotifyOptions object, optionally register a delegate for
	/// sending a test message, and finally call ShowDialog to actually display the dialog box.
	/// </summary>
	public class StatusNotifyOptions : System.Windows.Forms.Form
	{
		/// <summary>
		/// The constructors run StatusNotifyOptionsHelper while _testNotifyDelegate is still null,
		/// so btnTestMessage starts hidden and this setter is what reveals it. Assigning null
		/// afterwards stores null but leaves the button visible.
		/// </summary>
		public TestNotifyDelegate TestNotify
		{
			set
			{
				_testNotifyDelegate = value;
				if (_testNotifyDelegate != null)
				{
					this.btnTestMessage.Visible = true;
				}
			}
		}

		/// <summary>
		/// Builds the controls, loads both resource managers and applies the strings shared by both
		/// uses, but loads no settings; _reciplist stays null until StatusNotifyOptionsHelper runs.
		/// </summary>
		public StatusNotifyOptions()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Load resource files
			//
			_rmApp = RaldezaUtil.GetApplicationResources();
			_rmStr = RaldezaUtil.GetStringResources();

			//
			// Apply proper text to the string tables...we can do this here because for this dialog,
			// these labels are applicable to both Modeler View usage AND Modeler Setup usage
			//
			this.tabPrinters.Text = _rmApp.GetString("StatusNotifyOptions.tabPrinters.Text");
			this.label2.Text = _rmApp.GetString("StatusNotifyOptions.label2.Text");
			this.toolTip1.SetToolTip(this.btnPrintersAll, _rmApp.GetString("StatusNotifyOptions.btnPrintersAll.ToolTip"));
			this.toolTip1.SetToolTip(this.btnPrintersNone, _rmApp.GetString("StatusNotifyOptions.btnPrintersNone.ToolTip"));

			// Save off normal listview color
			_origlvback = lvRecipients.BackColor;

			// For now, this defaults false
			_testNotifyDelegate = null;
		}

		/// <summary>
		/// Builds the modeler collection from a setup location string and then fills the form
		/// exactly like the other constructor.
		/// </summary>
		public StatusNotifyOptions(StatusNotifySettings settings, string sModelerSetupLocation)
			: this()
		{
			ModelerSetupCollection setups = new ModelerSetupCollection(sModelerSetupLocation);
			StatusNotifyOptionsHelper(settings, setups);
		}

		public StatusNotifyOptions(StatusNotifySettings settings, ModelerSetupCollection modelers)
			: this()
		{
			StatusNotifyOptionsHelper(settings, modelers);
		}

		/// <summary>
		/// Fills every control from settings and creates _reciplist. Recipient order follows the
		/// NameValueCollection order. Printers are listed from the modeler collection, and each is
		/// checked only if its Name is in settings.Modelers, compared case-sensitively. A stored
		/// modeler name that no longer appears in the collection gets no row, so SaveSettings drops
		/// it.
		/// </summary>
		private void StatusNotifyOptionsHelper(StatusNotifySettings settings, ModelerSetupCollection modelers)
		{
			if (_testNotifyDelegate == null)
			{
				this.btnTestMessage.Visible = false;
			}

			// Load current value of checkbox
			checkBox1.Checked = settings.Enabled;

			// Load list of servers, and fill in.
			txtSMTPServer.Text = settings.SMTPServer;

			// Load the from email address
			txtFromEmail.Text = settings.FromEmail;

			// load recipients
			_reciplist = new EMailRecipients();
			// Keys[i] and the indexer [i] address the same entry, so the address and its flag stay
			// paired.
			for (int i = 0; i < settings.EMailRecipients.Count; i++)
			{
				bool bEnabled = false;
				// Only the exact string "true" enables a recipient; "True", "false" or an empty
				// value all load as disabled.
				if (settings.EMailRecipients[i] == "true")
				{
					bEnabled = true;
				}
				else
				{
					bEnabled = false;
				}
				_reciplist.Add(new EMailRecipient(settings.EMailRecipients.Keys[i], bEnabled));
			}
			// Binding must come first, because the sensitivity pass reads lvRecipients item
			// counts.
			this.pvtRecipientsBindFull();
			this.pvtAdjustRecipientsButtonSensitivity();

			// Fill in the printer lists, and check what we need to check
			foreach (Modeler curr in modelers.ModelersIList)
			{
				ListViewItem item;
				item = new ListViewItem(curr.Name);
				item.SubItems.Add(curr.DisplayType);
				item.SubItems.Add(curr.Location);
				this.lvPrinters.Items.Add(item);
			}

			// Now go through the printer list and check individual printers
			foreach (ListViewItem item in this.lvPrinters.Items)
			{
				if (settings.Modelers.Contains(item.Text))
				{
					item.Checked = true;
				}
			}
		}

		#region StaticUtilities

		/// <summary>
		/// Utility method used from outside to copy StatusNotifySettings values into a NotifySettings object,
		/// sometimes used for storage in places using the newer object.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		public static void CopyNotifySettings(StatusNotifySettings from, NotifySettings to)
		{
			// If either argument is null nothing is copied and no error is raised.
			if ((from != null) && (to != null))
			{
				// Recipients use the same "true"-only rule as StatusNotifyOptionsHelper.
				to.SmtpServer = from.SMTPServer;

				// First, recipients
				EMailRecipients rl = new EMailRecipients();
				NameValueCollection.KeysCollection reciplist = from.EMailRecipients.Keys;
				for (int i = 0; i < from.EMailRecipients.Count; i++)
				{
					string sKey = reciplist[i];
					bool bEnabled;
					if (String.Equals(from.EMailRecipients[i], "true"))
					{
						bEnabled = true;
					}
					else
					{
						bEnabled = false;
					}
					rl.Add(new EMailRecipient(sKey, bEnabled));
				}
				to.EMailList = rl;

				// Now, modelers
				StringCollection newcol = new StringCollection();
				StringEnumerator en = from.Modelers.GetEnumerator();
				while (en.MoveNext())
				{
					newcol.Add(en.Current);
				}
				to.ModelerList = newcol;

				to.From = from.FromEmail;
				to.Enabled = from.Enabled;
			}
		}
		#endregion

		/// <summary>
		/// Replaces settings.EMailRecipients and settings.Modelers with new collections rather than
		/// merging, writing "true"/"false" in the form StatusNotifyOptionsHelper reads back. Only
		/// checked printer rows are kept. It reads _reciplist, which only the settings-taking
		/// constructors create. btnTestMessage_Click also calls it on a throwaway object.
		/// </summary>
		public void SaveSettings(StatusNotifySettings settings)
		{
			settings.Enabled = checkBox1.Checked;

			// Save server
			settings.SMTPServer = txtSMTPServer.Text;
			settings.FromEmail = txtFromEmail.Text;

			// Recipients
			settings.EMailRecipients = new NameValueCollection();
			foreach (EMailRecipient recip in _reciplist.Values)
			{
				if (recip.Enabled)
				{
					settings.EMailRecipients.Add(recip.Address, "true");
				}
				else
				{
					settings.EMailRecipients.Add(recip.Address, "false");
				}
			}

			// Filter printer settings for checked ones
			settings.Modelers = new StringCollection();
			foreach (ListViewItem item in this.lvPrinters.Items)
			{
				if (item.Checked == true)
				{
					settings.Modelers.Add(item.Text);
				}
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusNotifyOptions));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.clippanGeneralSettings = new commonnet.ClippedPanel();
			this.lbFromEmail = new System.Windows.Forms.Label();
			this.txtFromEmail = new System.Windows.Forms.TextBox();
			this.btnTestMessage = new System.Windows.Forms.Button();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtSMTPServer = new System.Windows.Forms.TextBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpRecipients = new System.Windows.Forms.TabPage();
			this.clippanRecipients = new commonnet.ClippedPanel();
			this.btnPeopleClear = new System.Windows.Forms.Button();
			this.btnPeopleNone = new System.Windows.Forms.Button();
			this.btnPeopleAll = new System.Windows.Forms.Button();
			this.lvRecipients = new System.Windows.Forms.ListView();
			this.colEMail = new System.Windows.Forms.ColumnHeader();
			this.label3 = new System.Windows.Forms.Label();
			this.btnPeopleEdit = new System.Windows.Forms.Button();
			this.btnPeopleRemove = new System.Windows.Forms.Button();
			this.btnPeopleAdd = new System.Windows.Forms.Button();
			this.tabPrinters = new System.Windows.Forms.TabPage();
			this.clippanPrinters = new commonnet.ClippedPanel();
			this.btnPrintersNone = new System.Windows.Forms.Button();
			this.btnPrintersAll = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.lvPrinters = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colLocation = new System.Windows.Forms.ColumnHeader();
			this.imlGreyChecks = new System.Windows.Forms.ImageList(this.components);
			this.imlWhiteChecks = new System.Windows.Forms.ImageList(this.components);
			this.imlGreyChecksXPTheme = new System.Windows.Forms.ImageList(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.clippanGeneralSettings.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tpRecipients.SuspendLayout();
			this.clippanRecipients.SuspendLayout();
			this.tabPrinters.SuspendLayout();
			this.clippanPrinters.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// clippanGeneralSettings
			// 
			this.clippanGeneralSettings.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.clippanGeneralSettings.ClipBottomLeft = false;
			this.clippanGeneralSettings.ClipBottomRight = false;
			this.clippanGeneralSettings.ClipTopLeft = false;
			this.clippanGeneralSettings.ClipTopRight = false;
			this.clippanGeneralSettings.ColoredBorder = false;
			this.clippanGeneralSettings.Controls.Add(this.lbFromEmail);
			this.clippanGeneralSettings.Controls.Add(this.txtFromEmail);
			this.clippanGeneralSettings.Controls.Add(this.btnTestMessage);
			this.clippanGeneralSettings.Controls.Add(this.checkBox1);
			this.clippanGeneralSettings.Controls.Add(this.label1);
			this.clippanGeneralSettings.Controls.Add(this.txtSMTPServer);
			resources.ApplyResources(this.clippanGeneralSettings, "clippanGeneralSettings");
			this.clippanGeneralSettings.Name = "clippanGeneralSettings";
			// 
			// lbFromEmail
			// 
			resources.ApplyResources(this.lbFromEmail, "lbFromEmail");
			this.lbFromEmail.Name = "lbFromEmail";
			// 
			// txtFromEmail
			// 
			resources.ApplyResources(this.txtFromEmail, "txtFromEmail");
			this.txtFromEmail.Name = "txtFromEmail";
			this.toolTip1.SetToolTip(this.txtFromEmail, resources.GetString("txtFromEmail.ToolTip"));
			this.txtFromEmail.TextChanged += new System.EventHandler(this.txtFromEmail_TextChanged);
			// 
			// btnTestMessage
			// 
			this.btnTestMessage.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnTestMessage, "btnTestMessage");
			this.btnTestMessage.Name = "btnTestMessage";
			this.toolTip1.SetToolTip(this.btnTestMessage, resources.GetString("btnTestMessage.ToolTip"));
			this.btnTestMessage.UseVisualStyleBackColor = false;
			this.btnTestMessage.Click += new System.EventHandler(this.btnTestMessage_Click);
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.toolTip1.SetToolTip(this.checkBox1, resources.GetString("checkBox1.ToolTip"));
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// txtSMTPServer
			// 
			resources.ApplyResources(this.txtSMTPServer, "txtSMTPServer");
			this.txtSMTPServer.Name = "txtSMTPServer";
			this.toolTip1.SetToolTip(this.txtSMTPServer, resources.GetString("txtSMTPServer.ToolTip"));
			this.txtSMTPServer.TextChanged += new System.EventHandler(this.txtSMTPServer_TextChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tpRecipients);
			this.tabControl1.Controls.Add(this.tabPrinters);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tpRecipients
			// 
			this.tpRecipients.Controls.Add(this.clippanRecipients);
			resources.ApplyResources(this.tpRecipients, "tpRecipients");
			this.tpRecipients.Name = "tpRecipients";
			// 
			// clippanRecipients
			// 
			this.clippanRecipients.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.clippanRecipients.ClipBottomLeft = false;
			this.clippanRecipients.ClipBottomRight = false;
			this.clippanRecipients.ClipTopLeft = false;
			this.clippanRecipients.ClipTopRight = false;
			this.clippanRecipients.ColoredBorder = false;
			this.clippanRecipients.Controls.Add(this.btnPeopleClear);
			this.clippanRecipients.Controls.Add(this.btnPeopleNone);
			this.clippanRecipients.Controls.Add(this.btnPeopleAll);
			this.clippanRecipients.Controls.Add(this.lvRecipients);
			this.clippanRecipients.Controls.Add(this.label3);
			this.clippanRecipients.Controls.Add(this.btnPeopleEdit);
			this.clippanRecipients.Controls.Add(this.btnPeopleRemove);
			this.clippanRecipients.Controls.Add(this.btnPeopleAdd);
			resources.ApplyResources(this.clippanRecipients, "clippanRecipients");
			this.clippanRecipients.Name = "clippanRecipients";
			// 
			// btnPeopleClear
			// 
			this.btnPeopleClear.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPeopleClear, "btnPeopleClear");
			this.btnPeopleClear.Name = "btnPeopleClear";
			this.toolTip1.SetToolTip(this.btnPeopleClear, resources.GetString("btnPeopleClear.ToolTip"));
			this.btnPeopleClear.UseVisualStyleBackColor = false;
			this.btnPeopleClear.Click += new System.EventHandler(this.btnPeopleClear_Click);
			// 
			// btnPeopleNone
			// 
			this.btnPeopleNone.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPeopleNone, "btnPeopleNone");
			this.btnPeopleNone.Name = "btnPeopleNone";
			this.toolTip1.SetToolTip(this.btnPeopleNone, resources.GetString("btnPeopleNone.ToolTip"));
			this.btnPeopleNone.UseVisualStyleBackColor = false;
			this.btnPeopleNone.Click += new System.EventHandler(this.btnPeopleNone_Click);
			// 
			// btnPeopleAll
			// 
			this.btnPeopleAll.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPeopleAll, "btnPeopleAll");
			this.btnPeopleAll.Name = "btnPeopleAll";
			this.toolTip1.SetToolTip(this.btnPeopleAll, resources.GetString("btnPeopleAll.ToolTip"));
			this.btnPeopleAll.UseVisualStyleBackColor = false;
			this.btnPeopleAll.Click += new System.EventHandler(this.btnPeopleAll_Click);
			// 
			// lvRecipients
			// 
			this.lvRecipients.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvRecipients.CheckBoxes = true;
			this.lvRecipients.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colEMail});
			this.lvRecipients.HideSelection = false;
			resources.ApplyResources(this.lvRecipients, "lvRecipients");
			this.lvRecipients.MultiSelect = false;
			this.lvRecipients.Name = "lvRecipients";
			this.lvRecipients.UseCompatibleStateImageBehavior = false;
			this.lvRecipients.View = System.Windows.Forms.View.Details;
			this.lvRecipients.SelectedIndexChanged += new System.EventHandler(this.lvRecipients_SelectedIndexChanged);
			this.lvRecipients.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvRecipients_ItemCheck);
			// 
			// colEMail
			// 
			resources.ApplyResources(this.colEMail, "colEMail");
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnPeopleEdit
			// 
			this.btnPeopleEdit.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPeopleEdit, "btnPeopleEdit");
			this.btnPeopleEdit.Name = "btnPeopleEdit";
			this.toolTip1.SetToolTip(this.btnPeopleEdit, resources.GetString("btnPeopleEdit.ToolTip"));
			this.btnPeopleEdit.UseVisualStyleBackColor = false;
			this.btnPeopleEdit.Click += new System.EventHandler(this.btnPeopleEdit_Click);
			// 
			// btnPeopleRemove
			// 
			this.btnPeopleRemove.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPeopleRemove, "btnPeopleRemove");
			this.btnPeopleRemove.Name = "btnPeopleRemove";
			this.toolTip1.SetToolTip(this.btnPeopleRemove, resources.GetString("btnPeopleRemove.ToolTip"));
			this.btnPeopleRemove.UseVisualStyleBackColor = false;
			this.btnPeopleRemove.Click += new System.EventHandler(this.btnPeopleRemove_Click);
			// 
			// btnPeopleAdd
			// 
			this.btnPeopleAdd.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPeopleAdd, "btnPeopleAdd");
			this.btnPeopleAdd.Name = "btnPeopleAdd";
			this.toolTip1.SetToolTip(this.btnPeopleAdd, resources.GetString("btnPeopleAdd.ToolTip"));
			this.btnPeopleAdd.UseVisualStyleBackColor = false;
			this.btnPeopleAdd.Click += new System.EventHandler(this.btnPeopleAdd_Click);
			// 
			// tabPrinters
			// 
			this.tabPrinters.Controls.Add(this.clippanPrinters);
			resources.ApplyResources(this.tabPrinters, "tabPrinters");
			this.tabPrinters.Name = "tabPrinters";
			// 
			// clippanPrinters
			// 
			this.clippanPrinters.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.clippanPrinters.ClipBottomLeft = false;
			this.clippanPrinters.ClipBottomRight = false;
			this.clippanPrinters.ClipTopLeft = false;
			this.clippanPrinters.ClipTopRight = false;
			this.clippanPrinters.ColoredBorder = false;
			this.clippanPrinters.Controls.Add(this.btnPrintersNone);
			this.clippanPrinters.Controls.Add(this.btnPrintersAll);
			this.clippanPrinters.Controls.Add(this.label2);
			this.clippanPrinters.Controls.Add(this.lvPrinters);
			resources.ApplyResources(this.clippanPrinters, "clippanPrinters");
			this.clippanPrinters.Name = "clippanPrinters";
			// 
			// btnPrintersNone
			// 
			this.btnPrintersNone.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPrintersNone, "btnPrintersNone");
			this.btnPrintersNone.Name = "btnPrintersNone";
			this.toolTip1.SetToolTip(this.btnPrintersNone, resources.GetString("btnPrintersNone.ToolTip"));
			this.btnPrintersNone.UseVisualStyleBackColor = false;
			this.btnPrintersNone.Click += new System.EventHandler(this.btnPrintersNone_Click);
			// 
			// btnPrintersAll
			// 
			this.btnPrintersAll.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.btnPrintersAll, "btnPrintersAll");
			this.btnPrintersAll.Name = "btnPrintersAll";
			this.toolTip1.SetToolTip(this.btnPrintersAll, resources.GetString("btnPrintersAll.ToolTip"));
			this.btnPrintersAll.UseVisualStyleBackColor = false;
			this.btnPrintersAll.Click += new System.EventHandler(this.btnPrintersAll_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// lvPrinters
			// 
			this.lvPrinters.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvPrinters.CheckBoxes = true;
			this.lvPrinters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colType,
            this.colLocation});
			this.lvPrinters.FullRowSelect = true;
			resources.ApplyResources(this.lvPrinters, "lvPrinters");
			this.lvPrinters.Name = "lvPrinters";
			this.lvPrinters.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvPrinters.UseCompatibleStateImageBehavior = false;
			this.lvPrinters.View = System.Windows.Forms.View.Details;
			this.lvPrinters.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvPrinters_ColumnClick);
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			// 
			// colType
			// 
			resources.ApplyResources(this.colType, "colType");
			// 
			// colLocation
			// 
			resources.ApplyResources(this.colLocation, "colLocation");
			// 
			// imlGreyChecks
			// 
			this.imlGreyChecks.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlGreyChecks.ImageStream")));
			CheckImages.Fill(this.imlGreyChecks, true);
			this.imlGreyChecks.TransparentColor = System.Drawing.Color.Transparent;
			this.imlGreyChecks.Images.SetKeyName(0, "");
			this.imlGreyChecks.Images.SetKeyName(1, "");
			// 
			// imlWhiteChecks
			// 
			this.imlWhiteChecks.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlWhiteChecks.ImageStream")));
			CheckImages.Fill(this.imlWhiteChecks, false);
			this.imlWhiteChecks.TransparentColor = System.Drawing.Color.Transparent;
			this.imlWhiteChecks.Images.SetKeyName(0, "");
			this.imlWhiteChecks.Images.SetKeyName(1, "");
			// 
			// imlGreyChecksXPTheme
			// 
			this.imlGreyChecksXPTheme.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlGreyChecksXPTheme.ImageStream")));
			CheckImages.Fill(this.imlGreyChecksXPTheme, true);
			this.imlGreyChecksXPTheme.TransparentColor = System.Drawing.Color.Transparent;
			this.imlGreyChecksXPTheme.Images.SetKeyName(0, "");
			this.imlGreyChecksXPTheme.Images.SetKeyName(1, "");
			// 
			// StatusNotifyOptions
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.clippanGeneralSettings);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StatusNotifyOptions";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.StatusNotifyOptions_Load);
			this.clippanGeneralSettings.ResumeLayout(false);
			this.clippanGeneralSettings.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tpRecipients.ResumeLayout(false);
			this.clippanRecipients.ResumeLayout(false);
			this.clippanRecipients.PerformLayout();
			this.tabPrinters.ResumeLayout(false);
			this.clippanPrinters.ResumeLayout(false);
			this.clippanPrinters.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Recipient model behind lvRecipients. lvRecipients_ItemCheck finds an entry by row index
		/// through GetByIndex, so rows are expected to stay in the order pvtRecipientsBindFull adds
		/// them from Values.
		/// </summary>
		private EMailRecipients _reciplist;

		private Color _origlvback;

		/// <summary>
		/// Native call used by pvtEnableListView to choose between the themed and plain grey check
		/// images.
		/// </summary>
		[DllImport("UxTheme")]
		private static extern bool IsThemeActive();
		#region StateTransitionMethods

		/// <summary>
		/// Runs after the constructor has filled checkBox1, so a form opened with notification off
		/// shows its controls disabled from the start.
		/// </summary>
		private void StatusNotifyOptions_Load(object sender, System.EventArgs e)
		{
			pvtSetEnabledSensitivity();
		}

		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			pvtSetEnabledSensitivity();
		}

		/// <summary>
		/// Every editing control follows checkBox1, and the recipient buttons then go through their
		/// own finer rules. Like the other handlers here, an exception is traced and swallowed
		/// rather than thrown.
		/// </summary>
		private void pvtSetEnabledSensitivity()
		{
			try
			{
				txtSMTPServer.Enabled = checkBox1.Checked;
				txtFromEmail.Enabled = checkBox1.Checked;
				this.pvtEnableListView(this.lvPrinters, checkBox1.Checked);
				btnPrintersAll.Enabled = checkBox1.Checked;
				btnPrintersNone.Enabled = checkBox1.Checked;
				this.pvtEnableListView(this.lvRecipients, checkBox1.Checked);
				this.pvtAdjustRecipientsButtonSensitivity();
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.pvtSetEnabledSensitivity, [{0}]", ex));
			}
		}

		private void btnPrintersAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				foreach (ListViewItem item in lvPrinters.Items)
				{
					item.Checked = true;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnPrintersAll_Click, [{0}]", ex));
			}
		}

		private void btnPrintersNone_Click(object sender, System.EventArgs e)
		{
			try
			{
				foreach (ListViewItem item in lvPrinters.CheckedItems)
				{
					item.Checked = false;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnPrintersNone_Click, [{0}]", ex));
			}
		}

		/// <summary>
		/// Generalized column sorting...pretty slick, huh?
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lvPrinters_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			try
			{
				bool asc = true;

				// Matches the header's displayed text; if a header reads anything other than these
				// three words, no flag flips and the sort is ascending.
				switch ((sender as ListView).Columns[e.Column].Text)
				{
					case "Name":
						PrinterListComparer.NameAscending = !PrinterListComparer.NameAscending;
						asc = PrinterListComparer.NameAscending;
						break;
					case "Type":
						PrinterListComparer.TypeAscending = !PrinterListComparer.TypeAscending;
						asc = PrinterListComparer.TypeAscending;
						break;
					case "Location":
						PrinterListComparer.LocationAscending = !PrinterListComparer.LocationAscending;
						asc = PrinterListComparer.LocationAscending;
						break;
				}
				this.lvPrinters.ListViewItemSorter = new PrinterListComparer(e.Column, asc);
				this.lvPrinters.Sort();
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.lvPrinters_ColumnClick, [{0}]", ex));
			}
		}


		/// <summary>
		/// Add needs notification on; Edit and Remove also need a selected row; All, None and Clear
		/// need at least one recipient. Test needs all of that plus at least one checked recipient
		/// and server and sender fields that are not blank after trimming. A server field of "  "
		/// therefore disables Test.
		/// </summary>
		private void pvtAdjustRecipientsButtonSensitivity()
		{
			try
			{
				bool bIndexSensitive = false;
				if (checkBox1.Checked && this.lvRecipients.SelectedItems.Count > 0)
				{
					this.btnPeopleAdd.Enabled = true;
					bIndexSensitive = true;
				}
				else if (checkBox1.Checked)
				{
					btnPeopleAdd.Enabled = true;
				}
				else
				{
					btnPeopleAdd.Enabled = false;
				}
				this.btnPeopleEdit.Enabled = bIndexSensitive;
				btnPeopleRemove.Enabled = bIndexSensitive;

				bool bRecipSensitive = false;
				if (checkBox1.Checked && lvRecipients.Items.Count > 0)
				{
					bRecipSensitive = true;
				}
				btnPeopleAll.Enabled = bRecipSensitive;
				btnPeopleNone.Enabled = bRecipSensitive;
				btnPeopleClear.Enabled = bRecipSensitive;

				if (bRecipSensitive && (lvRecipients.CheckedItems.Count > 0) && (txtSMTPServer.Text.Trim() != "") && (txtFromEmail.Text.Trim() != ""))
				{
					btnTestMessage.Enabled = true;
				}
				else
				{
					btnTestMessage.Enabled = false;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.pvtAdjustRecipientsButtonSensitivity, [{0}]", ex));
			}
		}

		/// <summary>
		/// The row index is taken before rebinding because pvtRecipientsBindFull clears the list.
		/// The same position is then reselected, clamped to the last row. For example, removing row
		/// 2 of 3 leaves 2 rows, so indx 2 becomes 1. With no selection, SelectedItems[0] throws
		/// and the exception is only traced.
		/// </summary>
		private void btnPeopleRemove_Click(object sender, System.EventArgs e)
		{
			try
			{
				int indx = lvRecipients.Items.IndexOf(lvRecipients.SelectedItems[0]);
				this._reciplist.Remove(lvRecipients.SelectedItems[0].Text);
				this.pvtRecipientsBindFull();
				if (lvRecipients.Items.Count > 0)
				{
					if (indx >= lvRecipients.Items.Count)
					{
						indx = lvRecipients.Items.Count-1;
					}
					this.lvRecipients.Items[indx].Selected = true;
				}
				this.pvtAdjustRecipientsButtonSensitivity();
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnPeopleRemove_Click, [{0}]", ex));
			}
		}

		private void btnPeopleAdd_Click(object sender, System.EventArgs e)
		{
			try
			{
				EMailAddressDialog dlg = new EMailAddressDialog(this._rmStr.GetString("StatusNotifyOptions.AddEMailAddressTitle"), this._rmStr.GetString("StatusNotifyOptions.AddEMailAddressText"));
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					string emailAddress = dlg.EMailAddress;
					if (!_reciplist.ContainsIgnoreCase(emailAddress))
					{
						this._reciplist.Add(new EMailRecipient(emailAddress, true));
						this.pvtRecipientsBindFull();
						this.pvtListViewSelectByName(this.lvRecipients, emailAddress);
						this.pvtAdjustRecipientsButtonSensitivity();
					}
					else
					{
						MessageBox.Show(
							this._rmStr.GetString("StatusNotifyOptions.DuplicateEMailAddressText"),
							this._rmStr.GetString("StatusNotifyOptions.DuplicateEMailAddressTitle"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation);
					}
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnPeopleAdd_Click, [{0}]", ex));
			}
		}

		private void btnPeopleEdit_Click(object sender, System.EventArgs e)
		{
			pvtDoEditPeople();
		}

		/// <summary>
		/// Keeps the row's checked state across a rename by removing the old entry and adding a new
		/// one. An address returned unchanged does nothing. A case-only change, such as "A@x" to
		/// "a@x", matches the original entry in ContainsIgnoreCase and shows the duplicate message.
		/// </summary>
		private void pvtDoEditPeople()
		{
			try
			{
				EMailAddressDialog dlg = new EMailAddressDialog(this._rmStr.GetString("StatusNotifyOptions.EditEMailAddressTitle"), this._rmStr.GetString("StatusNotifyOptions.EditEMailAddressText"));
				ListViewItem lvi = lvRecipients.SelectedItems[0];
				string emailAddress = lvi.Text;
				bool bEnabled = lvi.Checked;
				dlg.EMailAddress = emailAddress;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					emailAddress = dlg.EMailAddress;
					if (!emailAddress.Equals(lvi.Text))
					{
						if (!_reciplist.ContainsIgnoreCase(emailAddress))
						{
							// First remove original
							_reciplist.Remove(lvi.Text);
							_reciplist.Add(new EMailRecipient(emailAddress, bEnabled));
							pvtRecipientsBindFull();
							pvtListViewSelectByName(lvRecipients, emailAddress);
						}
						else
						{
							MessageBox.Show(
								this._rmStr.GetString("StatusNotifyOptions.DuplicateEMailChangeText"),
								this._rmStr.GetString("StatusNotifyOptions.DuplicateEMailAddressTitle"),
								MessageBoxButtons.OK,
								MessageBoxIcon.Exclamation);
						}
					}
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.pvtDoEditPeople, [{0}]", ex));
			}
		}

		private void lvRecipients_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.pvtAdjustRecipientsButtonSensitivity();
		}

		/// <summary>
		/// The model is updated first. Setting each row's Checked then raises
		/// lvRecipients_ItemCheck, which sets the same flag again and updates the test button.
		/// </summary>
		private void btnPeopleAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				foreach (EMailRecipient recip in this._reciplist.Values)
				{
					recip.Enabled = true;
				}
				foreach (ListViewItem item in lvRecipients.Items)
				{
					item.Checked = true;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnPeopleAll_Click, [{0}]", ex));
			}
		}

		private void btnPeopleNone_Click(object sender, System.EventArgs e)
		{
			try
			{
				foreach (EMailRecipient recip in this._reciplist.Values)
				{
					recip.Enabled = false;
				}
				foreach (ListViewItem item in lvRecipients.Items)
				{
					item.Checked = false;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnPeopleNone_Click, [{0}]", ex));
			}
		}

		/// <summary>
		/// Rebuilds every row from _reciplist, so any selection is lost; callers reselect
		/// afterwards with pvtListViewSelectByName or by index.
		/// </summary>
		private void pvtRecipientsBindFull()
		{
			try
			{
				lvRecipients.Items.Clear();
				foreach (EMailRecipient curr in _reciplist.Values)
				{
					ListViewItem lvi = new ListViewItem(curr.Address);
					lvi.Checked = curr.Enabled;
					lvRecipients.Items.Add(lvi);
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.pvtRecipientsBindFull, [{0}]", ex));
			}
		}

		private void pvtRecipientsBindChecksOnly()
		{
			try
			{
				foreach (ListViewItem lvi in lvRecipients.Items)
				{
					// Looks the entry up by the row's address text rather than by row index.
					EMailRecipient recip = _reciplist[lvi.Text];
					lvi.Checked = recip.Enabled;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.pvtRecipientsBindChecksOnly, [{0}]", ex));
			}
		}

		/// <summary>
		/// Enabled restores the saved background and white check images. Disabled uses the form
		/// background and grey checks, with the themed set when visual styles are active.
		/// </summary>
		private void pvtEnableListView(ListView lv, bool bEnabled)
		{
			try
			{
				// First color and enable
				lv.Enabled = bEnabled;
				if (bEnabled)
				{
					lv.BackColor = _origlvback;
					lv.StateImageList = imlWhiteChecks;
				}
				else
				{
					// gray...try to match what you get with checklistbox
					lv.BackColor = this.BackColor;
					if (IsThemeActive())
					{
						lv.StateImageList = imlGreyChecksXPTheme;
					}
					else
					{
						lv.StateImageList = imlGreyChecks;
					}
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.pvtEnableListView, [{0}]", ex));
			}
		}

		/// <summary>
		/// The confirmation defaults to No (Button2). On Yes, both the rows and the model are
		/// cleared so they stay aligned.
		/// </summary>
		private void btnPeopleClear_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Prompt before proceeding
				if (MessageBox.Show(
						this._rmStr.GetString("StatusNotifyOptions.ClearRecipientsText"),
						this._rmStr.GetString("StatusNotifyOptions.ClearRecipientsTitle"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					lvRecipients.Items.Clear();
					_reciplist.Clear();
					this.pvtAdjustRecipientsButtonSensitivity();
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnPeopleClear_Click, [{0}]", ex));
			}
		}

		/// <summary>
		/// For sanity sake, we need to watch the return of setting a check box state
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lvRecipients_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			try
			{
				EMailRecipient recip = _reciplist.GetByIndex(e.Index);
				if (e.NewValue == CheckState.Checked)
				{
					recip.Enabled = true;
				}
				else
				{
					recip.Enabled = false;
				}
				int i = lvRecipients.CheckedItems.Count;
				if (e.NewValue == CheckState.Unchecked)
				{
					i--;
				}
				else
				{
					i++;
				}
				if (i > 0)
				{
					this.btnTestMessage.Enabled = true;
				}
				else
				{
					this.btnTestMessage.Enabled = false;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.lvRecipients_ItemCheck, [{0}]", ex));
			}
		}

		/// <summary>
		/// Matches case-insensitively. If nothing matches and the list is not empty, the top
		/// visible row is selected instead.
		/// </summary>
		private void pvtListViewSelectByName(ListView lvList, string sItemName)
		{
			try
			{
				bool bFound = false;
				foreach (ListViewItem curr in lvList.Items)
				{
					if (String.Compare(curr.Text, sItemName, true) == 0)
					{
						bFound = true;
						curr.Selected = true;
					}
				}
				if (lvList.Items.Count > 0 && !bFound)
				{
					lvList.TopItem.Selected = true;
				}
			}
			catch (Exception ex )
			{
				Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.pvtListViewSelectByName, [{0}]", ex));
			}
		}

		/// <summary>
		/// btnOK has no DialogResult of its own, so the form closes only when this handler sets
		/// one. When notification is on, the first failing check wins, in this order: no checked
		/// recipient, no checked printer, empty server, empty sender, invalid sender. The first
		/// four ask Yes/No, and Yes accepts anyway. An invalid sender address always keeps the form
		/// open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (checkBox1.Checked == true)
			{
				DialogResult result;
				if (this.lvRecipients.CheckedItems.Count == 0)
				{
					result = MessageBox.Show(
						this._rmStr.GetString("StatusNotifyOptions.NoRecipientsSelectedText"),
						this._rmStr.GetString("StatusNotifyOptions.NoRecipientsSelectedTitle"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Exclamation);
				}
				else if (this.lvPrinters.CheckedItems.Count == 0)
				{
					result = MessageBox.Show(
						this._rmApp.GetString("StatusNotifyOptions.NoPrintersSelectedText"),
						this._rmApp.GetString("StatusNotifyOptions.NoPrintersSelectedTitle"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Exclamation);
				}
				else if (this.txtSMTPServer.Text.Length == 0)
				{
					result = MessageBox.Show(
						this._rmStr.GetString("StatusNotifyOptions.SMTPNotConfiguredText"),
						this._rmStr.GetString("StatusNotifyOptions.SMTPNotConfiguredTitle"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Exclamation);
				}
				else if (this.txtFromEmail.Text.Length == 0)
				{
					result = MessageBox.Show(
						this._rmStr.GetString("StatusNotifyOptions.FromEmailNotConfiguredText"),
						this._rmStr.GetString("StatusNotifyOptions.FromEmailNotConfiguredTitle"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Exclamation);
				}
				else if (!ValidateEMailAddress.Validate(this.txtFromEmail.Text))
				{
					MessageBox.Show(
						this._rmStr.GetString("EMailAddressDialog.InvalidEMailText"),
						this._rmStr.GetString("EMailAddressDialog.InvalidEMailTitle"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
					result = DialogResult.No;
					this.txtFromEmail.Focus();
				}
				else
				{
					result = DialogResult.Yes;
				}

				if (result == DialogResult.No)
				{
					// The form stays open.
					return;
				}
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Sends only if the sender address is valid. The current, unsaved control values are
		/// copied into a new settings object, so the caller's settings are not touched. The
		/// delegate reports failure by leaving a non-empty sErrorString, and a thrown exception's
		/// message is treated the same way.
		/// </summary>
		private void btnTestMessage_Click(object sender, System.EventArgs e)
		{
			string sErrorString = "";
			if (ValidateEMailAddress.Validate(this.txtFromEmail.Text))
			{
				StatusNotifySettings settings = new StatusNotifySettings();
				this.SaveSettings(settings);

				if (_testNotifyDelegate != null)
				{
					try
					{
						// Invoke using current server and reciplist.
						string sSubjectName;	// string resource NAME is subject line
						string sMessageName;	// string resource NAME is message
						// Picks which resource names supply the subject and body, depending on the
						// application ID; any other ID gets the generic pair.
						if (RaldezaUtil.GetApplicationID() == ApplicationID.TopModelerTeam)
						{
							sSubjectName = "StatusNotifyOptions.Team.NotificationTest";
							sMessageName = "StatusNotifyOptions.Team.NotificationTestText";
						}
						else if (RaldezaUtil.GetApplicationID() == ApplicationID.Designjet)
						{
							sSubjectName = "StatusNotifyOptions.NotificationTestDesignjet";
							sMessageName = "StatusNotifyOptions.NotificationTestTextDesignjet";
						}
						else
						{
							sSubjectName = "StatusNotifyOptions.NotificationTest";
							sMessageName = "StatusNotifyOptions.NotificationTestText";
						}

						this.Cursor = Cursors.WaitCursor;
						this._testNotifyDelegate.Invoke(this._rmApp.GetString(sSubjectName), this._rmApp.GetString(sMessageName), settings, ref sErrorString);
					}
					catch (Exception ex )
					{
						Trace.WriteLine(String.Format("CATEX: ** Excep in StatusNotifyOptions.btnTestMessage_Click invoking delegate, [{0}]", ex));
						sErrorString = String.Copy(ex.Message);
					}
					finally
					{
						// Restored in finally so a failing delegate does not leave the wait cursor
						// showing.
						this.Cursor = Cursors.Arrow;
					}

					if (!sErrorString.Equals(""))
					{
						MessageBox.Show(
							String.Format(this._rmApp.GetString("StatusNotifyOptions.SendTestErrorText"), sErrorString),
							this._rmStr.GetString("StatusNotifyOptions.SendTestErrorTitle"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
					else
					{
						MessageBox.Show(
							this._rmStr.GetString("StatusNotifyOptions.TestMsgSentText"),
							this._rmStr.GetString("StatusNotifyOptions.TestMsgSentTitle"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Information);
					}
				}
			}
			else
			{
				MessageBox.Show(
					this._rmStr.GetString("EMailAddressDialog.InvalidEMailText"),
					this._rmStr.GetString("EMailAddressDialog.InvalidEMailTitle"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);
				this.txtFromEmail.Focus();
			}
		}

		/// <summary>
		/// Reruns the button rules so Test follows whether the server field is blank.
		/// </summary>
		private void txtSMTPServer_TextChanged(object sender, System.EventArgs e)
		{
			pvtAdjustRecipientsButtonSensitivity();
		}

		private void txtFromEmail_TextChanged(object sender, System.EventArgs e)
		{
			pvtAdjustRecipientsButtonSensitivity();
		}

		#endregion

		/// <summary>
		/// sErrorString is passed in as "" and must stay empty for the send to count as successful.
		/// </summary>
		public delegate void TestNotifyDelegate(string sSubject, string sMessage, StatusNotifySettings settings, ref string sErrorString);
		private TestNotifyDelegate _testNotifyDelegate;
		/// <summary>
		/// Text comes from two resource managers; each message names its table explicitly, so
		/// moving a string between them means changing the call.
		/// </summary>
		private ResourceManager _rmApp;
		private ResourceManager _rmStr;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private commonnet.ClippedPanel clippanGeneralSettings;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPrinters;
		private System.Windows.Forms.TabPage tpRecipients;
		private System.Windows.Forms.Button btnTestMessage;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imlGreyChecks;
		private System.Windows.Forms.ImageList imlGreyChecksXPTheme;
		private System.Windows.Forms.TextBox txtSMTPServer;
		private commonnet.ClippedPanel clippanRecipients;
		private System.Windows.Forms.Button btnPeopleClear;
		private System.Windows.Forms.Button btnPeopleNone;
		private System.Windows.Forms.Button btnPeopleAll;
		private System.Windows.Forms.ListView lvRecipients;
		private System.Windows.Forms.ColumnHeader colEMail;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnPeopleEdit;
		private System.Windows.Forms.Button btnPeopleRemove;
		private System.Windows.Forms.Button btnPeopleAdd;
		private commonnet.ClippedPanel clippanPrinters;
		private System.Windows.Forms.Button btnPrintersNone;
		private System.Windows.Forms.Button btnPrintersAll;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView lvPrinters;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colLocation;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TextBox txtFromEmail;
		private System.Windows.Forms.Label lbFromEmail;
		private System.Windows.Forms.ImageList imlWhiteChecks;
	}
}
