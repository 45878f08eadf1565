/*
 * Declares the handler signature for events carrying ModelerEventArgs data.
 */
namespace OBDAVIA.Library
{
    public delegate void ModelerEventHandeler(object sender, ModelerEventArgs e);
}
