using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using ILOG.Views.Internal;

namespace ILOG.Views.Web.UI
{
    /// <summary>
    /// The base class of the Web controls that show a Windows Forms control as a picture in an
    /// ASP.NET page.
    /// </summary>
    /// <remarks>
    /// <para>On each rendering the control asks its subclass for the picture
    /// (<see cref="GenerateImageURL"/> sets <see cref="Image"/>), writes it into the page as a PNG
    /// image, and writes an image map whose areas carry the tooltips
    /// (<see cref="RenderImageMapAreas"/>).</para>
    /// <para>When the control is interactive (<see cref="IsInteractive"/>), a click on the picture
    /// posts the page back with the click position, and <see cref="OnClick"/> is called with it.</para>
    /// <para>The properties marked with <see cref="ViewStatePropertyAttribute"/> are kept in the
    /// view state between round-trips; a subclass drops some of them in
    /// <see cref="FilterViewStateProperties"/>.</para>
    /// </remarks>
    [ToolboxItem(false)]
    public abstract class ImageControl : WebControl, IPostBackEventHandler
    {
        private static readonly object EventClick = new object();

        private System.Drawing.Image _image;
        private string _imageUrl;

        /// <summary>
        /// Creates the control; it renders as an <c>img</c> element.
        /// </summary>
        protected ImageControl()
            : base(HtmlTextWriterTag.Img)
        {
        }

        /// <summary>
        /// Gets or sets the picture to show; set by <see cref="GenerateImageURL"/>.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Image Image
        {
            get { return _image; }
            set
            {
                if (_image != null && _image != value)
                {
                    _image.Dispose();
                }
                _image = value;
            }
        }

        /// <summary>
        /// Gets the address of the picture written by the last rendering.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ImageURL
        {
            get { return _imageUrl; }
        }

        /// <summary>
        /// Gets or sets the color of the border of the picture.
        /// </summary>
        public override Color BorderColor
        {
            get { return base.BorderColor; }
            set { base.BorderColor = value; }
        }

        /// <summary>
        /// Occurs when the picture is clicked (interactive controls only).
        /// </summary>
        [Category("Action")]
        [Description("Occurs when the image is clicked.")]
        public event ImageClickEventHandler Click
        {
            add { Events.AddHandler(EventClick, value); }
            remove { Events.RemoveHandler(EventClick, value); }
        }

        /// <summary>
        /// Gets whether a click on the picture posts the page back. False by default.
        /// </summary>
        protected virtual bool IsInteractive
        {
            get { return false; }
        }

