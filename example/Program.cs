// The host's part: makes the session object on the database that REVISION_DB names and, by its
// first argument, opens one dialog or calls one API method, then prints all that comes back.
using System;
using System.Data;
using System.Windows.Forms;
using RevisionManagement;

static class Program
{
    /// <summary>
    /// Windows Forms dialogs opened here by ShowDialog expect the single-threaded apartment that
    /// this attribute gives the main thread.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        // Without REVISION_DB the local default string is used. The same Tools object is passed by
        // reference to every form and to the API, so they all share the settings made on it below.
        Shared.Tools tools = new Shared.Tools(Environment.GetEnvironmentVariable("REVISION_DB")
            ?? "Host=localhost;Username=revision;Password=revision;Database=revision");
        tools.ApplicationName = "RevisionManagement";
        tools.LoginName = Environment.UserName;
        tools.IntegratePart = 1;
        tools.IntegrateBOM = 1;
        RevisionManagement.RevisionManagement api = new RevisionManagement.RevisionManagement(ref tools);
        // No argument gives the empty command, which no case matches, so the default case prints
        // the usage and the process exits with 2.
        string command = args.Length > 0 ? args[0] : "";
        string err = "";
        // The cases share these out values. ds stays null unless a case fills it, and the checks
        // after the switch rely on that.
        int rc = 0, id = 0;
        bool attached = false;
        string text = "";
        DataSet ds = null;
        switch (command)
        {
            case "series": // revision series master; its Series button opens the numbers
                new frmRevisionSeriesHeader(ref tools).ShowDialog();
                return 0;
            case "select": // pick document series, or select bom / select project
                // Without a second argument the overload with no kind is called. With one, "bom"
                // picks BOM series and any other word, say "select x", picks project series.
                rc = args.Length < 2 ? api.Get_RevisionSeries(ref ds, ref err)
                    : api.Get_RevisionSeries(args[1] == "bom" ? WBizLogics.CEnum.RevisionSeries.BOMSeries : WBizLogics.CEnum.RevisionSeries.ProjectSeries, ref ds, ref err);
                break;
            case "show": // show SERIES_ID USE_MINOR
                new frmShowRevisionSeries(int.Parse(args[1]), int.Parse(args[2]), ref tools).ShowDialog();
                return 0;
            case "report": // report PROJECT_IDS "'A','B'"
            case "single": // single PROJECT_ID
                // The optional third argument is the quoted list handed to the dialog by
                // reference. report and single differ only in the two flags built from the command
                // name.
                string selected = args.Length > 2 ? args[2] : "";
                frmShowRevisionSeries show = new frmShowRevisionSeries(ref tools, ref selected, command == "report", args[1], command == "single");
                show.ShowDialog();
                // The dialog's oDsRev becomes ds, so when it is null the end of Main reports that
                // nothing was chosen.
                ds = show.oDsRev;
                break;
            case "project": // project ORDER_ID SERIES_ID
                rc = api.Show_ProjectWiseCustomization(int.Parse(args[1]), int.Parse(args[2]), ref err);
                break;
            case "revision": // revision ORDER_ID ORDER_NO wip|approved
                // Only the exact word "wip" marks a work-in-progress document; "approved" or any
                // other word passes false.
                frmGetRevisionNo pick = new frmGetRevisionNo(ref tools, int.Parse(args[1]), args[2], args[3] == "wip");
                try { pick.ShowDialog(); }
                catch (Exception ex) { rc = -1; err = ex.Message; break; }
                Console.WriteLine("IsActionTaken: " + pick.IsActionTaken + ", SelectedMajorNumber: " + pick.SelectedMajorNumber
                    + ", SelectedMinorNumber: " + pick.SelectedMinorNumber + ", SelectedUserRevNumber: " + pick.SelectedUserRevNumber);
                return 0;
            case "default":
                // An empty DataSet is handed in here and in mapping, whereas select passes null.
                ds = new DataSet();
                rc = api.Get_DefaultRevisionSeries(ref ds, ref err);
                break;
            case "mapping": // mapping ORDER_ID
                string name = "";
                bool useMinor = false, firstApproval = false;
                ds = new DataSet();
                rc = api.Get_RevisionSeriesMapping(int.Parse(args[1]), ref id, ref name, ref useMinor, ref firstApproval, ref ds, ref err);
                Console.WriteLine("SeriesID: " + id + ", SeriesName: " + name + ", UseMinor: " + useMinor + ", UseMinorOnlyForFirstApproval: " + firstApproval);
                break;
            case "attached": // attached order|genealogy ID
                // Anything other than "order" in the first argument queries the genealogy form of
                // the call.
                rc = args[1] == "order" ? api.IsRevisionSeriesAttachedWithOrder(int.Parse(args[2]), ref attached, ref err)
                    : api.IsRevisionSeriesAttachedWithGenealogy(int.Parse(args[2]), ref attached, ref err);
                Console.WriteLine("RevisionSeriesAttached: " + attached);
                break;
            case "next": // next DOC_ID new|revise
                int major = 0, minor = 0;
                // "new" passes SaveAsNewVersion; any other word passes 0, the revise value.
                rc = api.Get_NextRevisionDetails(int.Parse(args[1]), args[2] == "new" ? Shared.Enumerators.Document.ReviseSource.SaveAsNewVersion : 0,
                    ref major, ref minor, ref text, ref id, ref err);
                Console.WriteLine("Major: " + major + ", Minor: " + minor + ", UserRevNo: " + text + ", NewRevNo: " + id);
                break;
            case "approval": // approval DOC_ID
                rc = api.Get_MajorRevisionNumberMappForApproval(int.Parse(args[1]), ref text, ref err);
                Console.WriteLine("RevisionCode: " + text);
                break;
            case "first": // first order|genealogy ID
                rc = args[1] == "order" ? api.Get_FirstUserRevisionNumber(int.Parse(args[2]), ref text, ref id, ref err)
                    : api.Get_FirstUserRevisionNumber_Genealogy(int.Parse(args[2]), ref text, ref id, ref err);
                Console.WriteLine("UserRevNo: " + text + ", RevSeriesId: " + id);
                break;
            default:
                Console.WriteLine("commands: series | select [bom|project] | show SERIES_ID USE_MINOR | report PROJECT_IDS [\"'A','B'\"] | single PROJECT_ID"
                    + " | project ORDER_ID SERIES_ID | revision ORDER_ID ORDER_NO wip|approved | default | mapping ORDER_ID"
                    + " | attached order|genealogy ID | next DOC_ID new|revise | approval DOC_ID | first order|genealogy ID");
                return 2;
        }
        // The report and single dialogs call no API method, so rc and err would hold only their
        // starting values.
        if (command != "single" && command != "report")
            Console.WriteLine("return: " + rc + (err.Length > 0 ? ", error: " + err : ""));
        // A DataSet is printed whatever rc is, so the tables a failed call left behind are still
        // listed.
        if (ds != null)
            Print(ds);
        else if (command == "select" || command == "single" || command == "report")
            Console.WriteLine("nothing chosen");
        // The exit code is 0 for every command that ran, whatever rc says; only the usage path
        // returns 2.
        return 0;
    }

    /// <summary>
    /// Writes each table as a header line with its row count, then one indented line per row of
    /// column=value pairs. A table "Table" with one row of DESCR Alpha and ID 1 prints "Table: 1
    /// rows" then "  DESCR=Alpha, ID=1".
    /// </summary>
    static void Print(DataSet ds)
    {
        foreach (DataTable table in ds.Tables)
        {
            Console.WriteLine(table.TableName + ": " + table.Rows.Count + " rows");
            foreach (DataRow row in table.Rows)
            {
                string line = "";
                foreach (DataColumn column in table.Columns)
                    line += (line.Length > 0 ? ", " : "  ") + column.ColumnName + "=" + row[column];
                Console.WriteLine(line);
            }
        }
    }
}
