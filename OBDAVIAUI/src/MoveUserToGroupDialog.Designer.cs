namespace OBDAVIA.UI
{
    partial class MoveUserToGroupDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveUserToGroupDialog));
            this.components = new System.ComponentModel.Container();
            this.userGroupListBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblUsersToMove = new System.Windows.Forms.Label();
            this.lstboxUserGroups = new System.Windows.Forms.ListBox();
            this.lblUserGroups = new System.Windows.Forms.Label();
            this.lblSelectedUsers = new System.Windows.Forms.Label();
            this.lblMoveUsersToGroup = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.userGroupListBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // userGroupListBindingSource
            // 
            this.userGroupListBindingSource.DataSource = typeof(OBDAVIA.Library.UserGroupList);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(137, 178);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(230, 178);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblUsersToMove
            // 
            this.lblUsersToMove.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblUsersToMove.Location = new System.Drawing.Point(12, 60);
            this.lblUsersToMove.Name = "lblUsersToMove";
            this.lblUsersToMove.Size = new System.Drawing.Size(200, 95);
            this.lblUsersToMove.TabIndex = 3;
            // 
            // lstboxUserGroups
            // 
            this.lstboxUserGroups.DataSource = this.userGroupListBindingSource;
            this.lstboxUserGroups.DisplayMember = "UserGroupName";
            this.lstboxUserGroups.FormattingEnabled = true;
            this.lstboxUserGroups.Location = new System.Drawing.Point(230, 60);
            this.lstboxUserGroups.Name = "lstboxUserGroups";
            this.lstboxUserGroups.Size = new System.Drawing.Size(200, 95);
            this.lstboxUserGroups.TabIndex = 0;
            this.lstboxUserGroups.ValueMember = "UserGroupID";
            // 
            // lblUserGroups
            // 
            this.lblUserGroups.AutoSize = true;
            this.lblUserGroups.Location = new System.Drawing.Point(299, 34);
            this.lblUserGroups.Name = "lblUserGroups";
            this.lblUserGroups.Size = new System.Drawing.Size(66, 13);
            this.lblUserGroups.TabIndex = 4;
            this.lblUserGroups.Text = "User Groups";
            // 
            // lblSelectedUsers
            // 
            this.lblSelectedUsers.AutoSize = true;
            this.lblSelectedUsers.Location = new System.Drawing.Point(65, 34);
            this.lblSelectedUsers.Name = "lblSelectedUsers";
            this.lblSelectedUsers.Size = new System.Drawing.Size(85, 13);
            this.lblSelectedUsers.TabIndex = 5;
            this.lblSelectedUsers.Text = "Selected User(s)";
            // 
            // lblMoveUsersToGroup
            // 
            this.lblMoveUsersToGroup.AutoSize = true;
            this.lblMoveUsersToGroup.Location = new System.Drawing.Point(12, 9);
            this.lblMoveUsersToGroup.Name = "lblMoveUsersToGroup";
            this.lblMoveUsersToGroup.Size = new System.Drawing.Size(338, 13);
            this.lblMoveUsersToGroup.TabIndex = 6;
            this.lblMoveUsersToGroup.Text = "Select the User Group to which you wish to move the selected user(s).";
            // 
            // MoveUserToGroupDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 228);
            this.Controls.Add(this.lblMoveUsersToGroup);
            this.Controls.Add(this.lblSelectedUsers);
            this.Controls.Add(this.lblUserGroups);
            this.Controls.Add(this.lblUsersToMove);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lstboxUserGroups);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MoveUserToGroupDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Move User(s) to Group";
            ((System.ComponentModel.ISupportInitialize)(this.userGroupListBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.BindingSource userGroupListBindingSource;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblUsersToMove;
        private System.Windows.Forms.ListBox lstboxUserGroups;
        private System.Windows.Forms.Label lblUserGroups;
        private System.Windows.Forms.Label lblSelectedUsers;
        private System.Windows.Forms.Label lblMoveUsersToGroup;
    }
}