        /// <summary>
        /// Called when the picture has been clicked at the given position: raises
        /// <see cref="Click"/>.
        /// </summary>
        protected virtual void OnClick(ImageClickEventArgs e)
        {
            ImageClickEventHandler handler = (ImageClickEventHandler)Events[EventClick];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // The argument is the click position on the picture, "x,y".
            if (!IsInteractive || eventArgument == null)
            {
                return;
            }
            string[] xy = eventArgument.Split(',');
            int x, y;
            if (xy.Length == 2
                && int.TryParse(xy[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x)
                && int.TryParse(xy[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y))
            {
                OnClick(new ImageClickEventArgs(x, y));
            }
        }

        /// <summary>
        /// Makes the address of <see cref="Image"/>: the picture is written into the page as
        /// PNG data. A subclass sets <see cref="Image"/> first, then calls this method.
        /// </summary>
        protected virtual void GenerateImageURL()
        {
            if (_image == null)
            {
                _imageUrl = null;
                return;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                _image.Save(stream, ImageFormat.Png);
                _imageUrl = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Creates a picture of the size of the control that shows the message of an exception
        /// thrown while the control was drawn.
        /// </summary>
        protected System.Drawing.Image CreateErrorImage(Exception exception)
        {
            int width = Width.Type == UnitType.Pixel && Width.Value > 0 ? (int)Width.Value : 300;
            int height = Height.Type == UnitType.Pixel && Height.Value > 0 ? (int)Height.Value : 150;
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Red, 0, 0, width - 1, height - 1);
                using (System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSansSerif, 8f))
                {
                    string text = exception.GetType().Name + ": " + exception.Message;
                    g.DrawString(text, font, Brushes.Red, new RectangleF(4, 4, width - 8, height - 8));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Writes the image map of the picture and returns its name, or null when no map is
        /// written. The areas are written by <see cref="RenderImageMapAreas"/>.
        /// </summary>
        protected virtual string RenderImageMap(HtmlTextWriter writer)
        {
            string name = ClientID + "_map";
            writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, name);
            writer.RenderBeginTag(HtmlTextWriterTag.Map);
            RenderImageMapAreas(writer);
            writer.RenderEndTag();
            return name;
        }

        /// <summary>
        /// Writes the areas of the image map. None by default.
        /// </summary>
        protected virtual void RenderImageMapAreas(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Writes one area of the image map: a rectangle of the picture showing a tooltip. A click
        /// on it goes to <paramref name="href"/>; with no address, the click on an interactive
        /// control posts the page back with the center of the area.
        /// </summary>
        protected internal void AddToolTipMapArea(HtmlTextWriter writer, Rectangle area,
                                                  string toolTip, string href)
        {
            writer.AddAttribute("shape", "rect");
            writer.AddAttribute("coords", string.Format(CultureInfo.InvariantCulture,
                "{0},{1},{2},{3}", area.Left, area.Top, area.Right, area.Bottom));
            writer.AddAttribute(HtmlTextWriterAttribute.Title, toolTip);
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, toolTip);
            if (href != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
            }
            else if (IsInteractive && Page != null)
            {
                string center = string.Format(CultureInfo.InvariantCulture, "{0},{1}",
                    area.Left + area.Width / 2, area.Top + area.Height / 2);
                writer.AddAttribute(HtmlTextWriterAttribute.Href,
                    Page.ClientScript.GetPostBackClientHyperlink(this, center));
            }
            else
            {
                writer.AddAttribute("nohref", "nohref");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Area);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Removes from <paramref name="properties"/> (name to property descriptor) the properties
        /// not to keep in the view state. Nothing is removed by default.
        /// </summary>
        protected virtual void FilterViewStateProperties(IDictionary properties)
        {
        }

        private ICollection GetViewStateProperties()
        {
            IDictionary properties = ViewStatePropertyAttribute.GetViewStateProperties(this);
            FilterViewStateProperties(properties);
            return properties.Values;
        }

        /// <summary>
        /// Stores the view state properties, then saves the view state.
        /// </summary>
        protected override object SaveViewState()
        {
            ViewStatePropertyAttribute.SaveViewState(this, ViewState, GetViewStateProperties());
            return base.SaveViewState();
        }

        /// <summary>
        /// Restores the view state, then the view state properties.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            IDictionary properties = ViewStatePropertyAttribute.GetViewStateProperties(this);
            FilterViewStateProperties(properties);
            Hashtable kept = new Hashtable();
            foreach (string name in properties.Keys)
            {
                object value = ViewState[name];
                if (value != null)
                {
                    kept[name] = value;
                }
            }
            ViewStatePropertyAttribute.LoadViewState(this, kept);
        }

        /// <summary>
        /// Registers the post-back script of interactive controls.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (IsInteractive && Page != null)
            {
                Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            }
        }

        /// <summary>
        /// Writes the image map and the picture.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            GenerateImageURL();
            string map = RenderImageMap(writer);
            AddAttributesToRender(writer);
            if (_imageUrl != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Src, _imageUrl, false);
            }
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, ToolTip);
            if (map != null)
            {
                writer.AddAttribute("usemap", "#" + map);
            }
            if (IsInteractive && Page != null)
            {
                // The click position on the picture is sent as the post-back argument.
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
                    "__doPostBack('" + UniqueID + "', event.offsetX + ',' + event.offsetY)");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Releases the picture.
        /// </summary>
        public override void Dispose()
        {
            Image = null;
            base.Dispose();
        }
    }
}
