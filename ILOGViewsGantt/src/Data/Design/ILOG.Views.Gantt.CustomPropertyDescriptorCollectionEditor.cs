/*
 * Edits a CustomPropertyDescriptorCollection in a modal designer dialog. Subclasses only name the
 * base type that the dialog is built with. EditValue shows one cached dialog through the host's
 * editor service. When the user presses OK, it copies the dialog's descriptors back into the same
 * collection object.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace ILOG.Views.Gantt.Data.Design
{
  internal abstract class CustomPropertyDescriptorCollectionEditor : UITypeEditor
  {
    /// <summary>
    /// Created on the first edit and reused for later edits, so its base type comes from the first
    /// GetPropertyBaseType call.
    /// </summary>
    private CustomPropertyDescriptorDialog editor;

    protected abstract Type GetPropertyBaseType();

    public override object EditValue(ITypeDescriptorContext context, 
      System.IServiceProvider provider, object value)
    {
      if(provider != null)
      {
        IWindowsFormsEditorService edSvc = 
          (IWindowsFormsEditorService)provider.GetService(
          typeof(IWindowsFormsEditorService));
        if(edSvc != null)
        {
          if(editor == null)
            editor = new CustomPropertyDescriptorDialog(GetPropertyBaseType());
          CustomPropertyDescriptorCollection coll = (CustomPropertyDescriptorCollection)value;
          // The dialog starts from the collection currently being edited.
          editor.PropertyDescriptorCollection = coll;

          if(edSvc.ShowDialog(editor) == DialogResult.OK)
          {
            if(context != null)
            {
              // Copies only if the host allows the change, then calls OnComponentChanged so the
              // host learns the component was modified.
              if(context.OnComponentChanging()) 
              {
                // Clearing and refilling in place keeps the caller's collection reference the same
                // object.
                coll.Clear();
                CustomPropertyDescriptorCollection tmp = editor.PropertyDescriptorCollection;
                foreach(PropertyDescriptor desc in tmp)
                  coll.Add(desc);
                context.OnComponentChanged();
              }
            }
            else
            {
              coll.Clear();
              CustomPropertyDescriptorCollection tmp = editor.PropertyDescriptorCollection;
              foreach(PropertyDescriptor desc in tmp)
                coll.Add(desc);
            }
          }
          // The same collection is returned after OK or cancel.
          return coll;
        }
      }
      // Without a provider or editor service, no dialog is shown and null is returned.
      return null;
    }

    public override UITypeEditorEditStyle GetEditStyle(
       ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }
  }
}
