namespace OBDAVIA.UI
{
    partial class MoveModelerToGroupDialog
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveModelerToGroupDialog));
            this.lblMoveUsersToGroup = new System.Windows.Forms.Label();
            this.lblSelectedModelers = new System.Windows.Forms.Label();
            this.lblModelerGroups = new System.Windows.Forms.Label();
            this.lblModelersToMove = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lstboxModelerGroups = new System.Windows.Forms.ListBox();
            this.modelerGroupListBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.modelerGroupMembershipListBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.modelerGroupListBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.modelerGroupMembershipListBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMoveUsersToGroup
            // 
            this.lblMoveUsersToGroup.AutoSize = true;
            this.lblMoveUsersToGroup.Location = new System.Drawing.Point(12, 9);
            this.lblMoveUsersToGroup.Name = "lblMoveUsersToGroup";
            this.lblMoveUsersToGroup.Size = new System.Drawing.Size(350, 13);
            this.lblMoveUsersToGroup.TabIndex = 7;
            this.lblMoveUsersToGroup.Text = "Select the System Group to which you wish to move the selected user(s).";
            // 
            // lblSelectedModelers
            // 
            this.lblSelectedModelers.AutoSize = true;
            this.lblSelectedModelers.Location = new System.Drawing.Point(65, 34);
            this.lblSelectedModelers.Name = "lblSelectedModelers";
            this.lblSelectedModelers.Size = new System.Drawing.Size(97, 13);
            this.lblSelectedModelers.TabIndex = 13;
            this.lblSelectedModelers.Text = "Selected System(s)";
            // 
            // lblModelerGroups
            // 
            this.lblModelerGroups.AutoSize = true;
            this.lblModelerGroups.Location = new System.Drawing.Point(300, 34);
            this.lblModelerGroups.Name = "lblModelerGroups";
            this.lblModelerGroups.Size = new System.Drawing.Size(78, 13);
            this.lblModelerGroups.TabIndex = 12;
            this.lblModelerGroups.Text = "System Groups";
            // 
            // lblModelersToMove
            // 
            this.lblModelersToMove.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblModelersToMove.Location = new System.Drawing.Point(12, 57);
            this.lblModelersToMove.Name = "lblModelersToMove";
            this.lblModelersToMove.Size = new System.Drawing.Size(200, 95);
            this.lblModelersToMove.TabIndex = 11;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(230, 175);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(137, 175);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lstboxModelerGroups
            // 
            this.lstboxModelerGroups.DataSource = this.modelerGroupListBindingSource;
            this.lstboxModelerGroups.DisplayMember = "ModelerGroupName";
            this.lstboxModelerGroups.FormattingEnabled = true;
            this.lstboxModelerGroups.Location = new System.Drawing.Point(230, 57);
            this.lstboxModelerGroups.Name = "lstboxModelerGroups";
            this.lstboxModelerGroups.Size = new System.Drawing.Size(200, 95);
            this.lstboxModelerGroups.TabIndex = 8;
            this.lstboxModelerGroups.ValueMember = "ModelerGroupID";
            // 
            // modelerGroupListBindingSource
            // 
            this.modelerGroupListBindingSource.DataSource = typeof(OBDAVIA.Library.ModelerGroupList);
            // 
            // modelerGroupMembershipListBindingSource
            // 
            this.modelerGroupMembershipListBindingSource.DataSource = typeof(OBDAVIA.Library.ModelerGroupMembershipList);
            // 
            // MoveModelerToGroupDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 228);
            this.Controls.Add(this.lblSelectedModelers);
            this.Controls.Add(this.lblModelerGroups);
            this.Controls.Add(this.lblModelersToMove);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lstboxModelerGroups);
            this.Controls.Add(this.lblMoveUsersToGroup);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MoveModelerToGroupDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Move System(s) to Group";
            ((System.ComponentModel.ISupportInitialize)(this.modelerGroupListBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.modelerGroupMembershipListBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblMoveUsersToGroup;
        private System.Windows.Forms.Label lblSelectedModelers;
        private System.Windows.Forms.Label lblModelerGroups;
        private System.Windows.Forms.Label lblModelersToMove;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ListBox lstboxModelerGroups;
        private System.Windows.Forms.BindingSource modelerGroupMembershipListBindingSource;
        private System.Windows.Forms.BindingSource modelerGroupListBindingSource;
    }
}
