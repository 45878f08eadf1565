/*
 * A modal picker that shows the caller's text naming the selected systems beside a list of system
 * groups, and on OK stores the chosen group's ID for the caller to read.
 */
using System;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    public partial class MoveModelerToGroupDialog : Form
    {

        string selectedModelers; 
        int selectedGroupID;
       

        public string SelectedModelers
        {
            set
            {
                this.selectedModelers = value;
                lblModelersToMove.Text = selectedModelers;
                
            }
        }
       
       
        public int SelectedGroupID
        {
            get { return selectedGroupID; }
        }

        /// <summary>
        /// c'tor
        /// </summary>
        public MoveModelerToGroupDialog()
        {
            InitializeComponent();

            // This replaces the designer's typed binding source with the loaded list. The
            // designer's DisplayMember and ValueMember still apply, so SelectedValue yields a
            // ModelerGroupID.
            lstboxModelerGroups.DataSource = OBDAVIA.Library.ModelerGroupList.GetModelerGroups();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            selectedGroupID = (int) lstboxModelerGroups.SelectedValue;
            // The ID is stored before this line because setting DialogResult closes a form shown
            // modally.
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
