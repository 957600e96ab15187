// Stand-in for the host's message catalogue (WMsg.MsgManager): the texts of the codes the forms show.
using System.Collections.Generic;

namespace WMsg
{
    public static class MsgManager
    {
        private static readonly Dictionary<string, string> Messages = new Dictionary<string, string>
        {
            { "M_271", "Delete the selected revision series?" },
            { "M_273", "Delete the selected revision number?" },
            { "M_309", "Save the changes to the selected revision series?" },
            { "M_1106", "This minor revision number already exists in the series." },
            { "M_1107", "This major revision number already exists in the series." },
            { "M_2628", "Select a revision series first." },
            { "M_2629", "Select a revision series to see its numbers." },
            { "M_2974", "Enter the external revision number." },
            { "M_2989", "Enter the name of the revision series." },
            { "M_3165", "The series has no revision numbers to delete." },
            { "M_3325", "Select a revision series." },
            { "M_4083", "No data was returned." },
            { "M_4636", "Only the highest internal revision number can be deleted. Internal number " },
            { "M_7717", "Select a row first." },
            { "M_7902", "The revision series is used by a project and cannot be deleted." },
        };

        public static string GetMessage(string code)
        {
            string text;
            return Messages.TryGetValue(code, out text) ? text : code;
        }
    }
}
