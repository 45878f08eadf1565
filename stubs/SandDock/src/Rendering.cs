// Stand-in for TD.SandDock.Rendering (the SandDock docking library): the look of the docking
// windows. Only what the program names.
using System.Drawing;

namespace TD.SandDock.Rendering
{
    /// <summary>Border drawn around the client area of a dock control.</summary>
    public enum BorderStyle
    {
        None,
        Flat,
        RaisedThin,
        RaisedThick,
        SunkenThin,
        SunkenThick
    }

    /// <summary>Colours the containers paint their captions and tabs with.</summary>
    public abstract class RendererBase
    {
        public abstract Color BackgroundColor { get; }
        public abstract Color CaptionColor { get; }
        public abstract Color CaptionTextColor { get; }
        public abstract Color SelectedTabColor { get; }
        public abstract Color TabColor { get; }
        public abstract Color BorderColor { get; }
    }

    /// <summary>The Office 2003 look (blue-grey captions, light tabs).</summary>
    public class Office2003Renderer : RendererBase
    {
        public override Color BackgroundColor { get { return Color.FromArgb(215, 227, 245); } }
        public override Color CaptionColor { get { return Color.FromArgb(89, 135, 214); } }
        public override Color CaptionTextColor { get { return Color.White; } }
        public override Color SelectedTabColor { get { return Color.White; } }
        public override Color TabColor { get { return Color.FromArgb(190, 210, 240); } }
        public override Color BorderColor { get { return Color.FromArgb(0, 45, 150); } }
    }

    internal class DefaultRenderer : Office2003Renderer
    {
    }
}
