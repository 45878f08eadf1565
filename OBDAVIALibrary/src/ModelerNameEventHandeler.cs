/*
 * Declares the handler signature for events carrying ModelerNameEventArgs data.
 */
namespace OBDAVIA.Library
{
    public delegate void ModelerNameEventHandeler(object sender, ModelerNameEventArgs e);
}
