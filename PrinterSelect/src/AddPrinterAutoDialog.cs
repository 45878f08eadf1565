/*
 * Shows a modal dialog that lists the network modelers reported by a ModelerList, lets the user
 * pick one or more, and hands the picks back through ModelersToAdd. The constructor subscribes to
 * the list's device added and removed events and localizes the controls. On Load, pvtDoGetModelers
 * parses the XML device list, filters each UDN by its internal type against the modelerType modes,
 * and fills both the list view and m_Modelers, which is keyed by UDN. Later device events, which
 * may arrive on another thread, are marshalled to the UI thread and keep the two in step, while
 * selection changes drive pvtSetControlSensitivity and pvtUpdatePrinterInfo and the Add buttons
 * build the result and set DialogResult to OK.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.Resources; 
using ModelServerTypes;
using commonnet;

namespace PrinterSelect
{
	/// <summary>
	/// Summary description for AddPrinterAutoDialog.
	/// </summary>
	public class AddPrinterAutoDialog : System.Windows.Forms.Form
	{
        //// class data /////

          // in the interface "command set" that this dialog needs, these are a "subset"
        ModelServerTypes.IModelerList m_ModelerList;
        /// <summary>
        /// All discovered modelers that passed the type filter, looked up by UDN in
        /// pvtUpdatePrinterInfo, btnAdd_Click and MyOnDeviceRemoved; pvtDoGetModelers replaces it
        /// with a new collection whenever it finds a non-empty device list.
        /// </summary>
        ModelServerTypes.Modelers 	  m_Modelers;
        /// <summary>
        /// Keys are the allowed internal modeler types, filled once in the constructor by
        /// GetInsightModes; pvtValidModelerType only tests whether a key is present.
        /// </summary>
        System.Collections.Hashtable  m_modelerTypes;
        /// <summary>
        /// UDNs the caller already has; a match switches a row to the image chosen by
        /// m_ExistingImageIndexHandler. It starts as an empty array so Array.IndexOf works before
        /// the setter is used.
        /// </summary>
        string[] m_sarrExistingUDN;
        /// <summary>
        /// Button of the last MouseDown on the list view, kept because the DoubleClick handler gets
        /// plain EventArgs with no button information.
        /// </summary>
        MouseButtons m_mButton;
        ClientImageIndexHandler m_ImageIndexHandler;
        ClientExistingUDNIndexHandler m_ExistingImageIndexHandler;
        /// <summary>
        /// Result handed out by ModelersToAdd; cleared on Load and rebuilt by btnAdd_Click, or
        /// replaced by the m_Modelers object itself in btnAddAll_Click.
        /// </summary>
        ModelServerTypes.Modelers m_SelectedModelers;
        /// <summary>
        /// Name and location text saved when the text boxes are disabled for a multiple selection,
        /// put back when a single row is selected again.
        /// </summary>
        string m_sPersistLocation;
        string m_sPersistName;
        /// <summary>
        /// True while pvtSetControlSensitivity has the name and location boxes disabled; it stops
        /// the save and restore steps from running again on repeated selection events.
        /// </summary>
        bool m_bNameLocDisabled;
        /// <summary>
        /// Used only to wrap the device event handlers for Control.Invoke when an event arrives off
        /// the UI thread.
        /// </summary>
        private delegate void MyOnDeviceAddedHandler(string sDevice);
        private delegate void MyOnDeviceRemovedHandler(string sDevice);

        private ResourceManager _rmApp;  // application.netRes.dll
        private ResourceManager _rmStr;  // common.netRes.dll

		// delegates
        public delegate int ClientExistingUDNIndexHandler( string sInternalType );
        /// <summary>
        /// Supplied by the caller to pick an image index from a row's internal type; this dialog
        /// always passes an empty string as the second argument.
        /// </summary>
        public delegate int ClientImageIndexHandler(string sInternalType, string sModelerName);


        //////////////

        public AddPrinterAutoDialog()
        {
            // Set only at the end of the try block; if anything throws first, the finally block
            // disposes the half-built form before the exception leaves the constructor.
            bool bConstructed = false;
		    try {
                m_modelerTypes = new System.Collections.Hashtable();

                // Fills m_modelerTypes before any device can be listed, since pvtValidModelerType
                // depends on it.
                commonnet.InsightUtil.GetInsightModes("modelerType", m_modelerTypes, false);

                try {
                    this.m_ModelerList = new ModelerList();
                    // These events may fire on a thread other than the UI thread; both handlers
                    // check InvokeRequired and re-dispatch themselves.
                    this.m_ModelerList.DeviceAdded += new ModelServerTypes.DeviceAddRemoveHandler( this.MyOnDeviceAdded);
                    this.m_ModelerList.DeviceRemoved += new ModelServerTypes.DeviceAddRemoveHandler( this.MyOnDeviceRemoved);
                    this.m_Modelers =  new ModelServerTypes.Modelers();
                    this.m_SelectedModelers = new ModelServerTypes.Modelers();
                    //
                    // Required for Windows Form Designer support
                    //
                    InitializeComponent();

                    // Related to localization
                    _rmApp = RaldezaUtil.GetApplicationResources();
                    // The shared string resources supply the validation error texts used in
                    // btnAdd_Click.
                    _rmStr = RaldezaUtil.GetStringResources();
                    btnAdd.Text = _rmApp.GetString("AddPrinterAutoDialog.btnAdd.Text");
                    gbcPrinterInfo.Text = _rmApp.GetString("AddPrinterAutoDialog.gbcPrinterInfo.Text");
                    this.Text = _rmApp.GetString("AddPrinterAutoDialog.Text");
                    gbcNetworkPrinters.Text = _rmApp.GetString("AddPrinterAutoDialog.gbcNetworkPrinters.Text");

                    // An empty array rather than null, so the existing-UDN lookup while building
                    // rows works when the caller never sets ExistingUDNModelers.
                    m_sarrExistingUDN = new string [ 0 ];

                    this.lvNetworkPrinters.SmallImageList = null;
                    this.m_ImageIndexHandler = null;

                    //for 3d printing don't display the serial number in the dialog
                    //because the service doesn't know the serial # yet
                    if (RaldezaUtil.IsDesignjet3D())
                    {
                        // Hides the serial number caption and value when IsDesignjet3D reports
                        // true; pvtUpdatePrinterInfo still writes into the hidden label.
                        label3.Visible = false;
                        lblSerialNum.Visible = false;
                    }
                
                
                }
                catch(Exception ex) {

                    // A failure while creating the list, wiring events or building controls is
                    // logged, reported in a message box, and then rethrown unchanged.
                    Debug.WriteLine(string.Format("CATEX: ** Excep in AddPrinterAutoDialog() constructor, [{0}]",ex.ToString()));

                    // The failure may have happened before the localization step, so the
                    // application resources are fetched here if still missing.
                    if (_rmApp == null)
                    {
                        _rmApp = RaldezaUtil.GetApplicationResources();
                    }

                    System.Text.StringBuilder stringBuilderMsgText = new System.Text.StringBuilder();
                    stringBuilderMsgText.Append(_rmApp.GetString("AddPrinterAutoDialog.3DPrinterServiceErrorText"));

                    System.Windows.Forms.MessageBox.Show(
                        stringBuilderMsgText.ToString(),
                        _rmApp.GetString("PrinterSelect.PrinterStatusError")
                        );

                    // A bare throw keeps the original stack trace; the finally block below still
                    // runs and disposes the form.
                    throw;
                }
                bConstructed = true;
            }
            finally {
                if (!bConstructed)
                    base.Dispose(true);
            }
		}

        /// <summary>
        /// Write-only; it must be set before the dialog is shown so the existing-image override
        /// applies when rows are built on Load.
        /// </summary>
        public string[] ExistingUDNModelers
        {
            set {
                this.m_sarrExistingUDN = value;
            }
        }

        /// <summary>
        /// After the constructor this is null, and rows show no image until the caller assigns a
        /// list.
        /// </summary>
        public System.Windows.Forms.ImageList ModelerSmallImageList {
            set {
                this.lvNetworkPrinters.SmallImageList = value;
            }
        }

        /// <summary>
        /// Without this handler no image index is set at all, and the existing-UDN handler is never
        /// consulted either.
        /// </summary>
        public ClientImageIndexHandler ClientImageIndexDelegate {
            set {
                this.m_ImageIndexHandler = value;
            }
        }

        public ClientExistingUDNIndexHandler ClientExistingUDNIndexDelegate {
            set {
                this.m_ExistingImageIndexHandler = value;
            }
        }

        /// <summary>
        /// Returns the collection itself, not a copy; after Add All it is the same object as
        /// AllUdnModelers.
        /// </summary>
        public ModelServerTypes.Modelers ModelersToAdd {
            get {
                return m_SelectedModelers;
            }
        }

        /// <summary>
        /// Refreshes only when no modelers are known; the refresh also clears and rebuilds the list
        /// view and blanks the info labels.
        /// </summary>
        public ModelServerTypes.Modelers AllUdnModelers {
            get {
                if (m_Modelers.Count <= 0)
                {
                    pvtDoGetModelers();
                }
                return this.m_Modelers;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            // Components are disposed first, with base.Dispose in finally, so the form's own
            // cleanup runs even if a component throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }

        }

        private void AddPrinterAutoDialog_Load(object sender, System.EventArgs e)
        {
            // At 120 DPI (125 percent scaling) the type column is widened by 25 pixels; every
            // other DPI keeps the width from the resources.
            if(this.CreateGraphics().DpiX == 120)
            {
                colType.Width += 25;
            }

            // Clears the saved name and location and marks the boxes enabled, so
            // pvtSetControlSensitivity starts from a known state.
            m_sPersistLocation = "";
            m_sPersistName = "";
            this.m_bNameLocDisabled = false;
            pvtDoGetModelers();
            // Clears any result left over from an earlier showing of the same dialog instance.
            m_SelectedModelers.Clear();
            lvNetworkPrinters.Focus();
        }
        /// <summary>
        /// Rebuilds the rows from the device list. GetDevices returns XML whose first element is
        /// expected to be ModelerNames with a comma-separated UDN list as its text; each UDN is
        /// queried for address, model and serial number, filtered by internal type, and added both
        /// as a row and as a Modeler. A failure on one UDN is logged and only that UDN is skipped.
        /// </summary>
        private void pvtDoGetModelers()
        {
            this.lvNetworkPrinters.Items.Clear();

            lblSerialNum.Text = "";
            lblIPAddress.Text = "";

			string devices = m_ModelerList.GetDevices();
            
            XmlParserContext parserContext =
                new XmlParserContext(
                null,
                null,
                null,
                XmlSpace.None);

            // Reading the string as an element fragment lets a bare element be parsed without a
            // document declaration.
            XmlTextReader tr = new XmlTextReader(devices,
                XmlNodeType.Element, parserContext);      
            // The first Read positions on the outer element; anything other than ModelerNames
            // leaves the list empty.
            tr.Read();

            if (tr.LocalName.Equals("ModelerNames")) {          
                // Moves to the child node whose Value is the UDN list; for example "a,b," splits
                // into "a", "b" and an empty entry that the loop skips.
                tr.Read();
                string sDeviceString = tr.Value;

                if (!(sDeviceString.Equals(""))) {
                    char[] delimiter = new char[1];
                    delimiter[0] = ',';

                    string[] udns = sDeviceString.Split(delimiter);

                    m_Modelers = new ModelServerTypes.Modelers();

                    string sIPAddress = null;
                    string sModel = null;
                    string sModelerInternalModel;
                    string sFriendlyModel;
                    string sSerialNumber = null;

                    foreach (string udn in udns) {
                        // Reset for every UDN so values from the previous device never carry over
                        // if GetDeviceInfo leaves an argument unchanged.
                        sIPAddress = "";
                        sModel = "";
                        sSerialNumber = "";
                        if (!(udn.Equals(""))) {                  
                            try {

                                m_ModelerList.GetDeviceInfo(udn, ref sIPAddress, ref sModel, ref sSerialNumber);

                                // The type check runs after GetDeviceInfo, so a UDN of a filtered
                                // type is still queried but never listed or stored.
                                sModelerInternalModel = pvtTypeFromUDN(udn);
                                if (!pvtValidModelerType(sModelerInternalModel)) {
                                    continue;
                                }

                                // this gets added to the list view
                                ListViewItem  lvi = new ListViewItem(udn);
                                sFriendlyModel = pvtFriendlyTypeFromUDN(udn);
						        lvi.SubItems.Add(sFriendlyModel);
   
                                // Images?
                                ClientImageIndexHandler eih = this.m_ImageIndexHandler;
                                // The existing-UDN override is looked up only inside this block,
                                // so it needs ClientImageIndexHandler to be set as well.
                                if (eih != null) {
                                    // not an existing imageindex here !!
                                    lvi.ImageIndex = eih(sModelerInternalModel, "");

                                    // let's see if this is already defined in the existing list
                                    if ( Array.IndexOf( this.m_sarrExistingUDN, udn ) >= 0 ) {
                                        ClientExistingUDNIndexHandler eeih = this.m_ExistingImageIndexHandler;
                                        if ( eeih != null ) {
                                            lvi.ImageIndex = eeih(sModelerInternalModel);
                                        }
                                    }

                                }

                                // Row text and Modeler.UDN are the same string; the row text is
                                // later used as the key into m_Modelers.
                                lvNetworkPrinters.Items.Add(lvi);     
                                
                                ModelServerTypes.Modeler devtemp = new ModelServerTypes.Modeler();
                                devtemp.UDN = udn;
                                // Name defaults to the UDN; btnAdd_Click replaces it only when
                                // exactly one row is selected.
                                devtemp.Name = devtemp.UDN;
                                devtemp.IPAddress = sIPAddress;
                                devtemp.InternalModel = sModelerInternalModel;
                                devtemp.Model = sFriendlyModel;
                                devtemp.SerialNumber = sSerialNumber;

                                devtemp.Location = "";

                                m_Modelers.Add( devtemp );



                            } catch(Exception ex) {

                                Debug.WriteLine(string.Format("CATEX: ** Excep in AddPrinterAutoDialog.pvtDoGetModelers(), [{0}]",ex.ToString()));

                            }

                        }
                    }

                    // Selecting the first row raises SelectedIndexChanged, which fills the info
                    // panel; with ascending sorting this is the first UDN in sort order.
                    if (lvNetworkPrinters.Items.Count > 0) {
                        lvNetworkPrinters.Items[0].Selected = true;
                    }

                }

            }



            
            // Runs even when no devices were found, so the Add buttons end up disabled for an
            // empty list.
            pvtSetControlSensitivity();
        }

        private bool pvtValidModelerType(string sModelerType) 
        {
            // Matching is by the Hashtable's default, case-sensitive key comparison; a UDN that
            // pvtTypeFromUDN cannot map arrives here as "Unknown" and passes only if that key
            // exists.
            return( this.m_modelerTypes.ContainsKey( sModelerType ) );
        }

        private void lvNetworkPrinters_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Sensitivity is updated before the info panel, so the UDN written into txtName by
            // pvtUpdatePrinterInfo replaces any name that was just restored.
            pvtSetControlSensitivity();
            pvtUpdatePrinterInfo();
        }

        private void lvNetworkPrinters_MouseDown(object sender, MouseEventArgs e)
        {
            this.m_mButton = e.Button;
        }

        private void lvNetworkPrinters_DoubleClick(object sender, System.EventArgs e)
        {
            // Only a left-button double-click acts as Add; a double-click with another button does
            // nothing.
            if ( this.m_mButton == MouseButtons.Left ) {
                btnAdd_Click(this, new System.EventArgs());
            }
        }

        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            // With nothing selected the dialog still closes with OK, and ModelersToAdd stays as it
            // was, which is empty after Load.
            if (lvNetworkPrinters.SelectedItems.Count > 0)
            {
                
		        // ValidateModelerText returns true when the text breaks its rules, which is why
		        // true leads to the error message.
		        if (commonnet.ValidateModelerText.Name(txtName.Text))
                {
				
			        System.Windows.Forms.MessageBox.Show(this._rmStr.GetString("PrinterSelect.NameFieldLimited"),
				        this._rmStr.GetString("ErrorText"),
				        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error,
				        System.Windows.Forms.MessageBoxDefaultButton.Button1);
                     // The result stays None, so the dialog stays open after a validation error;
                     // btnAdd carries no DialogResult, and only a valid entry sets OK below.
                     this.DialogResult = System.Windows.Forms.DialogResult.None;
		        }
                else if (commonnet.ValidateModelerText.Location(txtLocation.Text))
                {
				
			        System.Windows.Forms.MessageBox.Show(this._rmStr.GetString("PrinterSelect.LocationFieldLimited"),
				        this._rmStr.GetString("ErrorText"),
				        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error,
				        System.Windows.Forms.MessageBoxDefaultButton.Button1);
                     this.DialogResult = System.Windows.Forms.DialogResult.None;
		        }
                else if (txtName.Text.Trim(" ".ToCharArray()).Equals("") 
						 && lvNetworkPrinters.SelectedItems.Count == 1)
				{
					// An all-blank name is refused only for a single selection; with several rows
					// the name box is disabled and each Modeler keeps its UDN as name.
					System.Windows.Forms.MessageBox.Show(_rmApp.GetString("EnterModelerName"),
                        _rmStr.GetString("ErrorText"),
						System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error,
						MessageBoxDefaultButton.Button1);
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
				}else {
                    
                    
                    
                    string sUDN;
                    // Rebuilt from scratch on each successful click, so nothing from an earlier
                    // attempt remains in the result.
                    m_SelectedModelers.Clear();
                    for (int i=0; i<lvNetworkPrinters.SelectedItems.Count; i++) 
                    {
                        sUDN = lvNetworkPrinters.SelectedItems[i].Text;                    
                        // Clone keeps the Name and Location edits off the entries in m_Modelers,
                        // so the stored list keeps its defaults.
                        Modeler mod = m_Modelers[sUDN].Clone() as Modeler;                        
                        
                        if (lvNetworkPrinters.SelectedItems.Count == 1)
                        {
                            // Only blanks are trimmed, not tabs; for example "  Lab A  " becomes
                            // "Lab A".
                            mod.Name = txtName.Text.Trim(" ".ToCharArray());
                            mod.Location = txtLocation.Text.Trim(" ".ToCharArray());
                        }
                        m_SelectedModelers.Add(mod);
                    }
                    this.DialogResult = DialogResult.OK;
                }
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void btnAddAll_Click(object sender, System.EventArgs e)
        {            
            // Shares the m_Modelers object rather than copying it, so later device events change
            // the result too; the designer also gives btnAddAll DialogResult.OK.
            m_SelectedModelers = m_Modelers;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Handles a device announced after the list was built. Off the UI thread it re-enters
        /// itself through Invoke, which blocks the calling thread until the UI thread has run it;
        /// on the UI thread it adds one row and one Modeler the same way pvtDoGetModelers does.
        /// </summary>
        private void MyOnDeviceAdded(string sDevice)
        {
            /* be sure we're on the UI thread */
            if (this.InvokeRequired) {
                object[] args = { sDevice };
                this.Invoke(new MyOnDeviceAddedHandler
                    (this.MyOnDeviceAdded), args);
            }
            else {
                string sIPAddress = "";
                string sModel = "";
                string sSerialNumber = "";

                try {
                    // An exception from the lookup or the list update is logged and the device
                    // left out, while control sensitivity is still updated afterwards.
                    m_ModelerList.GetDeviceInfo(sDevice, ref sIPAddress, ref sModel, ref sSerialNumber);                    
                    // As in pvtDoGetModelers, a device whose type pvtValidModelerType rejects is
                    // not listed.
                    ListViewItem lvi = new ListViewItem(sDevice);
                    string sInternalType = pvtTypeFromUDN(sDevice);
                    if (!pvtValidModelerType(sInternalType)) {
                        return;
                    }
                    string sFriendlyType = pvtFriendlyTypeFromUDN(sDevice);
					lvi.SubItems.Add(sFriendlyType);
   
                    ClientImageIndexHandler eih = this.m_ImageIndexHandler;
                    if (eih != null) {
                        // not an existing imageindex here !!
                        lvi.ImageIndex = eih
                            (sInternalType, "");

                        if ( Array.IndexOf( this.m_sarrExistingUDN, sDevice ) >= 0 ) {
                            ClientExistingUDNIndexHandler eeih = this.m_ExistingImageIndexHandler;
                            if ( eeih != null ) {
                                lvi.ImageIndex = eeih( sInternalType );
                            }
                        }
                    }

                    lvNetworkPrinters.Items.Add(lvi);     
                
                    Modeler devtemp = new Modeler();
                    devtemp.UDN = sDevice;
                    devtemp.Name = devtemp.UDN;
                    devtemp.IPAddress = sIPAddress;
                    devtemp.Model = sFriendlyType;
                    devtemp.InternalModel = sInternalType;
                    devtemp.SerialNumber = sSerialNumber;
                    devtemp.Location = "";
                    m_Modelers.Add(devtemp);

                    // When this is the only known device, row 0 is selected so the info panel
                    // fills without user action.
                    if (m_Modelers.Count == 1) {
                        lvNetworkPrinters.Items[0].Selected = true;
                    }


                } catch(Exception ex) {

                    Debug.WriteLine(string.Format("CATEX: ** Excep in AddPrinterAutoDialog.MyOnDeviceAdded(), [{0}]",ex.ToString()));

                }
                pvtSetControlSensitivity();
            }
        }

        
        /// <summary>
        /// Removes a device's row and Modeler, then keeps a row selected if any remain. Like
        /// MyOnDeviceAdded, it re-dispatches itself to the UI thread through Invoke.
        /// </summary>
        private void MyOnDeviceRemoved(string sDevice)
        {
            /* must be on the UI thread */
            if (this.InvokeRequired) {

                object[] args = { sDevice };
                this.Invoke(new MyOnDeviceRemovedHandler
                    (this.MyOnDeviceRemoved), args);
            }
            else {
                // Index of the first selected row before removal, or -1 when nothing was selected;
                // used to choose a neighbouring row afterwards.
                int iLastSelectedIndex = -1;
                if (lvNetworkPrinters.SelectedIndices.Count > 0) {
                    iLastSelectedIndex = lvNetworkPrinters.SelectedIndices[0];                    
                }                 
                

                ListViewItem lvi = pvtFindInListView(lvNetworkPrinters, sDevice);
                lvNetworkPrinters.Items.Remove(lvi);

                // Reselects only when the removal left no selection. Example: three rows with row
                // 2 selected and removed leave two rows; 2 equals the new count, so row 1 is
                // chosen. If row 0 was selected and removed, 0 is below the count and the new row
                // 0 is chosen.
                if (lvNetworkPrinters.Items.Count > 0 && lvNetworkPrinters.SelectedIndices.Count == 0) {
                    int iNewSelection;
                    if (iLastSelectedIndex == -1)
                        iNewSelection = 0;
                    else if (iLastSelectedIndex < lvNetworkPrinters.Items.Count)
                        iNewSelection = iLastSelectedIndex;
                    else if (iLastSelectedIndex == lvNetworkPrinters.Items.Count)
                        iNewSelection = iLastSelectedIndex - 1;
                    else 
                        iNewSelection = 0;

                    lvNetworkPrinters.Items[iNewSelection].Selected = true;
                }

                // With no rows left there is no selection change to blank the labels, so they are
                // cleared here.
                if (lvNetworkPrinters.Items.Count == 0) {
                    lblSerialNum.Text = "";
                    lblIPAddress.Text = "";
                }
 
                // m_Modelers is updated after the list view and matched by UDN.
                m_Modelers.Remove(sDevice);


                pvtSetControlSensitivity();


            }
        }

        /// <summary>
        /// Gets the display type for a UDN.
        /// </summary>
        /// <param name="sUDN"></param>
        /// <returns></returns>
        private string pvtFriendlyTypeFromUDN(string sUDN) {
            string retVal = "Unknown";

            char[] searchchars = new char[6];
            searchchars[0] = 'P';
            searchchars[1] = 'T';
            searchchars[2] = 'M';
            searchchars[3] = 'K';
            searchchars[4] = 'D';
            searchchars[5] = 'd';

            // The last occurrence of any of these letters marks where the suffix starts, and the
            // text before it is handed to pvtTypeFromUDN. Example: in "bst768PTMKDw" the last
            // match is D at index 10, so "bst768PTMK" is passed on, split at P to "bst768", mapped
            // to "dimension", and then turned into display text.
            int seperator = sUDN.LastIndexOfAny(searchchars);

            // something must have been set!
            if (seperator > 1) {
                // Reached only when the match is at index 2 or later; a match at 0 or 1, or none
                // at all (-1), leaves "Unknown".
                string str = sUDN.Substring(0, seperator ); 
          
                retVal = Modeler.DisplayTypeFromInternalMType(
                    pvtTypeFromUDN(str));
            }

            return retVal;
        }

        private string pvtTypeFromUDN(string sUDN) {
            // as of 12-2-04, this uuid modeler can return would be the following:
            
            // "uuid:4dfdb7cd-57e5-4294-846f-dc6b54188bb2::urn:schemas-upnp-org:service:DesignJetPTM:dimension"    
            // "uuid:4c9e31bc-e82b-5659-9130-8f44b46781c2PTMKDw" 
           
            string retVal = "Unknown";


            char[] searchchars = new char[5];
            searchchars[0] = 'P';
            searchchars[1] = 'T';
            searchchars[2] = 'M';
            searchchars[3] = 'K';
            searchchars[4] = 'D';

            // grab whatever is to the left of this "internal name"
            string [] tempB = sUDN.Split(searchchars);

            // Only the text before the first P, T, M, K or D is compared, case-sensitively and as
            // a whole string; a prefix not listed here gives "Unknown". Both "titanti" and
            // "tclass" give the same result.
            if (tempB[0].Equals( "bst768")) {
                retVal = "dimension";
            }
            else if (tempB[0].Equals( "sst768")) {
                retVal = "schooner";
            }
            else if (tempB[0].Equals( "pp768")) {
                retVal = "spinnaker";
            }
            else if (tempB[0].Equals( "bst1200")) {
                retVal = "oahu";
            }
            else if (tempB[0].Equals( "sst1200")) {
                retVal = "kona";
            }
            else if (tempB[0].Equals( "bst1200es")) {
                retVal = "bst1230";
            }
            else if (tempB[0].Equals( "sst1200es")) {
                retVal = "sst1230";
            }
            else if (tempB[0].Equals( "telnedex1")) {
                retVal = "kapaa";
            }
            else if (tempB[0].Equals( "telnedex2")) {
                retVal = "waikiki";
            }
            else if (tempB[0].Equals( "telnedex3")) {
                retVal = "mercury";
            }
            else if (tempB[0].Equals( "solo")) {
                retVal = "solo";
            }
            else if (tempB[0].Equals( "is1")) {
                retVal = "lahaina";
            }
            else if (tempB[0].Equals( "is2")) {
                retVal = "kapalua";
            }
            else if (tempB[0].Equals( "uprint")) {
                retVal = "hana";
            }
            else if (tempB[0].Equals( "uprint2")) {
                retVal = "paia";
            }
            else if (tempB[0].Equals( "uprint3")) {
                retVal = "kaila";
            }
            else if (tempB[0].Equals("uprint4")) {
				retVal = "molokai";
			}
            else if (tempB[0].Equals( "elite")) {
                retVal = "lanai";
            }
            else if (tempB[0].Equals("200mc")) {
				retVal = "200mc";
			}
			else if (tempB[0].Equals( "titanti")) {
				retVal = "titanti";
			}
            else if (tempB[0].Equals( "900mc")) {
				retVal = "lffs";
			}
			else if (tempB[0].Equals( "f900")) {
				retVal = "f900";
			}
			else if (tempB[0].Equals( "360mcs")) {
				retVal = "mc360";
			}
			else if (tempB[0].Equals( "360mcl")) {
				retVal = "mc360l";
			}
            else if (tempB[0].Equals( "telnedex4")) {
                retVal = "kahuku";
            }
            else if (tempB[0].Equals( "400mcl")) {
                retVal = "vt2l";
            }
            else if (tempB[0].Equals( "400mcs")) {
                retVal = "vt2s";
            }
            else if (tempB[0].Equals( "f170")) {
                retVal = "dorado1";
            }
			else if (tempB[0].Equals( "f270")) {
                retVal = "dorado2";
            }
            else if (tempB[0].Equals( "f370")) {
                retVal = "dorado3";
            }
            else if (tempB[0].Equals( "f120")) {
                retVal = "dorado4";
            }
            else if (tempB[0].Equals( "dorado5")) {
                retVal = "dorado5";
            }
            else if (tempB[0].Equals( "dorado6")) {
                retVal = "dorado6";
            }
            else if (tempB[0].Equals( "tclass")) {
                retVal = "titanti";
            }
            else if (tempB[0].Equals( "telnedex7")) {     // kula
                retVal = "kula";
            }
            else if (tempB[0].Equals( "telnedexF1")) {     // tarpon1
                retVal = "tarpon1";
            }

            // The result is the internal type used as key into m_modelerTypes and passed to the
            // image index handlers.
            return retVal;

        }

        private void pvtUpdatePrinterInfo() {
            // note - as of 6-24-04 - they want this to work for a single selected
            // item in the list view, so that would be the only one that can supply
            // this info. so we do it this way for now, seek from m_Modelers instead
            // of via non-public methods for the package(s)

            if (lvNetworkPrinters.SelectedItems.Count == 1) {
                
                // With exactly one selection, SelectedIndices[0] is that row, and its text is the
                // UDN that keys m_Modelers.
                int iIndex = lvNetworkPrinters.SelectedIndices[0];
                string sUDN = lvNetworkPrinters.Items[iIndex].Text;

                Modeler dev = m_Modelers[sUDN];

                lblSerialNum.Text = dev.SerialNumber;
                lblIPAddress.Text = dev.IPAddress;
                lblType.Text = dev.Model;
                // The name box defaults to the UDN each time a single row is selected.
                txtName.Text = sUDN;

            } else {

                // With zero or several rows selected the panel is blanked; the location box is
                // left as it is.
                lblSerialNum.Text = "";
                lblIPAddress.Text = "";
                lblType.Text = "";

                txtName.Text = "";

            }

            
        }

        /// <summary>
        /// Find a listview item with a particular subitem text or return null.
        /// </summary>
        /// <param name="lv"></param>
        /// <param name="sText"></param>
        /// <returns></returns>
        private ListViewItem pvtFindInListView(ListView lv, string sText) {
            // Compares the row text, which is the UDN, not any subitem; returns the first match,
            // or null when none is found.
            ListViewItem retVal = null;
            foreach (ListViewItem lvi in lv.Items) {
                if (lvi.Text.Equals(sText)) {
                    retVal = lvi;
                    break;
                }
            }
            return retVal;

        }

        /// <summary>
        /// Keeps the name and location boxes in step with the selection and enables the Add buttons
        /// only when the list has rows.
        /// </summary>
        private void pvtSetControlSensitivity() {

            bool bEnableName = true;

            // Disables the boxes on an empty list, or on a move to several selected rows; the
            // m_bNameLocDisabled check stops a second multi-select event from saving the blanks
            // written below over the saved text.
            if ( (lvNetworkPrinters.Items.Count == 0 )
                 || ( (lvNetworkPrinters.SelectedItems.Count > 1) 
                      && (!this.m_bNameLocDisabled) ) ) {

                m_sPersistLocation = txtLocation.Text;
                m_sPersistName = txtName.Text;

                txtName.Text = "";
                txtLocation.Text = "";

                txtName.Enabled = false;
                txtLocation.Enabled = false;


                this.m_bNameLocDisabled = true;

            } else if ( (lvNetworkPrinters.SelectedItems.Count == 1) 
                         && (this.m_bNameLocDisabled == bEnableName) ) {

                // Re-enables only when one row is selected and the boxes were disabled;
                // bEnableName is always true, so the test is just m_bNameLocDisabled. With rows
                // present but none selected, neither branch runs and the boxes keep their state.
                txtName.Enabled = true;
                txtLocation.Enabled = true;
                txtName.Text = m_sPersistName;
                txtLocation.Text = m_sPersistLocation;
                
                this.m_bNameLocDisabled = false;

            }

            // Both Add buttons depend only on the row count, not on the selection; btnAdd_Click
            // deals with the no-selection case itself.
            btnAdd.Enabled = (lvNetworkPrinters.Items.Count > 0);
            btnAddAll.Enabled = (lvNetworkPrinters.Items.Count > 0);
            

        }




        #region Windows Form Designer generated code

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtLocation;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnAddAll;
        private System.Windows.Forms.Label lblSerialNum;
		private System.Windows.Forms.Label lblIPAddress;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Sorted ascending by row text with HideSelection off, so the selected row stays
		/// highlighted while a text box has focus.
		/// </summary>
		private System.Windows.Forms.ListView lvNetworkPrinters;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colType;
		private ClippedPanel gbcPrinterInfo;
		private ClippedPanel gbcNetworkPrinters;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddPrinterAutoDialog));
			this.gbcPrinterInfo = new ClippedPanel();
			this.lblIPAddress = new System.Windows.Forms.Label();
			this.lblSerialNum = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.gbcNetworkPrinters = new ClippedPanel();
			this.lvNetworkPrinters = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnAddAll = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.gbcPrinterInfo.SuspendLayout();
			this.gbcNetworkPrinters.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbcPrinterInfo
			// 
			this.gbcPrinterInfo.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.gbcPrinterInfo.ClipBottomLeft = false;
			this.gbcPrinterInfo.ClipBottomRight = false;
			this.gbcPrinterInfo.ClipTopLeft = false;
			this.gbcPrinterInfo.ClipTopRight = false;
			this.gbcPrinterInfo.ColoredBorder = false;
			this.gbcPrinterInfo.Controls.Add(this.lblIPAddress);
			this.gbcPrinterInfo.Controls.Add(this.lblSerialNum);
			this.gbcPrinterInfo.Controls.Add(this.label3);
			this.gbcPrinterInfo.Controls.Add(this.label2);
			this.gbcPrinterInfo.Controls.Add(this.txtLocation);
			this.gbcPrinterInfo.Controls.Add(this.txtName);
			this.gbcPrinterInfo.Controls.Add(this.label6);
			this.gbcPrinterInfo.Controls.Add(this.label1);
			this.gbcPrinterInfo.Controls.Add(this.label7);
			this.gbcPrinterInfo.Controls.Add(this.lblType);
			resources.ApplyResources(this.gbcPrinterInfo, "gbcPrinterInfo");
			this.gbcPrinterInfo.Name = "gbcPrinterInfo";
			// 
			// lblIPAddress
			// 
			resources.ApplyResources(this.lblIPAddress, "lblIPAddress");
			this.lblIPAddress.Name = "lblIPAddress";
			// 
			// lblSerialNum
			// 
			resources.ApplyResources(this.lblSerialNum, "lblSerialNum");
			this.lblSerialNum.Name = "lblSerialNum";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtLocation
			// 
			resources.ApplyResources(this.txtLocation, "txtLocation");
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLocation_KeyPress);
			// 
			// txtName
			// 
			resources.ApplyResources(this.txtName, "txtName");
			this.txtName.Name = "txtName";
			this.txtName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtName_KeyPress);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// lblType
			// 
			resources.ApplyResources(this.lblType, "lblType");
			this.lblType.Name = "lblType";
			// 
			// gbcNetworkPrinters
			// 
			this.gbcNetworkPrinters.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.gbcNetworkPrinters.ClipBottomLeft = false;
			this.gbcNetworkPrinters.ClipBottomRight = false;
			this.gbcNetworkPrinters.ClipTopLeft = false;
			this.gbcNetworkPrinters.ClipTopRight = false;
			this.gbcNetworkPrinters.ColoredBorder = false;
			this.gbcNetworkPrinters.Controls.Add(this.lvNetworkPrinters);
			resources.ApplyResources(this.gbcNetworkPrinters, "gbcNetworkPrinters");
			this.gbcNetworkPrinters.Name = "gbcNetworkPrinters";
			// 
			// lvNetworkPrinters
			// 
			this.lvNetworkPrinters.AllowColumnReorder = true;
			this.lvNetworkPrinters.BackColor = System.Drawing.SystemColors.Window;
			this.lvNetworkPrinters.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvNetworkPrinters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.colName,
																							this.colType});
			resources.ApplyResources(this.lvNetworkPrinters, "lvNetworkPrinters");
			this.lvNetworkPrinters.HideSelection = false;
			this.lvNetworkPrinters.Name = "lvNetworkPrinters";
			this.lvNetworkPrinters.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvNetworkPrinters.UseCompatibleStateImageBehavior = false;
			this.lvNetworkPrinters.View = System.Windows.Forms.View.Details;
			this.lvNetworkPrinters.DoubleClick += new System.EventHandler(this.lvNetworkPrinters_DoubleClick);
			this.lvNetworkPrinters.SelectedIndexChanged += new System.EventHandler(this.lvNetworkPrinters_SelectedIndexChanged);
			this.lvNetworkPrinters.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvNetworkPrinters_MouseDown);
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			// 
			// colType
			// 
			resources.ApplyResources(this.colType, "colType");
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnAddAll
			// 
			resources.ApplyResources(this.btnAddAll, "btnAddAll");
			this.btnAddAll.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnAddAll.Name = "btnAddAll";
			this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			// 
			// AddPrinterAutoDialog
			// 
			this.AcceptButton = this.btnAdd;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnAddAll);
			this.Controls.Add(this.gbcNetworkPrinters);
			this.Controls.Add(this.gbcPrinterInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddPrinterAutoDialog";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.AddPrinterAutoDialog_Load);
			this.gbcPrinterInfo.ResumeLayout(false);
			this.gbcPrinterInfo.PerformLayout();
			this.gbcNetworkPrinters.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        private void txtName_KeyPress(object sender, KeyPressEventArgs e)
		{
			char chKey = e.KeyChar;
            // Blocks a typed character that ValidateModelerText.Name flags, except Backspace so
            // deletion still works; pasted text does not pass through KeyPress and is checked
            // again in btnAdd_Click.
            if(ValidateModelerText.Name(chKey.ToString()) && e.KeyChar != Convert.ToChar(Keys.Back))
            {
				e.Handled = true;
			}
		}

        private void txtLocation_KeyPress(object sender, KeyPressEventArgs e)
		{
			char chKey = e.KeyChar;
			// Same per-key filter for the location box, using the Location rule and the same
			// Backspace exception.
			if(ValidateModelerText.Location(chKey.ToString()) && e.KeyChar != Convert.ToChar(Keys.Back))
			{
				e.Handled = true;
			}
		}
		#endregion

	}
}
