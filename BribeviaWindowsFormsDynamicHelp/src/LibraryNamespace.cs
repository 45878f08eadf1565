// The main window (openGLWindow's raldeza.Form1) imports this namespace, named after the library's
// assembly title; the library's types themselves live in Bribevia.Windows.Forms.DynamicHelp.
namespace Bribevia.Windows.Forms.DynamicHelp.v2
{
}
