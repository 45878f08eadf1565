/*
 * Builds the About box. The product name, picked by RaldezaUtil.IsDesignjet3D, goes into the title
 * and the top label, and the executing assembly's version goes below it. Each loaded assembly
 * whose file lies in RaldezaUtil.Stratadir is listed by name and version.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using commonnet;

namespace raldeza
{
    /// <summary>
    /// Help > About: the product, its version and the versions of the program's assemblies.
    /// </summary>
    public class RaldezaAbout : Form
    {
        private Label lblProduct;
        private Label lblVersion;
        private ListBox lbAssemblies;
        private Button bcOK;

        public RaldezaAbout()
        {
            InitializeComponent();

            string product = RaldezaUtil.IsDesignjet3D() ? Form1.rmApp.GetString("ProductNameDesignjet") : Form1.rmApp.GetString("ProductName");
            this.Text = product;
            this.lblProduct.Text = product;
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            this.lblVersion.Text = String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // The program's own assemblies: those in its folder.
                AssemblyName name = assembly.GetName();
                // Dynamic assemblies are tested first because they have no file, and reading
                // Location on them throws. The folder match is an exact, case-sensitive string
                // comparison.
                if (assembly.IsDynamic || !RaldezaUtil.Stratadir.Equals(System.IO.Path.GetDirectoryName(assembly.Location)))
                {
                    continue;
                }
                this.lbAssemblies.Items.Add(String.Format("{0}  {1}", name.Name, name.Version));
            }
        }

        private void InitializeComponent()
        {
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.lbAssemblies = new ListBox();
            this.bcOK = new Button();
            this.SuspendLayout();
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.lblProduct.Location = new Point(12, 12);
            this.lblProduct.Size = new Size(376, 24);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Location = new Point(12, 40);
            this.lblVersion.Size = new Size(376, 20);
            this.lbAssemblies.Name = "lbAssemblies";
            this.lbAssemblies.Location = new Point(12, 66);
            this.lbAssemblies.Size = new Size(376, 160);
            this.bcOK.Name = "bcOK";
            this.bcOK.Text = "OK";
            this.bcOK.DialogResult = DialogResult.OK;
            this.bcOK.Location = new Point(313, 236);
            this.bcOK.Size = new Size(75, 23);
            this.ClientSize = new Size(400, 270);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lbAssemblies);
            this.Controls.Add(this.bcOK);
            this.AcceptButton = this.bcOK;
            this.CancelButton = this.bcOK;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "RaldezaAbout";
            this.ResumeLayout(false);
        }
    }
}
