namespace OBDAVIA.UI
{
    partial class PrinterSelectControl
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
            if (disposing)
            {
                // Release the list and unit subscriptions made at load.
                OBDAVIA.Library.ModelerMgr.Instance.ModelerListUpdatedEvent -= new System.EventHandler(Instance_ModelerListUpdatedEvent);
                OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits.UnitChangeEvent -= new commonnet.DisplayUnits.DisplayUnitEventHandler(DisplayUnits_UnitChangeEvent);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.lcSelect3DPrinterStatusLabel = new System.Windows.Forms.Label();
            this.lcSelect3DPrinterStatus = new System.Windows.Forms.Label();
            this.lcTimeRemaining = new System.Windows.Forms.Label();
            this.lcTimeRemainingLabel = new System.Windows.Forms.Label();
            this.lcElapsedTime = new System.Windows.Forms.Label();
            this.lcElapsedTimeLabel = new System.Windows.Forms.Label();
            this.lc3DSupportMaterial = new System.Windows.Forms.Label();
            this.lc3DPrinterLayer = new System.Windows.Forms.Label();
            this.lc3DPrinterMaterial = new System.Windows.Forms.Label();
            this.lc3DPrinterMaterialLabel = new System.Windows.Forms.Label();
            this.cbModelers = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.modelerType = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lcSelect3DPrinterStatusLabel
            // 
            this.lcSelect3DPrinterStatusLabel.AutoSize = true;
            this.lcSelect3DPrinterStatusLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lcSelect3DPrinterStatusLabel.Location = new System.Drawing.Point(13, 81);
            this.lcSelect3DPrinterStatusLabel.Name = "lcSelect3DPrinterStatusLabel";
            this.lcSelect3DPrinterStatusLabel.Size = new System.Drawing.Size(40, 13);
            this.lcSelect3DPrinterStatusLabel.TabIndex = 50;
            this.lcSelect3DPrinterStatusLabel.Text = "Status:";
            // 
            // lcSelect3DPrinterStatus
            // 
            this.lcSelect3DPrinterStatus.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.lcSelect3DPrinterStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lcSelect3DPrinterStatus.Location = new System.Drawing.Point(116, 82);
            this.lcSelect3DPrinterStatus.Name = "lcSelect3DPrinterStatus";
            this.lcSelect3DPrinterStatus.Size = new System.Drawing.Size(424, 19);
            this.lcSelect3DPrinterStatus.TabIndex = 53;
            this.lcSelect3DPrinterStatus.Text = "Printer Service Error";
            // 
            // lcTimeRemaining
            // 
            this.lcTimeRemaining.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.lcTimeRemaining.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lcTimeRemaining.Location = new System.Drawing.Point(116, 132);
            this.lcTimeRemaining.Name = "lcTimeRemaining";
            this.lcTimeRemaining.Size = new System.Drawing.Size(220, 19);
            this.lcTimeRemaining.TabIndex = 63;
            // 
            // lcTimeRemainingLabel
            // 
            this.lcTimeRemainingLabel.AutoSize = true;
            this.lcTimeRemainingLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lcTimeRemainingLabel.Location = new System.Drawing.Point(13, 132);
            this.lcTimeRemainingLabel.Name = "lcTimeRemainingLabel";
            this.lcTimeRemainingLabel.Size = new System.Drawing.Size(81, 13);
            this.lcTimeRemainingLabel.TabIndex = 62;
            this.lcTimeRemainingLabel.Text = "Time remaining:";
            // 
            // lcElapsedTime
            // 
            this.lcElapsedTime.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.lcElapsedTime.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lcElapsedTime.Location = new System.Drawing.Point(116, 108);
            this.lcElapsedTime.Name = "lcElapsedTime";
            this.lcElapsedTime.Size = new System.Drawing.Size(220, 19);
            this.lcElapsedTime.TabIndex = 61;
            // 
            // lcElapsedTimeLabel
            // 
            this.lcElapsedTimeLabel.AutoSize = true;
            this.lcElapsedTimeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lcElapsedTimeLabel.Location = new System.Drawing.Point(13, 107);
            this.lcElapsedTimeLabel.Name = "lcElapsedTimeLabel";
            this.lcElapsedTimeLabel.Size = new System.Drawing.Size(70, 13);
            this.lcElapsedTimeLabel.TabIndex = 60;
            this.lcElapsedTimeLabel.Text = "Elapsed time:";
            // 
            // lc3DSupportMaterial
            // 
            this.lc3DSupportMaterial.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.lc3DSupportMaterial.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lc3DSupportMaterial.Location = new System.Drawing.Point(352, 58);
            this.lc3DSupportMaterial.Name = "lc3DSupportMaterial";
            this.lc3DSupportMaterial.Size = new System.Drawing.Size(224, 23);
            this.lc3DSupportMaterial.TabIndex = 58;
            this.lc3DSupportMaterial.Text = "Support: XX cu. in.";
            // 
            // lc3DPrinterLayer
            // 
            this.lc3DPrinterLayer.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.lc3DPrinterLayer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lc3DPrinterLayer.Location = new System.Drawing.Point(352, 108);
            this.lc3DPrinterLayer.Name = "lc3DPrinterLayer";
            this.lc3DPrinterLayer.Size = new System.Drawing.Size(224, 23);
            this.lc3DPrinterLayer.TabIndex = 59;
            // 
            // lc3DPrinterMaterial
            // 
            this.lc3DPrinterMaterial.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold);
            this.lc3DPrinterMaterial.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lc3DPrinterMaterial.Location = new System.Drawing.Point(116, 58);
            this.lc3DPrinterMaterial.Name = "lc3DPrinterMaterial";
            this.lc3DPrinterMaterial.Size = new System.Drawing.Size(240, 21);
            this.lc3DPrinterMaterial.TabIndex = 57;
            this.lc3DPrinterMaterial.Text = "Model: Red XXX, XX cu. in.";
            // 
            // lc3DPrinterMaterialLabel
            // 
            this.lc3DPrinterMaterialLabel.AutoSize = true;
            this.lc3DPrinterMaterialLabel.BackColor = System.Drawing.Color.Transparent;
            this.lc3DPrinterMaterialLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lc3DPrinterMaterialLabel.Location = new System.Drawing.Point(13, 57);
            this.lc3DPrinterMaterialLabel.Name = "lc3DPrinterMaterialLabel";
            this.lc3DPrinterMaterialLabel.Size = new System.Drawing.Size(47, 13);
            this.lc3DPrinterMaterialLabel.TabIndex = 56;
            this.lc3DPrinterMaterialLabel.Text = "Material:";
            // 
            // cbModelers
            // 
            this.cbModelers.DisplayMember = "Name";
            this.cbModelers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModelers.FormattingEnabled = true;
            this.cbModelers.Location = new System.Drawing.Point(116, 29);
            this.cbModelers.Name = "cbModelers";
            this.cbModelers.Size = new System.Drawing.Size(356, 21);
            this.cbModelers.TabIndex = 66;
            this.cbModelers.ValueMember = "Name";
            this.cbModelers.SelectedIndexChanged += new System.EventHandler(this.cbModelers_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 32);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 13);
            this.label4.TabIndex = 65;
            this.label4.Text = "Name:";
            // 
            // modelerType
            // 
            this.modelerType.AutoSize = true;
            this.modelerType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.modelerType.ForeColor = System.Drawing.Color.Blue;
            this.modelerType.Location = new System.Drawing.Point(8, 6);
            this.modelerType.Name = "modelerType";
            this.modelerType.Size = new System.Drawing.Size(0, 16);
            this.modelerType.TabIndex = 64;
            // 
            // PrinterSelectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbModelers);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.modelerType);
            this.Controls.Add(this.lcSelect3DPrinterStatusLabel);
            this.Controls.Add(this.lcSelect3DPrinterStatus);
            this.Controls.Add(this.lcTimeRemaining);
            this.Controls.Add(this.lcTimeRemainingLabel);
            this.Controls.Add(this.lcElapsedTime);
            this.Controls.Add(this.lcElapsedTimeLabel);
            this.Controls.Add(this.lc3DSupportMaterial);
            this.Controls.Add(this.lc3DPrinterLayer);
            this.Controls.Add(this.lc3DPrinterMaterial);
            this.Controls.Add(this.lc3DPrinterMaterialLabel);
            this.Name = "PrinterSelectControl";
            this.Size = new System.Drawing.Size(600, 155);
            this.Load += new System.EventHandler(this.PrinterSelectControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lcSelect3DPrinterStatusLabel;
        private System.Windows.Forms.Label lcSelect3DPrinterStatus;
        private System.Windows.Forms.Label lcTimeRemaining;
        private System.Windows.Forms.Label lcTimeRemainingLabel;
        private System.Windows.Forms.Label lcElapsedTime;
        private System.Windows.Forms.Label lcElapsedTimeLabel;
        private System.Windows.Forms.Label lc3DSupportMaterial;
        private System.Windows.Forms.Label lc3DPrinterLayer;
        private System.Windows.Forms.Label lc3DPrinterMaterial;
        private System.Windows.Forms.Label lc3DPrinterMaterialLabel;
        private System.Windows.Forms.ComboBox cbModelers;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label modelerType;
    }
}
