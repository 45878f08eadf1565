using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ILOG.Views.Windows.Forms.Design
{
    /// <summary>
    /// Shows, beside an image index of a column in the property grid, the image it selects in the
    /// image list of that column.
    /// </summary>
    internal class ImageIndexEditor : UITypeEditor
    {
        public ImageIndexEditor()
        {
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            ImageList imageList = GetImageList(e.Context);
            if (imageList == null || !(e.Value is int))
                return;
            int index = (int)e.Value;
            if (index >= 0 && index < imageList.Images.Count)
                e.Graphics.DrawImage(imageList.Images[index], e.Bounds);
        }

        /// <summary>
        /// The image list is the ImageList property of the edited object (the first one when
        /// several objects are edited).
        /// </summary>
        private static ImageList GetImageList(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null)
                return null;
            object instance = context.Instance;
            if (instance is object[])
            {
                object[] instances = (object[])instance;
                if (instances.Length == 0)
                    return null;
                instance = instances[0];
            }
            PropertyDescriptor pd = TypeDescriptor.GetProperties(instance)["ImageList"];
            return pd == null ? null : pd.GetValue(instance) as ImageList;
        }
    }
}
