// Plain stand-ins for the host's per-form customisation (Shared.CWEIManager), its visual-style
// helper (Shared.WidowsXP) and its enumerations (Shared.Enumerators).
using System.Windows.Forms;

namespace Shared
{
    public class CWEIManager
    {
        public CWEIManager(ref Tools roTools)
        {
        }

        public int Initialise(string module, string formName, ref object window, ref string error)
        {
            return 1;
        }
    }

    public static class WidowsXP
    {
        public static void XPVisualize(Form form)
        {
        }
    }

    public static class Enumerators
    {
        public static class Document
        {
            // 0, the default, is a revise.
            public enum ReviseSource { SaveAsNewVersion = 1 }
        }
    }
}
