using System;
using System.ComponentModel;
using System.Windows.Forms;

using OBDAVIA.Library;
using System.Security.AccessControl;
using System.Security.Principal;

namespace OBDAVIA.UI
{
    /// <summary>
    /// User controller for selecting a modeler.
    /// </summary>
    public partial class PrinterSelectControl : UserControl
    {
        private delegate void SimpleDelegate();

        String currentModelerName = string.Empty;

        bool allowChange = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PrinterSelectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Getter/setter for the current modeler.
        /// </summary>
        public string CurrentModelerName
        {
            get
            {
                return currentModelerName;
            }
            set
            {
                currentModelerName = value == null ? string.Empty : value;
                // Load the displayed modeler
                if (currentModelerName.Length > 0)
                {
                    int idx = cbModelers.FindStringExact(currentModelerName);
                    if (idx >= 0 && cbModelers.SelectedIndex != idx)
                    {
                        cbModelers.SelectedIndex = idx;
                        // Changing SelectedIndex raises SelectedIndexChanged, which runs the veto
                        // and sets this property again, where the index then matches and the
                        // display refreshes. Returning here avoids a second refresh.
                        return;
                    }
                    // Reached when the name is not in the list or is already selected.
                    // UpdateStatusInfo returns early if the manager does not know the name.
                    UpdateStatusInfo();
                }
            }
        }

        /// <summary>
        /// Getter/setter for whether change is allowed.
        /// </summary>
        public bool AllowChange
        {
            get
            {
                return allowChange;
            }
            set
            {
                allowChange = value;
                // Only user changes are blocked. CurrentModelerName can still be set in code.
                cbModelers.Enabled = value;
            }
        }

        private void PrinterSelectControl_Load(object sender, EventArgs e)
        {
            // If in the designer, just return
            if (DesignMode)
            {
                // Skipped in the designer so it never touches the modeler manager or the scripting
                // calls.
                return;
            }

            // Hold the name of an explicitly defined modeler
            string explicitlyDefinedModeler = currentModelerName;

            // Load the modelers
            cbModelers.DataSource = OBDAVIA.Library.ModelerMgr.Instance.Modelers;

            // Choose an explict modeler
            if (explicitlyDefinedModeler.Length > 0)
            {
                // The name was captured before binding because assigning DataSource selects the
                // first item and raises SelectedIndexChanged, which overwrites currentModelerName.
                CurrentModelerName = explicitlyDefinedModeler;
            }

            // Suscribe to the modeler manager updates
            OBDAVIA.Library.ModelerMgr.Instance.ModelerListUpdatedEvent += new EventHandler(Instance_ModelerListUpdatedEvent);
            OBDAVIA.Library.ModelerMgr.Instance.ModelerStatusUpdatedEvent += new ModelerEventHandeler(Instance_ModelerStatusUpdatedEvent);

            // Subscribe for unit cahnges
            OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits.UnitChangeEvent += new commonnet.DisplayUnits.DisplayUnitEventHandler(DisplayUnits_UnitChangeEvent);

            // Subscribe to the parent form closing event.
            SubscribeToClosing();
        }

        private void SubscribeToClosing()
        {
            // Find the parent form
            Control c = Parent;
            // Walks up to the nearest Form. If there is no Form ancestor at load time, no closing
            // handler is attached.
            while (c != null)
            {
                if (c is Form)
                {
                    break;
                }
                c = c.Parent;
            }
            // Check
            Form parentForm = c as Form;
            if (parentForm != null)
            {
                // Subscribe to the FormClosing event
                parentForm.FormClosing += new FormClosingEventHandler(parentForm_FormClosing);
            }
        }

        void parentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsubscribe
            OBDAVIA.Library.ModelerMgr.Instance.ModelerStatusUpdatedEvent -= new ModelerEventHandeler(Instance_ModelerStatusUpdatedEvent);
        }

        private void UpdateStatusDisplay()
        {
            // If not visible, just return
            if (!Visible)
            {
                // A hidden control skips the refresh, so its labels keep their old text until a
                // later event.
                return;
            }

            // Update the display, if dispatching is necessary, do that
            if (InvokeRequired)
            {
                SimpleDelegate sd = new SimpleDelegate(UpdateStatusInfo);
                // Manager events may arrive off the UI thread. BeginInvoke queues the refresh
                // without waiting for it.
                BeginInvoke(sd);
            }
            else
            {
                // Update the printer status information
                UpdateStatusInfo();
            }
        }

