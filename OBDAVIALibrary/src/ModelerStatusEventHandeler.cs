/*
 * Declares the handler signature for events carrying ModelerStatusEventArgs data.
 */
namespace OBDAVIA.Library
{
    public delegate void ModelerStatusEventHandeler(object sender, ModelerStatusEventArgs e);
}
