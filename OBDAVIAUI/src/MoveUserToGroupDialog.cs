/*
 * The same modal picker for users: the caller's text names the selected users, user groups load at
 * construction, and OK stores the chosen UserGroupID.
 */
using System;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    public partial class MoveUserToGroupDialog : Form
    {
        string selectedUsers;
        int selectedGroupID;
      
        /// <summary>
        /// This property is write-only. The value is kept and shown as-is in the bordered label.
        /// </summary>
        public string SelectedUsers
        {
            set 
            {
                this.selectedUsers = value;
                lblUsersToMove.Text = selectedUsers;
            }
        }
         public int SelectedGroupID
         {
             get { return selectedGroupID; }
         }

        /// <summary>
        /// c'tor
        /// </summary>
        public MoveUserToGroupDialog()
        {
            InitializeComponent();

            // The designer's ValueMember of UserGroupID decides what SelectedValue returns when OK
            // casts it to int.
            lstboxUserGroups.DataSource = OBDAVIA.Library.UserGroupList.GetUserGroups();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.selectedGroupID = (int) lstboxUserGroups.SelectedValue;
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
    }
}
