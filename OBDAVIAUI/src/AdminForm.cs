/*
 * Gives an administrator one form over users, user groups, printer groups and the admin settings.
 * On load it binds the role list first, then fills the user, group and printer lists from the
 * library's managers, then the settings, and finally selects the default printer. Each button
 * handler reads the controls, calls a public method of the form or a manager, and rebinds the
 * affected list. The users field holds the list last fetched and is replaced after every save.
 * Handlers publish any exception to the log and show its message in a box, while the public
 * methods let theirs propagate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.UI
{
    /// <summary>
    /// Administration of the scheduling system: users and their groups, printer (modeler) groups
    /// and the printers in them, and the admin settings (automatic download, working hours).
    /// Everything goes through the library's managers and is saved to the database at once.
    /// </summary>
    public partial class AdminForm : Form
    {
        /// <summary>
        /// Kept so Load can select it again once the printer list is bound.
        /// </summary>
        private Modeler defaultModeler;
        /// <summary>
        /// Null until RefreshUsers or AddUser first fetches the list.
        /// </summary>
        private UserList users;

        public AdminForm()
        {
            InitializeComponent();
        }

        /// <summary>The printer picked on the Systems page when the form opens or is reused.</summary>
        public Modeler DefaultModeler
        {
            get { return defaultModeler; }
            set
            {
                defaultModeler = value;
                // Before Load binds the printer list this does nothing, which is why Load selects
                // it again.
                SelectModeler(value);
            }
        }

        private void AdminForm_Load(object sender, EventArgs e)
        {
            // In design mode nothing is fetched, so the designer needs no database.
            if (DesignMode)
                return;
            try
            {
                // The roles are bound before the users because binding lstUsers raises its
                // selection handler, which looks up the user's role in cbRole.DataSource.
                cbRole.DataSource = Roles.GetRoles();
                cbRole.DisplayMember = "Name";
                RefreshUsers();
                RefreshUserGroups();
                // Printers are bound before their groups since ShowModelerGroup reads the selected
                // printer.
                RefreshModelers();
                RefreshModelerGroups();
                LoadSettings();
                // Last, because SelectModeler does nothing until lstModelers has a DataSource.
                SelectModeler(defaultModeler);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                // Load failures leave the form open with whatever lists were filled before the
                // error.
                MessageBox.Show(this, string.Format(Properties.Resources.AdminLoadFailed, ex.Message), this.Text);
            }
        }

        #region Users

        /// <summary>Adds a user with the given role and saves it; the new user is returned.</summary>
        public UserInfo AddUser(string username, string fullName, string email, string password, Role role)
        {
            // A taken name throws before anything is added, with the name in the message.
            if (UserInfo.Exists(username))
                throw new InvalidOperationException(string.Format(Properties.Resources.UserExists, username));
            // Covers a call made before Load, or after a failed Load, fetched the list.
            if (users == null)
                users = UserList.GetUsers();
            UserInfo user = users.AddUser();
            user.Username = username;
            user.FullName = fullName;
            user.Email = email;
            user.Password = password;
            user.Role = role;
            // Save returns the list to keep using; the field takes it.
            users = users.Save();
            RefreshUsers();
            // RefreshUsers has just fetched the list again, so the new user is looked up there by
            // exact, case-sensitive name; null is returned when none matches.
            foreach (UserInfo saved in users)
            {
                if (saved.Username == username)
                    return saved;
            }
            return null;
        }

        /// <summary>Puts each user in the group, out of the group it was in.</summary>
        public void MoveUsersToGroup(IEnumerable<UserInfo> usersToMove, int userGroupID)
        {
            UserGroupMgr mgr = UserGroupMgr.Instance;
            foreach (UserInfo user in usersToMove)
            {
                UserGroupMembership current = mgr.GetUserGroupMembershipForUser(user.UserID);
                // A user already in the target group is skipped, so nothing is deleted or re-added
                // for it.
                if (current != null && current.GroupID == userGroupID)
                    continue;
                if (current != null)
                {
                    // The old membership is deleted and that deletion saved before the new
                    // membership is added, so the user ends up in one group.
                    mgr.DeleteUserGroupMembership(current);
                    mgr.SaveUserGroupMemberships();
                }
                mgr.AddUserGroupMembership(user.UserID, userGroupID);
            }
            // Memberships are fetched again with true before the members list of the selected
            // group is redrawn.
            mgr.GetUserGroupMemberships(true);
            ShowUserGroupMembers();
        }

        public UserGroup AddUserGroup(string name)
        {
            UserGroupList groups = UserGroupMgr.Instance.UserGroups;
            UserGroup group = groups.AddUserGroup();
            group.UserGroupName = name;
            UserGroupMgr.Instance.SaveUserGroups();
            RefreshUserGroups();
            // The new group is found again by name.
            return UserGroupMgr.Instance.GetUserGroup(name);
        }

        private void RefreshUsers()
        {
            users = UserList.GetUsers();
            // Clearing DataSource first drops the old binding so the list is rebuilt from the new
            // source.
            lstUsers.DataSource = null;
            lstUsers.DataSource = users;
            lstUsers.DisplayMember = "Username";
        }

        private void RefreshUserGroups()
        {
            lstUserGroups.DataSource = null;
            lstUserGroups.DataSource = UserGroupMgr.Instance.GetUserGroups(true);
            lstUserGroups.DisplayMember = "UserGroupName";
            ShowUserGroupMembers();
        }

        private void ShowUserGroupMembers()
        {
            lstGroupUsers.Items.Clear();
            // With no group selected the members list stays empty.
            UserGroup group = lstUserGroups.SelectedItem as UserGroup;
            if (group == null)
                return;
            foreach (UserInfo user in UserList.GetUsersInGroup(group.UserGroupID))
                lstGroupUsers.Items.Add(user.Username);
        }

        private void lstUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Under MultiExtended selection SelectedItem is the first selected user; with none the
            // editors keep their text.
            UserInfo user = lstUsers.SelectedItem as UserInfo;
            if (user == null)
                return;
            txtUsername.Text = user.Username;
            txtFullName.Text = user.FullName;
            txtEmail.Text = user.Email;
            // The password is never shown; left blank, Save keeps the current one.
            txtPassword.Text = string.Empty;
            Roles roles = cbRole.DataSource as Roles;
            if (user.Role != null && roles != null)
            {
                foreach (Role role in roles)
                {
                    // Roles are matched by RoleID, not by reference, since the user's Role need
                    // not be one of the objects bound to cbRole.
                    if (role.RoleID == user.Role.RoleID)
                        cbRole.SelectedItem = role;
                }
            }
            UserGroupMembership membership = UserGroupMgr.Instance.GetUserGroupMembershipForUser(user.UserID);
            UserGroup group = membership == null ? null : UserGroupMgr.Instance.GetUserGroup(membership.GroupID);
            // A user in no group gets an empty label.
            lblUserGroup.Text = group == null ? string.Empty : string.Format(Properties.Resources.InGroup, group.UserGroupName);
        }

        private void btnAddUser_Click(object sender, EventArgs e)
        {
            try
            {
                // The name is checked after trimming but the password is not, so a password of
                // spaces is accepted.
                if (txtUsername.Text.Trim().Length == 0 || txtPassword.Text.Length == 0)
                {
                    MessageBox.Show(this, Properties.Resources.UserNeedsNameAndPassword, this.Text);
                    return;
                }
                // The role is null when nothing in cbRole is a Role.
                AddUser(txtUsername.Text.Trim(), txtFullName.Text.Trim(), txtEmail.Text.Trim(), txtPassword.Text, cbRole.SelectedItem as Role);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                MessageBox.Show(this, ex.Message, this.Text);
            }
        }

        private void btnSaveUser_Click(object sender, EventArgs e)
        {
            UserInfo user = lstUsers.SelectedItem as UserInfo;
            if (user == null)
                return;
            try
            {
                // The user name is not written back, so this button can't rename a user.
                user.FullName = txtFullName.Text.Trim();
                user.Email = txtEmail.Text.Trim();
                if (txtPassword.Text.Length > 0)
                    user.Password = txtPassword.Text;
                // The role changes only when the combo holds a Role.
                if (cbRole.SelectedItem is Role)
                    user.Role = (Role)cbRole.SelectedItem;
                users = users.Save();
                RefreshUsers();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                MessageBox.Show(this, ex.Message, this.Text);
            }
        }

        private void btnMoveUsers_Click(object sender, EventArgs e)
        {
            List<UserInfo> selected = new List<UserInfo>();
            StringBuilder names = new StringBuilder();
            foreach (UserInfo user in lstUsers.SelectedItems)
            {
                selected.Add(user);
                // The names go to the dialog one per line.
                names.AppendLine(user.Username);
            }
            if (selected.Count == 0)
                return;
            using (MoveUserToGroupDialog dlg = new MoveUserToGroupDialog())
            {
                dlg.SelectedUsers = names.ToString();
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    MoveUsersToGroup(selected, dlg.SelectedGroupID);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                    MessageBox.Show(this, ex.Message, this.Text);
                }
            }
        }

        private void btnAddUserGroup_Click(object sender, EventArgs e)
        {
            string name = txtUserGroupName.Text.Trim();
            // An empty or existing group name is ignored without a message.
            if (name.Length == 0 || UserGroupMgr.Instance.GetUserGroup(name) != null)
                return;
            try
            {
                AddUserGroup(name);
                txtUserGroupName.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                MessageBox.Show(this, ex.Message, this.Text);
            }
        }

        private void lstUserGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowUserGroupMembers();
        }

        #endregion

        #region Systems

        public ModelerGroup AddModelerGroup(string name)
        {
            ModelerGroupList groups = ModelerGroupMgr.Instance.ModelerGroups;
            ModelerGroup group = groups.AddModelerGroup();
            group.ModelerGroupName = name;
            ModelerGroupMgr.Instance.SaveModelerGroups();
            RefreshModelerGroups();
            return ModelerGroupMgr.Instance.GetModelerGroup(name);
        }

        /// <summary>Puts each printer in the group, out of the group it was in.</summary>
        public void MoveModelersToGroup(IEnumerable<string> modelerNames, int modelerGroupID)
        {
            ModelerGroupMgr mgr = ModelerGroupMgr.Instance;
            foreach (string name in modelerNames)
            {
                ModelerGroupMembership current = mgr.GetModelerGroupMembershipForModeler(name);
                // Printers are keyed by name; one already in the target group is skipped.
                if (current != null && current.GroupID == modelerGroupID)
                    continue;
                if (current != null)
                    mgr.DeleteModelerGroupMembership(current);
                mgr.AddModelerGroupMembership(name, modelerGroupID);
            }
            // Memberships are fetched again with true before the selected printer's group label is
            // redrawn.
            mgr.GetModelerGroupMemberships(true);
            ShowModelerGroup();
        }

        private void RefreshModelers()
        {
            lstModelers.DataSource = null;
            lstModelers.DataSource = ModelerMgr.Instance.Modelers;
            lstModelers.DisplayMember = "Name";
        }

        private void RefreshModelerGroups()
        {
            lstModelerGroups.DataSource = null;
            lstModelerGroups.DataSource = ModelerGroupMgr.Instance.GetModelerGroups(true);
            lstModelerGroups.DisplayMember = "ModelerGroupName";
            ShowModelerGroup();
        }

        private void SelectModeler(Modeler modeler)
        {
            if (modeler == null || lstModelers.DataSource == null)
                return;
            // Cleared first so only matches of the given printer stay selected; every item with
            // the same Name is selected, and the Systems page is brought to the front.
            lstModelers.ClearSelected();
            for (int i = 0; i < lstModelers.Items.Count; i++)
            {
                if (((Modeler)lstModelers.Items[i]).Name == modeler.Name)
                    lstModelers.SetSelected(i, true);
            }
            tabControl1.SelectedTab = tabSystems;
        }

        private void ShowModelerGroup()
        {
            Modeler modeler = lstModelers.SelectedItem as Modeler;
            // With no printer selected, or one in no group, the label is emptied.
            ModelerGroupMembership membership = modeler == null ? null : ModelerGroupMgr.Instance.GetModelerGroupMembershipForModeler(modeler.Name);
            ModelerGroup group = membership == null ? null : ModelerGroupMgr.Instance.GetModelerGroup(membership.GroupID);
            lblModelerGroup.Text = group == null ? string.Empty : string.Format(Properties.Resources.InGroup, group.ModelerGroupName);
        }

        private void lstModelers_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowModelerGroup();
        }

        private void btnAddModelerGroup_Click(object sender, EventArgs e)
        {
            string name = txtModelerGroupName.Text.Trim();
            // An empty or existing group name is ignored without a message.
            if (name.Length == 0 || ModelerGroupMgr.Instance.GetModelerGroup(name) != null)
                return;
            try
            {
                AddModelerGroup(name);
                txtModelerGroupName.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                MessageBox.Show(this, ex.Message, this.Text);
            }
        }

        private void btnMoveModelers_Click(object sender, EventArgs e)
        {
            List<string> selected = new List<string>();
            StringBuilder names = new StringBuilder();
            foreach (Modeler modeler in lstModelers.SelectedItems)
            {
                selected.Add(modeler.Name);
                names.AppendLine(modeler.Name);
            }
            if (selected.Count == 0)
                return;
            using (MoveModelerToGroupDialog dlg = new MoveModelerToGroupDialog())
            {
                dlg.SelectedModelers = names.ToString();
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    MoveModelersToGroup(selected, dlg.SelectedGroupID);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                    MessageBox.Show(this, ex.Message, this.Text);
                }
            }
        }

        #endregion

        #region Settings

        private void LoadSettings()
        {
            AdminSettings settings = AdminCache.AdminSettings;
            chkAutoDownload.Checked = settings.AutoDownload;
            // NumericUpDown throws when Value is outside Minimum..Maximum, so the stored minutes
            // are clamped to 0..1440 first, e.g. 2000 shows as 1440 and -5 as 0.
            nudMinutesBeforeDownload.Value = Math.Max(nudMinutesBeforeDownload.Minimum, Math.Min(nudMinutesBeforeDownload.Maximum, settings.MinutesBeforeDownload));
            chkApplyWorkingHours.Checked = settings.ApplyWorkingHours;
        }

        private void btnSaveSettings_Click(object sender, EventArgs e)
        {
            try
            {
                AdminSettings settings = AdminCache.AdminSettings;
                settings.AutoDownload = chkAutoDownload.Checked;
                // The control holds whole minutes, so the cast only changes the type.
                settings.MinutesBeforeDownload = (int)nudMinutesBeforeDownload.Value;
                settings.ApplyWorkingHours = chkApplyWorkingHours.Checked;
                settings.Save();
                // The cached settings are fetched again before the controls are refilled, so they
                // show what the cache now holds.
                AdminCache.GetCurrentAdminSettings();
                LoadSettings();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                MessageBox.Show(this, ex.Message, this.Text);
            }
        }

        #endregion

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
