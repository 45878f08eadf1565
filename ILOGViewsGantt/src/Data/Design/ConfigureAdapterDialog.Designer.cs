namespace ILOG.Views.Gantt.Data.Design
{
    partial class ConfigureAdapterDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureAdapterDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this.resourcesPageTitle = new System.Windows.Forms.Label();
            this.reservationsPageTitle = new System.Windows.Forms.Label();
            this.constraintsPageTitle = new System.Windows.Forms.Label();
            this.resourcesPageDescription = new System.Windows.Forms.Label();
            this.reservationsPageDescription = new System.Windows.Forms.Label();
            this.constraintsPageDescription = new System.Windows.Forms.Label();
            this.activitiesPageDescription = new System.Windows.Forms.Label();
            this.activitiesPageTitle = new System.Windows.Forms.Label();
            this.pageDescription = new System.Windows.Forms.Label();
            this.pageTitle = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.previousButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.finishButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.dataSetTemplateCombo = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tableNameCombo = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.mappingsListBox = new System.Windows.Forms.ListBox();
            this.label6 = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.columnNameCombo = new System.Windows.Forms.ComboBox();
            this.propertyNameCombo = new System.Windows.Forms.ComboBox();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this.resourcesPageTitle);
            this.panel1.Controls.Add(this.reservationsPageTitle);
            this.panel1.Controls.Add(this.constraintsPageTitle);
            this.panel1.Controls.Add(this.resourcesPageDescription);
            this.panel1.Controls.Add(this.reservationsPageDescription);
            this.panel1.Controls.Add(this.constraintsPageDescription);
            this.panel1.Controls.Add(this.activitiesPageDescription);
            this.panel1.Controls.Add(this.activitiesPageTitle);
            this.panel1.Controls.Add(this.pageDescription);
            this.panel1.Controls.Add(this.pageTitle);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Name = "panel1";
            this.helpProvider.SetShowHelp(this.panel1, ((bool)(resources.GetObject("panel1.ShowHelp"))));
            // 
            // resourcesPageTitle
            // 
            resources.ApplyResources(this.resourcesPageTitle, "resourcesPageTitle");
            this.resourcesPageTitle.Name = "resourcesPageTitle";
            this.helpProvider.SetShowHelp(this.resourcesPageTitle, ((bool)(resources.GetObject("resourcesPageTitle.ShowHelp"))));
            // 
            // reservationsPageTitle
            // 
            resources.ApplyResources(this.reservationsPageTitle, "reservationsPageTitle");
            this.reservationsPageTitle.Name = "reservationsPageTitle";
            this.helpProvider.SetShowHelp(this.reservationsPageTitle, ((bool)(resources.GetObject("reservationsPageTitle.ShowHelp"))));
            // 
            // constraintsPageTitle
            // 
            resources.ApplyResources(this.constraintsPageTitle, "constraintsPageTitle");
            this.constraintsPageTitle.Name = "constraintsPageTitle";
            this.helpProvider.SetShowHelp(this.constraintsPageTitle, ((bool)(resources.GetObject("constraintsPageTitle.ShowHelp"))));
            // 
            // resourcesPageDescription
            // 
            resources.ApplyResources(this.resourcesPageDescription, "resourcesPageDescription");
            this.resourcesPageDescription.Name = "resourcesPageDescription";
            this.helpProvider.SetShowHelp(this.resourcesPageDescription, ((bool)(resources.GetObject("resourcesPageDescription.ShowHelp"))));
            // 
            // reservationsPageDescription
            // 
            resources.ApplyResources(this.reservationsPageDescription, "reservationsPageDescription");
            this.reservationsPageDescription.Name = "reservationsPageDescription";
            this.helpProvider.SetShowHelp(this.reservationsPageDescription, ((bool)(resources.GetObject("reservationsPageDescription.ShowHelp"))));
            // 
            // constraintsPageDescription
            // 
            resources.ApplyResources(this.constraintsPageDescription, "constraintsPageDescription");
            this.constraintsPageDescription.Name = "constraintsPageDescription";
            this.helpProvider.SetShowHelp(this.constraintsPageDescription, ((bool)(resources.GetObject("constraintsPageDescription.ShowHelp"))));
            // 
            // activitiesPageDescription
            // 
            resources.ApplyResources(this.activitiesPageDescription, "activitiesPageDescription");
            this.activitiesPageDescription.Name = "activitiesPageDescription";
            this.helpProvider.SetShowHelp(this.activitiesPageDescription, ((bool)(resources.GetObject("activitiesPageDescription.ShowHelp"))));
            // 
            // activitiesPageTitle
            // 
            resources.ApplyResources(this.activitiesPageTitle, "activitiesPageTitle");
            this.activitiesPageTitle.Name = "activitiesPageTitle";
            this.helpProvider.SetShowHelp(this.activitiesPageTitle, ((bool)(resources.GetObject("activitiesPageTitle.ShowHelp"))));
            // 
            // pageDescription
            // 
            resources.ApplyResources(this.pageDescription, "pageDescription");
            this.pageDescription.Name = "pageDescription";
            this.helpProvider.SetShowHelp(this.pageDescription, ((bool)(resources.GetObject("pageDescription.ShowHelp"))));
            // 
            // pageTitle
            // 
            resources.ApplyResources(this.pageTitle, "pageTitle");
            this.pageTitle.Name = "pageTitle";
            this.helpProvider.SetShowHelp(this.pageTitle, ((bool)(resources.GetObject("pageTitle.ShowHelp"))));
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.helpProvider.SetShowHelp(this.pictureBox1, ((bool)(resources.GetObject("pictureBox1.ShowHelp"))));
            this.pictureBox1.TabStop = false;
            // 
            // previousButton
            // 
            resources.ApplyResources(this.previousButton, "previousButton");
            this.helpProvider.SetHelpString(this.previousButton, resources.GetString("previousButton.HelpString"));
            this.previousButton.Name = "previousButton";
            this.helpProvider.SetShowHelp(this.previousButton, ((bool)(resources.GetObject("previousButton.ShowHelp"))));
            this.previousButton.UseVisualStyleBackColor = true;
            this.previousButton.Click += new System.EventHandler(this.previousButton_Click);
            // 
            // nextButton
            // 
            resources.ApplyResources(this.nextButton, "nextButton");
            this.helpProvider.SetHelpString(this.nextButton, resources.GetString("nextButton.HelpString"));
            this.nextButton.Name = "nextButton";
            this.helpProvider.SetShowHelp(this.nextButton, ((bool)(resources.GetObject("nextButton.ShowHelp"))));
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // finishButton
            // 
            resources.ApplyResources(this.finishButton, "finishButton");
            this.finishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.helpProvider.SetHelpString(this.finishButton, resources.GetString("finishButton.HelpString"));
            this.finishButton.Name = "finishButton";
            this.helpProvider.SetShowHelp(this.finishButton, ((bool)(resources.GetObject("finishButton.ShowHelp"))));
            this.finishButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider.SetHelpString(this.cancelButton, resources.GetString("cancelButton.HelpString"));
            this.cancelButton.Name = "cancelButton";
            this.helpProvider.SetShowHelp(this.cancelButton, ((bool)(resources.GetObject("cancelButton.ShowHelp"))));
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Name = "label2";
            this.helpProvider.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // dataSetTemplateCombo
            // 
            resources.ApplyResources(this.dataSetTemplateCombo, "dataSetTemplateCombo");
            this.dataSetTemplateCombo.DisplayMember = "Name";
            this.dataSetTemplateCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataSetTemplateCombo.FormattingEnabled = true;
            this.helpProvider.SetHelpString(this.dataSetTemplateCombo, resources.GetString("dataSetTemplateCombo.HelpString"));
            this.dataSetTemplateCombo.Name = "dataSetTemplateCombo";
            this.helpProvider.SetShowHelp(this.dataSetTemplateCombo, ((bool)(resources.GetObject("dataSetTemplateCombo.ShowHelp"))));
            this.dataSetTemplateCombo.Sorted = true;
            this.dataSetTemplateCombo.SelectedIndexChanged += new System.EventHandler(this.dataSetTemplateCombo_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.helpProvider.SetShowHelp(this.label4, ((bool)(resources.GetObject("label4.ShowHelp"))));
            // 
            // tableNameCombo
            // 
            resources.ApplyResources(this.tableNameCombo, "tableNameCombo");
            this.tableNameCombo.DisplayMember = "TableName";
            this.tableNameCombo.FormattingEnabled = true;
            this.helpProvider.SetHelpString(this.tableNameCombo, resources.GetString("tableNameCombo.HelpString"));
            this.tableNameCombo.Name = "tableNameCombo";
            this.helpProvider.SetShowHelp(this.tableNameCombo, ((bool)(resources.GetObject("tableNameCombo.ShowHelp"))));
            this.tableNameCombo.Sorted = true;
            this.tableNameCombo.Validated += new System.EventHandler(this.tableNameCombo_Validated);
            this.tableNameCombo.SelectedIndexChanged += new System.EventHandler(this.tableNameCombo_SelectedIndexChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.helpProvider.SetShowHelp(this.label5, ((bool)(resources.GetObject("label5.ShowHelp"))));
            // 
            // mappingsListBox
            // 
            resources.ApplyResources(this.mappingsListBox, "mappingsListBox");
            this.mappingsListBox.FormattingEnabled = true;
            this.helpProvider.SetHelpString(this.mappingsListBox, resources.GetString("mappingsListBox.HelpString"));
            this.mappingsListBox.Name = "mappingsListBox";
            this.helpProvider.SetShowHelp(this.mappingsListBox, ((bool)(resources.GetObject("mappingsListBox.ShowHelp"))));
            this.mappingsListBox.SelectedIndexChanged += new System.EventHandler(this.mappingsListBox_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.helpProvider.SetShowHelp(this.label6, ((bool)(resources.GetObject("label6.ShowHelp"))));
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.helpProvider.SetHelpString(this.addButton, resources.GetString("addButton.HelpString"));
            this.addButton.Name = "addButton";
            this.helpProvider.SetShowHelp(this.addButton, ((bool)(resources.GetObject("addButton.ShowHelp"))));
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.helpProvider.SetHelpString(this.removeButton, resources.GetString("removeButton.HelpString"));
            this.removeButton.Name = "removeButton";
            this.helpProvider.SetShowHelp(this.removeButton, ((bool)(resources.GetObject("removeButton.ShowHelp"))));
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.helpProvider.SetShowHelp(this.label7, ((bool)(resources.GetObject("label7.ShowHelp"))));
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            this.helpProvider.SetShowHelp(this.label8, ((bool)(resources.GetObject("label8.ShowHelp"))));
            // 
            // columnNameCombo
            // 
            resources.ApplyResources(this.columnNameCombo, "columnNameCombo");
            this.columnNameCombo.DisplayMember = "ColumnName";
            this.columnNameCombo.FormattingEnabled = true;
            this.helpProvider.SetHelpString(this.columnNameCombo, resources.GetString("columnNameCombo.HelpString"));
            this.columnNameCombo.Name = "columnNameCombo";
            this.helpProvider.SetShowHelp(this.columnNameCombo, ((bool)(resources.GetObject("columnNameCombo.ShowHelp"))));
            this.columnNameCombo.Sorted = true;
            this.columnNameCombo.Validated += new System.EventHandler(this.columnNameCombo_Validated);
            this.columnNameCombo.SelectedIndexChanged += new System.EventHandler(this.columnNameCombo_SelectedIndexChanged);
            // 
            // propertyNameCombo
            // 
            resources.ApplyResources(this.propertyNameCombo, "propertyNameCombo");
            this.propertyNameCombo.DisplayMember = "Name";
            this.propertyNameCombo.FormattingEnabled = true;
            this.helpProvider.SetHelpString(this.propertyNameCombo, resources.GetString("propertyNameCombo.HelpString"));
            this.propertyNameCombo.Name = "propertyNameCombo";
            this.helpProvider.SetShowHelp(this.propertyNameCombo, ((bool)(resources.GetObject("propertyNameCombo.ShowHelp"))));
            this.propertyNameCombo.Sorted = true;
            this.propertyNameCombo.Validated += new System.EventHandler(this.propertyNameCombo_Validated);
            this.propertyNameCombo.SelectedIndexChanged += new System.EventHandler(this.propertyNameCombo_SelectedIndexChanged);
            // 
            // ConfigureAdapterDialog
            // 
            this.AcceptButton = this.finishButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mappingsListBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.propertyNameCombo);
            this.Controls.Add(this.columnNameCombo);
            this.Controls.Add(this.tableNameCombo);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.dataSetTemplateCombo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.finishButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.previousButton);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureAdapterDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label pageTitle;
        private System.Windows.Forms.Button previousButton;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button finishButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label pageDescription;
        private System.Windows.Forms.ComboBox dataSetTemplateCombo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox tableNameCombo;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ListBox mappingsListBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox columnNameCombo;
        private System.Windows.Forms.ComboBox propertyNameCombo;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.Label activitiesPageTitle;
        private System.Windows.Forms.Label resourcesPageTitle;
        private System.Windows.Forms.Label reservationsPageTitle;
        private System.Windows.Forms.Label constraintsPageTitle;
        private System.Windows.Forms.Label activitiesPageDescription;
        private System.Windows.Forms.Label reservationsPageDescription;
        private System.Windows.Forms.Label constraintsPageDescription;
        private System.Windows.Forms.Label resourcesPageDescription;
    }
}
