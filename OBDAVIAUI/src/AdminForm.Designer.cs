using System.Drawing;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    partial class AdminForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private static T Place<T>(Control parent, T control, string name, string text, int x, int y, int width, int height) where T : Control
        {
            control.Name = name;
            if (text != null)
                control.Text = text;
            control.Location = new Point(x, y);
            control.Size = new Size(width, height);
            control.TabIndex = parent.Controls.Count;
            parent.Controls.Add(control);
            return control;
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new TabControl();
            this.tabUsers = new TabPage();
            this.tabUserGroups = new TabPage();
            this.tabSystems = new TabPage();
            this.tabSettings = new TabPage();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Location = new Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new Size(584, 384);
            this.tabControl1.TabPages.AddRange(new TabPage[] { this.tabUsers, this.tabUserGroups, this.tabSystems, this.tabSettings });
            this.tabUsers.Name = "tabUsers";
            this.tabUsers.Text = "Users";
            this.tabUserGroups.Name = "tabUserGroups";
            this.tabUserGroups.Text = "User Groups";
            this.tabSystems.Name = "tabSystems";
            this.tabSystems.Text = "Systems";
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Text = "Settings";
            // 
            // tabUsers
            // 
            this.lstUsers = Place(this.tabUsers, new ListBox(), "lstUsers", null, 8, 8, 200, 300);
            this.lstUsers.SelectionMode = SelectionMode.MultiExtended;
            this.lstUsers.SelectedIndexChanged += new System.EventHandler(this.lstUsers_SelectedIndexChanged);
            Place(this.tabUsers, new Label(), "lblUsername", "User name:", 220, 12, 90, 20);
            this.txtUsername = Place(this.tabUsers, new TextBox(), "txtUsername", null, 320, 8, 240, 20);
            Place(this.tabUsers, new Label(), "lblFullName", "Full name:", 220, 42, 90, 20);
            this.txtFullName = Place(this.tabUsers, new TextBox(), "txtFullName", null, 320, 38, 240, 20);
            Place(this.tabUsers, new Label(), "lblEmail", "E-mail:", 220, 72, 90, 20);
            this.txtEmail = Place(this.tabUsers, new TextBox(), "txtEmail", null, 320, 68, 240, 20);
            Place(this.tabUsers, new Label(), "lblPassword", "Password:", 220, 102, 90, 20);
            this.txtPassword = Place(this.tabUsers, new TextBox(), "txtPassword", null, 320, 98, 240, 20);
            this.txtPassword.PasswordChar = '*';
            Place(this.tabUsers, new Label(), "lblRole", "Role:", 220, 132, 90, 20);
            this.cbRole = Place(this.tabUsers, new ComboBox(), "cbRole", null, 320, 128, 240, 21);
            this.cbRole.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lblUserGroup = Place(this.tabUsers, new Label(), "lblUserGroup", "", 320, 158, 240, 20);
            this.btnAddUser = Place(this.tabUsers, new Button(), "btnAddUser", "Add User", 320, 190, 80, 26);
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            this.btnSaveUser = Place(this.tabUsers, new Button(), "btnSaveUser", "Save", 406, 190, 80, 26);
            this.btnSaveUser.Click += new System.EventHandler(this.btnSaveUser_Click);
            this.btnMoveUsers = Place(this.tabUsers, new Button(), "btnMoveUsers", "Move to Group...", 8, 314, 200, 26);
            this.btnMoveUsers.Click += new System.EventHandler(this.btnMoveUsers_Click);
            // 
            // tabUserGroups
            // 
            this.lstUserGroups = Place(this.tabUserGroups, new ListBox(), "lstUserGroups", null, 8, 8, 200, 300);
            this.lstUserGroups.SelectedIndexChanged += new System.EventHandler(this.lstUserGroups_SelectedIndexChanged);
            Place(this.tabUserGroups, new Label(), "lblMembers", "Members:", 220, 8, 200, 20);
            this.lstGroupUsers = Place(this.tabUserGroups, new ListBox(), "lstGroupUsers", null, 220, 30, 200, 278);
            this.txtUserGroupName = Place(this.tabUserGroups, new TextBox(), "txtUserGroupName", null, 8, 316, 200, 20);
            this.btnAddUserGroup = Place(this.tabUserGroups, new Button(), "btnAddUserGroup", "Add Group", 214, 313, 90, 26);
            this.btnAddUserGroup.Click += new System.EventHandler(this.btnAddUserGroup_Click);
            // 
            // tabSystems
            // 
            this.lstModelers = Place(this.tabSystems, new ListBox(), "lstModelers", null, 8, 8, 200, 270);
            this.lstModelers.SelectionMode = SelectionMode.MultiExtended;
            this.lstModelers.SelectedIndexChanged += new System.EventHandler(this.lstModelers_SelectedIndexChanged);
            this.lblModelerGroup = Place(this.tabSystems, new Label(), "lblModelerGroup", "", 8, 284, 200, 20);
            this.btnMoveModelers = Place(this.tabSystems, new Button(), "btnMoveModelers", "Move to Group...", 8, 314, 200, 26);
            this.btnMoveModelers.Click += new System.EventHandler(this.btnMoveModelers_Click);
            Place(this.tabSystems, new Label(), "lblModelerGroups", "System groups:", 220, 8, 200, 20);
            this.lstModelerGroups = Place(this.tabSystems, new ListBox(), "lstModelerGroups", null, 220, 30, 200, 278);
            this.txtModelerGroupName = Place(this.tabSystems, new TextBox(), "txtModelerGroupName", null, 220, 316, 200, 20);
            this.btnAddModelerGroup = Place(this.tabSystems, new Button(), "btnAddModelerGroup", "Add Group", 426, 313, 90, 26);
            this.btnAddModelerGroup.Click += new System.EventHandler(this.btnAddModelerGroup_Click);
            // 
            // tabSettings
            // 
            this.chkAutoDownload = Place(this.tabSettings, new CheckBox(), "chkAutoDownload", "Download jobs to the systems automatically", 12, 12, 400, 24);
            Place(this.tabSettings, new Label(), "lblMinutesBeforeDownload", "Minutes before the start to download:", 30, 44, 220, 20);
            this.nudMinutesBeforeDownload = Place(this.tabSettings, new NumericUpDown(), "nudMinutesBeforeDownload", null, 256, 42, 60, 20);
            this.nudMinutesBeforeDownload.Maximum = 1440;
            this.chkApplyWorkingHours = Place(this.tabSettings, new CheckBox(), "chkApplyWorkingHours", "Schedule jobs in working hours only", 12, 76, 400, 24);
            this.btnSaveSettings = Place(this.tabSettings, new Button(), "btnSaveSettings", "Save", 12, 112, 80, 26);
            this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
            // 
            // btnClose
            // 
            this.btnClose = new Button();
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Location = new Point(512, 400);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(80, 28);
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // AdminForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 436);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnClose);
            this.MinimumSize = new Size(616, 474);
            this.Name = "AdminForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Administration";
            this.Load += new System.EventHandler(this.AdminForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private TabControl tabControl1;
        private TabPage tabUsers;
        private TabPage tabUserGroups;
        private TabPage tabSystems;
        private TabPage tabSettings;
        private ListBox lstUsers;
        private TextBox txtUsername;
        private TextBox txtFullName;
        private TextBox txtEmail;
        private TextBox txtPassword;
        private ComboBox cbRole;
        private Label lblUserGroup;
        private Button btnAddUser;
        private Button btnSaveUser;
        private Button btnMoveUsers;
        private ListBox lstUserGroups;
        private ListBox lstGroupUsers;
        private TextBox txtUserGroupName;
        private Button btnAddUserGroup;
        private ListBox lstModelers;
        private Label lblModelerGroup;
        private Button btnMoveModelers;
        private ListBox lstModelerGroups;
        private TextBox txtModelerGroupName;
        private Button btnAddModelerGroup;
        private CheckBox chkAutoDownload;
        private NumericUpDown nudMinutesBeforeDownload;
        private CheckBox chkApplyWorkingHours;
        private Button btnSaveSettings;
        private Button btnClose;
    }
}
