/*
 * Supplies BaseResource as the base type that the shared modal property descriptor collection
 * editor passes to its dialog.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace ILOG.Views.Gantt.Data.Design
{
  internal class BaseResourcePropertyDescriptorCollectionEditor : CustomPropertyDescriptorCollectionEditor
  {
    protected override Type GetPropertyBaseType()
    {
      return typeof(BaseResource);
    }
  }
}
