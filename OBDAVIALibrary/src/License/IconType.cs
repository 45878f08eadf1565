/*
 * Enumerates icon kinds with fixed values: none, information and error.
 */
namespace OBDAVIA.Library.License
{
    public enum IconType
    {
        None = 0, Information = 1, Error = 2
    }
}
