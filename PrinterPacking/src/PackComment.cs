using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace PrinterPacking
{
	/// <summary>
	/// Dialog in which the user writes the pack's comment (the user's part of the CMB comment).
	/// </summary>
	public class PackComment : DialogFormBase
	{
		private TextBox tbComment;

		public PackComment() : base()
		{
			this.tbComment = new TextBox();
			this.SuspendLayout();
			this.tbComment.Multiline = true;
			this.tbComment.ScrollBars = ScrollBars.Vertical;
			this.tbComment.AcceptsReturn = true;
			// The CMB header keeps the program's part, the separator and this text within its room.
			this.tbComment.MaxLength = cmbUtil.MaxCommentSize - 100;
			this.tbComment.Location = new Point(12, 12);
			this.tbComment.Size = new Size(this.ClientSize.Width - 24, this.ClientSize.Height - 59);
			this.tbComment.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbComment.Name = "tbComment";
			this.tbComment.TabIndex = 0;
			this.Controls.Add(this.tbComment);
			this.CancelButton = this.bcCancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "PackComment";
			this.Text = RaldezaUtil.GetApplicationResources().GetString("PrinterPacking.CommentTitle") ?? "";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public string UserComment
		{
			get { return tbComment.Text; }
			set { tbComment.Text = value ?? ""; }
		}
	}
}
