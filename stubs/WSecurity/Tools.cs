// Plain stand-in for the host's security service (WSecurity.Tools): a login has admin access
// when it is listed in the setting REVISION_ADMINS (comma-separated).
using System;
using System.Linq;

namespace WSecurity
{
    public class Tools
    {
        public Tools(ref Shared.Tools roTools)
        {
        }

        public int GetAdminAccess(string login, ref string error)
        {
            string admins = Environment.GetEnvironmentVariable("REVISION_ADMINS") ?? "";
            return admins.Split(',').Any(a => a.Trim() == login) ? 1 : 0;
        }
    }
}
