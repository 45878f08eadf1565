/*
 * Builds a borderless, screen-centered splash window filled by one large white label naming the
 * product. The label text and the background color both follow RaldezaUtil.IsDesignjet3D, so each
 * product variant gets its own name and color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace raldeza
{
    /// <summary>
    /// Shown while the engines start; Form1.OnLoad closes it.
    /// </summary>
    public class RaldezaSplash : Form
    {
        private Label lblProduct;

        public RaldezaSplash()
        {
            this.lblProduct = new Label();
            this.lblProduct.Dock = DockStyle.Fill;
            this.lblProduct.TextAlign = ContentAlignment.MiddleCenter;
            this.lblProduct.Font = new Font(this.Font.FontFamily, 16F, FontStyle.Bold);
            this.lblProduct.ForeColor = Color.White;
            this.lblProduct.Text = RaldezaUtil.IsDesignjet3D()
                ? RaldezaUtil.GetApplicationResources().GetString("ProductNameDesignjet")
                : RaldezaUtil.GetApplicationResources().GetString("ProductName");
            this.Controls.Add(this.lblProduct);
            // The colors come from Form1Sizes, which holds the same values that Form1 uses for the
            // two variants.
            this.BackColor = RaldezaUtil.IsDesignjet3D() ? Form1Sizes.ColorDesignjet : Form1Sizes.ColorDimension;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(420, 220);
            this.Name = "RaldezaSplash";
        }
    }
}
