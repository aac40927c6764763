/*
 * Declares four dialog kinds, Success through Info, valued 0 to 3.
 */
using System.Windows.Forms;

namespace GARDETIA.Style
{
    public enum DialogType
    {
        Success,
        Warning,
        Error,
        Info
    }
}
