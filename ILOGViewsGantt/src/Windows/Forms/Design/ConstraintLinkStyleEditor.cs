using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  /// <summary>
  /// UITypeEditor for <see cref="ConstraintLinkStyle"/> values.
  /// </summary>
  internal class ConstraintLinkStyleEditor : UITypeEditor
  {
    private IWindowsFormsEditorService edSvc;

    /// <summary>
    /// Creates an instance of <see cref="ConstraintLinkStyleEditor"/>.
    /// </summary>
    public ConstraintLinkStyleEditor()
    {
    }

    /// <summary>
    /// Gets the editor style.
    /// </summary>
    /// <param name="context"/>
    /// <returns>The style.</returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      // The drop-down is offered only when there is an object being edited; otherwise the base
      // style is used, and EditValue below then returns the value unchanged.
      return context != null && context.Instance != null ? UITypeEditorEditStyle.DropDown : base.GetEditStyle(context);
    }
    /// <summary>
    /// Edits the value for the <see cref="ConstraintLinkStyle"/>.
    /// </summary>
    /// <param name="context"/>
    /// <param name="provider"/>
    /// <param name="value">The value to edit.</param>
    /// <returns>The new value.</returns>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context != null && context.Instance != null && provider != null)
      {
        // Kept in a field so ValueChanged can close the drop-down that DropDownControl opened.
        edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (edSvc != null)
        {
          ConstraintLinkStyleEditorForm issEditor = new ConstraintLinkStyleEditorForm();
          // Any selection in the form closes the drop-down at once, so one click both picks and
          // commits a value.
          issEditor.ValueChanged += new EventHandler(ValueChanged);
          // The cast throws when the value is not a ConstraintLinkStyle, including when it is
          // null.
          issEditor.Value = (ConstraintLinkStyle)value;
          // Blocks until the drop-down closes; the form's value is read only afterwards.
          edSvc.DropDownControl(issEditor);
          value = issEditor.Value;
        }
      }
      return value;
    }
    private void ValueChanged(object sender, EventArgs e)
    {
      if (edSvc != null)
      {
        edSvc.CloseDropDown();
      }
    }

  }
}