        private void UpdateStatusInfo()
        {
            // Check to see if the modeler is known.
            Modeler currModeler = OBDAVIA.Library.ModelerMgr.Instance.GetModeler(currentModelerName);
            // Check
            if (currModeler == null)
            {
                return;
            }

            // Model type
            modelerType.Text = currModeler.Type;

            // Status
            string status = currModeler.Status;
            if (currModeler.JobName.Length > 0)
            {
                status += string.Format(" - {0}", currModeler.JobName);
            }
            lcSelect3DPrinterStatus.Text = status;

            // Model info
            string modelMaterial = "Model:";
            if (currModeler.ModelMaterial.Length > 0)
            {
                // Remaining volume is converted to the user's display units and shown with two
                // decimals, followed by the cubic volume unit name.
                modelMaterial += string.Format(" {0} {1}: {2} {3}", currModeler.ModelMaterial, currModeler.PartTip,
                    OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits.VolumeToDisplayUnits(currModeler.ModelMaterialRemainingSpool).ToString("N2"), DisplayUnits);
            }
            lc3DPrinterMaterial.Text = modelMaterial;

            // Support
            string suppMaterial = "Support:";
            if (currModeler.SupportMaterial.Length > 0)
            {
                suppMaterial += string.Format(" {0} {1}: {2} {3}", currModeler.SupportMaterial, currModeler.SupportTip,
                    OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits.VolumeToDisplayUnits(currModeler.SupportMaterialRemainingSpool).ToString("N2"), DisplayUnits);

            }
            lc3DSupportMaterial.Text = suppMaterial;

            // The elapsed time
            lcElapsedTime.Text = currModeler.ElapsedTime;

            // The layer
            string layer = currModeler.Layer;
            // The layer label is filled only when the text contains "of", so a bare layer value
            // shows nothing.
            lc3DPrinterLayer.Text = layer.IndexOf("of") >= 0 ? string.Format("Layer: {0}", layer) : string.Empty;

            // The time remaining.
            string[] parts = currModeler.TimeRemaining.Split(':');
            // Shows "H hr M min" only when the value splits into exactly two parts on ':';
            // anything else leaves the label blank. Leading zeros are stripped from minutes but
            // one digit is kept, so "3:07" gives "3 hr 7 min" and "2:00" gives "2 hr 0 min".
            lcTimeRemaining.Text = parts.Length == 2
                ? string.Format("{0} hr {1} min", parts[0], parts[1].TrimStart('0').PadLeft(1, '0'))
                : string.Empty;

            // Set the current modeler for script processing
            string cmd = string.Format("setVar currentModeler {{{0}}}", currModeler.Name);
            // The doubled braces produce a brace-quoted value, so "Lab A" becomes "setVar
            // currentModeler {Lab A}". This runs on every refresh, not only on a selection change,
            // and the variable is set before the notifications that read it.
            Library.Interop.SpdqDll.doSpdqCmd(cmd.ToString(), null, 0);
            Library.Interop.AdminDll.doAdminCmd(cmd.ToString(), null, 0);

            // Notify script that the modeler changed
            Library.Interop.SpdqDll.doSpdqCmd("currentModelerChanged currentModeler value", null, 0);
            Library.Interop.AdminDll.doAdminCmd("adminModelerChanged currentModeler value", null, 0);

            // Set the model type for script processing
            Library.Interop.InsightDll.doInsightCmd(string.Format("setVar modelerType {0}", currModeler.InternalType).ToString(), null, 0);
        }

        private void Instance_ModelerListUpdatedEvent(object sender, EventArgs e)
        {
            // Hold the selected item and the names
            string explicitlyDefinedModeler = currentModelerName;

            // Re-populate
            cbModelers.DataSource = OBDAVIA.Library.ModelerMgr.Instance.Modelers;

            // Restore name if found 
            if (explicitlyDefinedModeler.Length > 0
            && OBDAVIA.Library.ModelerMgr.Instance.GetModeler(explicitlyDefinedModeler) != null)
            {
                // Restored only when the manager still knows the name. Otherwise the first item
                // picked by the rebinding stays current.
                CurrentModelerName = explicitlyDefinedModeler;
            }

            // Update the UI
            UpdateStatusDisplay();
        }

        private void Instance_ModelerStatusUpdatedEvent(object sender, ModelerEventArgs e)
        {
            // Check of the modeler name matches
            Modeler modeler = e.Modeler;
            // Updates for other printers are ignored.
            if (currentModelerName != modeler.Name)
            {
                return;
            }
            // Update the UI
            UpdateStatusDisplay();
        }

        private void DisplayUnits_UnitChangeEvent(object subj, object owner)
        {
            UpdateStatusDisplay();
        }

        /// <summary>Fires before printer changes.  Handler can cancel event.</summary>
        public event PrinterSelectedEventHandeler PrinterSelectionChangingEvent;

        /// <summary>Fires after modeler changes.</summary>
        public event OBDAVIA.Library.ModelerEventHandeler PrinterSelectedEvent;

        private void cbModelers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // First, fire the printer selection event to see if the handler wants to reject the change.
            string selectedModeler = (string)cbModelers.SelectedValue;
            // ValueMember is "Name", so SelectedValue is the printer name. The modeler may be null
            // and is still passed to both events.
            Modeler modeler = ModelerMgr.Instance.GetModeler(selectedModeler);
            if (PrinterSelectionChangingEvent != null)
            {
                PrinterSelectedEventArgs selectionArgs = new PrinterSelectedEventArgs(modeler);
                PrinterSelectionChangingEvent(this, selectionArgs);
                if (selectionArgs.Cancel)
                {
                    // Setting the index back raises SelectedIndexChanged again, so the changing
                    // event fires once more for the restored printer. FindStringExact gives -1 when the
                    // current name is not listed, which clears the selection.
                    cbModelers.SelectedIndex = cbModelers.FindStringExact(currentModelerName);
                    return;
                }
            }

            // If not cancelled, fire printer selected event.  Heavyweight handlers should
            // listen to this event not the printer selection changing event.
            CurrentModelerName = selectedModeler;
            if (PrinterSelectedEvent != null)
                PrinterSelectedEvent(this, new ModelerEventArgs(modeler));
        }

        string DisplayUnits
        {
            get { return OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits.CubicVolumeUnits; }
        }
    }

    /// <summary>Event args for modeler (printer) select event.</summary>
    public class PrinterSelectedEventArgs : CancelEventArgs
    {
        private Modeler modeler;

        /// <summary>Create event args.</summary>
        public PrinterSelectedEventArgs(Modeler modeler)
        {
            this.modeler = modeler;
        }

        /// <summary>Selected modeler.</summary>
        public Modeler Modeler { get { return modeler; } }
    }
}
