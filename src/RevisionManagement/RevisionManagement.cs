/*
 * Looks up revision series for projects (orders), document genealogies and documents, and works
 * out the revision text users see from the series detail rows. Most methods follow one pattern.
 * They build SQL strings and run them as one batch through the shared Tools object's GetData on
 * its Native connection, then read the returned tables by position. They return 1 on success, or
 * -1 after logging and copying the message into the ref error string. Because tables are read by
 * position, the order of queries in each batch fixes the table index that later reads use. Two
 * methods open modal dialogs instead, and the genealogy first-number method falls back to
 * Get_DefaultRevisionSeries when no series is linked.
 */
using System;
using System.Data;

using Shared;
using WSecurity;
using WBizLogics;
using WMsg;

namespace RevisionManagement
{
    /// <summary>
    /// All database, dialog and logging work goes through the one Tools instance given at
    /// construction; no method replaces it.
    /// </summary>
    public class RevisionManagement
    {
        Shared.Tools oTools;
        /// <summary>
        /// Series kind handed to the selection dialog by the parameterless Get_RevisionSeries
        /// overload; the one-argument constructor leaves it at default(RevisionSeries), that is 0.
        /// </summary>
        WBizLogics.CEnum.RevisionSeries eRevSeries;
        private enum MappingField { Major, Minor }

        /// <summary>
        /// Passing by ref changes nothing here: the field keeps the object reference as it was at
        /// this moment, so reassigning the caller's variable later does not reach this instance.
        /// </summary>
        public RevisionManagement(ref Shared.Tools roTools)
        {
            oTools = roTools;
        }
        public RevisionManagement(ref Shared.Tools roTools, WBizLogics.CEnum.RevisionSeries reRevSer)
        {
            oTools = roTools;
            eRevSeries = reRevSer;
        }

        /// <summary>
        /// Returns 1 once the dialog closes, whatever the user did in it; only an exception while
        /// creating, showing or disposing the form yields -1.
        /// </summary>
        public int Show_ProjectWiseCustomization(int iOrderID, int iRevisionSereisID, ref string ErrorOnFailure)
        {
            try
            {
                frmProjectSettings fm = new frmProjectSettings(ref oTools);
                fm.RevisionSeriesID = iRevisionSereisID;
                fm.OrderID = iOrderID;
                // ShowDialog blocks until the form closes, so both properties must be set before
                // it and the form is disposed right after.
                fm.ShowDialog();
                fm.Dispose();

                return 1;
            }
            catch(Exception SysExc)
            {
                try
                {
                    // Logging sits in its own empty catch so that a failure inside ErrorLog cannot
                    // replace the original exception; the caller still receives the first message.
                    // The same guard repeats in every catch below.
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }
                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }

        /// <summary>
        /// The selected series comes back through the form's coDs DataSet, read after ShowDialog
        /// returns and before Dispose. roDs is overwritten with whatever coDs holds, so the
        /// caller's previous DataSet is not kept.
        /// </summary>
        public int Get_RevisionSeries(ref DataSet roDs, ref string rsErr)
        {
            try
            {
                frmSelectRevSeries FM = new frmSelectRevSeries(ref oTools, eRevSeries);
                FM.ShowDialog();
                roDs = FM.coDs;
                FM.Dispose();
                return 1;
            }
            catch(Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }

                rsErr = SysExc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Same flow as the overload above, but the series kind comes from the argument, which
        /// hides the eRevSeries field, so the value given at construction is not used here.
        /// </summary>
        public int Get_RevisionSeries(WBizLogics.CEnum.RevisionSeries eRevSeries, ref DataSet roDs, ref string rsErr)
        {
            try
            {
                frmSelectRevSeries FM = new frmSelectRevSeries(ref oTools,eRevSeries);
                FM.ShowDialog();
                roDs = FM.coDs;
                FM.Dispose();
                return 1;
            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }

                rsErr = SysExc.Message;
                return -1;
            }
        }

        /// <summary>
        /// Finds the system default series through CONFIG_DOC and returns its header and detail
        /// rows in oDsTempRevision. A NULL series ID in CONFIG_DOC becomes 0 through isnull; 0
        /// matches no header row, so the method ends with the "not yet defined" error.
        /// </summary>
        public int Get_DefaultRevisionSeries(ref DataSet oDsTempRevision, ref string ErrorOnFailure)
        {
            try
            {
                string[] sSql = new string[2];
                DataSet oDsRevision = new DataSet();
                // The incoming DataSet is replaced before any query runs, so the caller's original
                // object is never handed back, even on failure.
                oDsTempRevision = new DataSet();
                int iRevisionSeriesId = -1;

                sSql[0] = "*, SELECT REV_SERIES_ID, DESCR FROM REV_SERIES_HDR_MST  WHERE REV_SERIES_ID = (SELECT isnull(REV_SERIES_ID,0)  AS ICOUNT FROM CONFIG_DOC)";

                if (oTools.GetData(oTools.Native, sSql, ref oDsRevision, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);
                if (oDsRevision == null || oDsRevision.Tables.Count == 0)
                    throw new Exception("Failed to retrieve revision series details.");
                if (oDsRevision.Tables[0].Rows.Count == 0)
                    throw new Exception("Default revision series is not yet defined");

                // Only the first header row is used; its ID is spliced into the detail query
                // below.
                iRevisionSeriesId = Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["REV_SERIES_ID"].ToString());
                // sSql[0] is left in place, so the second GetData runs both queries.
                // oDsTempRevision therefore ends with the header at Tables[0] and the detail rows
                // at Tables[1], which is the layout Get_FirstUserRevisionNumber_Genealogy reads.
                // The check that follows looks at Tables[0], the header.
                sSql[1] = "*, SELECT REV_SERIES_ID,EXTERNAL_REV_NO,EXTERNAL_REV_NO_MINOR,INTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID=" + iRevisionSeriesId;
                if (oTools.GetData(oTools.Native, sSql, ref oDsTempRevision, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);
                if (oDsTempRevision == null || oDsTempRevision.Tables.Count == 0 || oDsTempRevision.Tables[0].Rows.Count == 0)
                    throw new Exception("Default revision series is not yet defined");

                return 1;
            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }

                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Returns the order's series ID, name and USE_MINOR flag, the effective first-approval
        /// flag, and a copy of the series detail rows with an added major.minor column.
        /// </summary>
        public int Get_RevisionSeriesMapping(int OrderID, ref int SeriesID, ref string SeriesName, ref bool UseMinor, ref bool UseMinorOnlyForFirstApproval, ref DataSet RevisionSeriesMapping, ref string ErrorOnFailure)
        {
            try
            {
                string[] sSql = new string[4];
                DataSet oDsRevision = new DataSet();

                // Table order matters: Tables[0] holds the order's series header, [1] its detail
                // rows, [2] the system-wide first-approval flag and [3] the order-level flag.
                sSql[0] = "*, SELECT REV_SERIES_HDR_MST.REV_SERIES_ID, REV_SERIES_HDR_MST.DESCR, REV_SERIES_HDR_MST.USE_MINOR FROM ORDER_MASTER INNER JOIN REV_SERIES_HDR_MST ON ORDER_MASTER.REV_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID WHERE ORDER_MASTER.ORDER_ID = " + OrderID;
                sSql[1] = "*, SELECT REV_SERIES_DTL_MSTR.INTERNAL_REV_NO, REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO, REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO_MINOR FROM REV_SERIES_HDR_MST INNER JOIN REV_SERIES_DTL_MSTR ON REV_SERIES_HDR_MST.REV_SERIES_ID = REV_SERIES_DTL_MSTR.REV_SERIES_ID INNER JOIN ORDER_MASTER ON REV_SERIES_HDR_MST.REV_SERIES_ID = ORDER_MASTER.REV_SERIES_ID WHERE ORDER_MASTER.ORDER_ID = " + OrderID;
                sSql[2] = "*, SELECT USE_MINOR_FIRST_APPROVAL_ONLY FROM SYS_CONFIG";
                sSql[3] = "*, SELECT USE_MINOR_FIRST_APPROVAL_ONLY FROM ORDER_MASTER WHERE ORDER_ID = " + OrderID;

                if (oTools.GetData(oTools.Native, sSql, ref oDsRevision, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);
                if (oDsRevision == null || oDsRevision.Tables.Count == 0 || oDsRevision.Tables[0].Rows.Count == 0)
                    throw new Exception("Revision series is not specified for this project.");
                // Only the first row of the order/header join is used. An order whose series has
                // no header row fails with the message above.
                SeriesID = Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["REV_SERIES_ID"].ToString());
                SeriesName = oDsRevision.Tables[0].Rows[0]["DESCR"].ToString().Trim();
                UseMinor = Convert.ToInt32(oDsRevision.Tables[0].Rows[0]["USE_MINOR"].ToString()) == 1;
                // The system flag is read first. Tables[2] must have a row; otherwise Rows[0]
                // throws and the method returns -1.
                UseMinorOnlyForFirstApproval = Convert.ToInt32(oDsRevision.Tables[2].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString()) == 1;
                // The order-level value overrides the system flag only when a row exists and the
                // column is not DBNull. For example, SYS_CONFIG 1 with order NULL gives true, and
                // SYS_CONFIG 1 with order 0 gives false.
                if (oDsRevision.Tables[3].Rows.Count > 0 && oDsRevision.Tables[3].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"] != DBNull.Value)
                    UseMinorOnlyForFirstApproval = Convert.ToInt32(oDsRevision.Tables[3].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString()) == 1;

                // Expression column computed per detail row; for string values, EXTERNAL_REV_NO
                // "B" and EXTERNAL_REV_NO_MINOR "2" give "B.2". It is added before copying so that
                // the copy carries it.
                oDsRevision.Tables[1].Columns.Add("EXTERNAL_MAJOR_MINOR", typeof(string), "EXTERNAL_REV_NO + '.' + EXTERNAL_REV_NO_MINOR");
                // The copy is appended to the caller's DataSet, which must already be an instance;
                // a null RevisionSeriesMapping raises an exception that ends in -1.
                RevisionSeriesMapping.Tables.Add(oDsRevision.Tables[1].Copy());

                return 1;
            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }
                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Reports whether the order's DOC_REV_SERIES_ID column names a series. The bool is only
        /// meaningful when 1 is returned.
        /// </summary>
        public int IsRevisionSeriesAttachedWithOrder(int iOrderID, ref bool RevisionSeriesAttached, ref string ErrorOnFailure)
        {
            try
            {
                string[] sSql = new string[1];
                DataSet oDsProjectRevision = new DataSet();

                sSql[0] = "*, SELECT DOC_REV_SERIES_ID FROM ORDER_MASTER WHERE ORDER_ID = " + iOrderID;

                if (oTools.GetData(oTools.Native, sSql, ref oDsProjectRevision, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);
                if (oDsProjectRevision == null || oDsProjectRevision.Tables.Count == 0)
                    throw new Exception("Failed to get revision series details ");
                // Zero rows means the order ID does not exist, which is reported as an error
                // rather than as "not attached".
                if (oDsProjectRevision.Tables[0].Rows.Count == 0)
                    throw new Exception("Invalid Project ID supplied");
                // DBNull is tested first because its ToString is empty and Convert.ToInt32 would
                // throw on it. NULL and 0 both mean no series; any other number means attached.
                if (oDsProjectRevision.Tables[0].Rows[0]["DOC_REV_SERIES_ID"] == DBNull.Value || Convert.ToInt32(oDsProjectRevision.Tables[0].Rows[0]["DOC_REV_SERIES_ID"].ToString()) == 0)
                    RevisionSeriesAttached = false;
                else
                    RevisionSeriesAttached = true;

                return 1;
            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }
                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Same check as for orders, but against the genealogy's REVISION_SERIES_ID in
        /// DP_LEVEL_DOC, keyed by GENO_KEY.
        /// </summary>
        public int IsRevisionSeriesAttachedWithGenealogy(int iGenealogyId, ref bool RevisionSeriesAttached, ref string ErrorOnFailure)
        {
            try
            {
                string[] sSql = new string[2];
                DataSet oDsGenealogyRevision = new DataSet();

                sSql[0] = "*, SELECT REVISION_SERIES_ID FROM DP_LEVEL_DOC  WHERE GENO_KEY = " + iGenealogyId;

                if (oTools.GetData(oTools.Native, sSql, ref oDsGenealogyRevision, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);
                if (oDsGenealogyRevision == null || oDsGenealogyRevision.Tables.Count == 0)
                    throw new Exception("Failed to get revision series details");
                if (oDsGenealogyRevision.Tables[0].Rows.Count == 0)
                    throw new Exception("Invalid document genealogy supplied.");
                // Same rule: NULL or 0 gives false, and the short-circuit keeps Convert away from
                // DBNull.
                if (oDsGenealogyRevision.Tables[0].Rows[0]["REVISION_SERIES_ID"] == DBNull.Value || Convert.ToInt32(oDsGenealogyRevision.Tables[0].Rows[0]["REVISION_SERIES_ID"].ToString()) == 0)
                    RevisionSeriesAttached = false;
                else
                    RevisionSeriesAttached = true;

                return 1;
            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }

                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Takes the document's current REV_NO_INDEX, adds one, and finds the detail row of the
        /// document's series whose INTERNAL_REV_NO equals the result. That row's EXTERNAL_REV_NO
        /// becomes sUserRevNo, and the new index becomes iNewRevNo.
        /// </summary>
        public int Get_NextRevisionDetails(int iDocID, Shared.Enumerators.Document.ReviseSource eReviceSource, ref int iMajor, ref int iMinor, ref string sUserRevNo, ref int iNewRevNo, ref string ErrorOnFailure)
        {
            string[] sSql = new string[2];
            string sFilter = "";
            string sRevNo = "";
            int iRevSeriesId = -1;
            int iRevIdx = -1;
            DataSet oDsDoc = new DataSet();
            DataSet oDsRevNos = new DataSet();
            // iMajor and iMinor are zeroed before the try and not assigned again, so callers
            // receive 0 in both whatever the outcome.
            iMajor = 0;
            iMinor = 0;
            try
            {
                //' get current rev info
                sSql[0] = "*,SELECT IDOC_ID, INT_REV_NO, REV_SERIES_ID, REV_NO_VALUE,REV_NO_INDEX  FROM DOC_INFO WHERE IDOC_ID =" + iDocID;
                if (oTools.GetData(oTools.Native, sSql, ref oDsDoc, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);
                // If DOC_INFO has no row, iRevSeriesId stays -1, but the next line still reads
                // Rows[0]; that throws, and the method returns -1.
                if ((oDsDoc != null && oDsDoc.Tables.Count > 0) && oDsDoc.Tables[0].Rows.Count > 0)
                    iRevSeriesId = Convert.ToInt32(oDsDoc.Tables[0].Rows[0]["REV_SERIES_ID"].ToString());

                iRevIdx = Convert.ToInt32(oDsDoc.Tables[0].Rows[0]["REV_NO_INDEX"].ToString());

                // Overwrites sSql[0] so that the second batch fetches every detail row of the
                // document's series joined with its header, giving one table to filter in memory.
                sSql[0] = "*, SELECT RD.INTERNAL_REV_NO, RD.EXTERNAL_REV_NO,RH.REV_SERIES_ID, RH.DESCR  FROM " +
                                    " REV_SERIES_HDR_MST RH INNER JOIN  REV_SERIES_DTL_MSTR RD  " +
                                    " ON RH.REV_SERIES_ID = RD.REV_SERIES_ID  WHERE RH.REV_SERIES_ID =" + iRevSeriesId;


                if (oTools.GetData(oTools.Native, sSql, ref oDsRevNos, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);

                // Both branches do the same lookup. They differ only in the error raised when the
                // next index has no detail row: SaveAsNewVersion names the series from DESCR,
                // while other sources report an empty series.
                if (eReviceSource == Shared.Enumerators.Document.ReviseSource.SaveAsNewVersion)
                {
                    if (oDsRevNos.Tables[0].Rows.Count > 0)
                    {
                        iRevIdx = iRevIdx + 1;
                        // Example: REV_NO_INDEX 2 gives the filter "INTERNAL_REV_NO = 3". The
                        // first matching row's EXTERNAL_REV_NO, say "C", becomes sUserRevNo, and
                        // iNewRevNo becomes 3.
                        sFilter = "INTERNAL_REV_NO = " + iRevIdx;
                        System.Data.DataRow[] DRows = oDsRevNos.Tables[0].Select(sFilter);

                        if (DRows.Length > 0)
                        {
                            sRevNo = DRows[0]["EXTERNAL_REV_NO"].ToString();
                            sUserRevNo = sRevNo;
                        }
                        else
                        {
                            // ErrorOnFailure is set before the throw, and the catch then writes
                            // the same message into it again.
                            ErrorOnFailure = "Next internal revision number in the series '" + oDsRevNos.Tables[0].Rows[0]["DESCR"].ToString() + "' is not defined in the masters. Please contact Administrator";

                            throw new Exception(ErrorOnFailure);
                        }
                    }
                    else
                        throw new Exception("\u00A0Revision series is empty.");
                }
                else
                {
                    if (oDsRevNos.Tables[0].Rows.Count > 0)
                    {
                        iRevIdx = iRevIdx + 1;
                        sFilter = "INTERNAL_REV_NO = " + iRevIdx;
                        System.Data.DataRow[] DRows = oDsRevNos.Tables[0].Select(sFilter);

                        if (DRows.Length > 0)
                        {
                            sRevNo = DRows[0]["EXTERNAL_REV_NO"].ToString();
                            sUserRevNo = sRevNo;
                        }
                        else
                            throw new Exception("\u00A0Revision series is empty.");
                    }
                    else
                        throw new Exception("\u00A0Revision series is empty.");
                }
                // Reached only when a matching row was found. iNewRevNo carries the internal
                // index, not the external text.
                iNewRevNo = iRevIdx;



                return 1;

            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }
                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Returns the EXTERNAL_REV_NO of the detail row whose INTERNAL_REV_NO equals the
        /// document's current REV_NO_INDEX, within the document's series.
        /// </summary>
        public int Get_MajorRevisionNumberMappForApproval(int iDocID, ref string RevisionCode, ref string ErrorOnFailure)
        {
            try
            {
                string[] sSql = new string[1];
                DataSet oDsDocInfo = new DataSet();

                sSql[0] =
                  "*,SELECT REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO  FROM DOC_INFO INNER JOIN  REV_SERIES_DTL_MSTR ON " +
                    "DOC_INFO.REV_SERIES_ID = REV_SERIES_DTL_MSTR.REV_SERIES_ID INNER JOIN  REV_SERIES_HDR_MST ON DOC_INFO.REV_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID" +
                  " WHERE  REV_SERIES_HDR_MST.REV_SERIES_ID = REV_SERIES_DTL_MSTR.REV_SERIES_ID AND  " +
                    " DOC_INFO.REV_NO_INDEX = REV_SERIES_DTL_MSTR.INTERNAL_REV_NO AND  DOC_INFO.IDOC_ID=" + iDocID;


                // This compares with < 0, unlike the < 1 used elsewhere. When no row matches, the
                // method still fails, because the Rows[0] read below throws.
                if (oTools.GetData(oTools.Native, sSql, ref oDsDocInfo, ref ErrorOnFailure) < 0)
                    throw new Exception("Revision series is not yet populated");

                RevisionCode = oDsDocInfo.Tables[0].Rows[0]["EXTERNAL_REV_NO"].ToString();

                return 1;
            }
            catch 
            {
                // Every failure, including a missing row, gives this fixed message, and unlike the
                // other methods nothing is logged.
                ErrorOnFailure = "Revision series is not yet populated";
                return -1;
            }
        }
        /// <summary>
        /// Builds the revision text for a project's first approval from the detail row with
        /// INTERNAL_REV_NO 0 of the order's series. It combines the series USE_MINOR setting with
        /// the first-approval flag.
        /// </summary>
        public int Get_FirstUserRevisionNumber(int iOrderID, ref string UserRevNo, ref int iRevSerId, ref string ErrorOnFailure)
        {
            try
            {
                string[] sSql = new string[5];
                DataSet oDsProjectRevisionInfo = new DataSet();

                // Five queries fill the tables in order: Tables[0] is the order's series ID, [1]
                // the system flag, [2] the order flag, [3] the series USE_MINOR, and [4] the first
                // detail row of the series.
                sSql[0] = "*, SELECT REV_SERIES_ID FROM ORDER_MASTER WHERE ORDER_ID = " + iOrderID;
                sSql[1] = "*, SELECT USE_MINOR_FIRST_APPROVAL_ONLY FROM SYS_CONFIG";
                sSql[2] = "*, SELECT USE_MINOR_FIRST_APPROVAL_ONLY FROM ORDER_MASTER WHERE ORDER_ID = " + iOrderID;
                sSql[3] = "*, SELECT REV_SERIES_HDR_MST.USE_MINOR FROM ORDER_MASTER INNER JOIN REV_SERIES_HDR_MST ON ORDER_MASTER.REV_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID WHERE ORDER_MASTER.ORDER_ID = " + iOrderID;
                sSql[4] = "*, SELECT REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO, REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO_MINOR FROM ORDER_MASTER INNER JOIN REV_SERIES_HDR_MST ON ORDER_MASTER.REV_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID INNER JOIN REV_SERIES_DTL_MSTR ON REV_SERIES_HDR_MST.REV_SERIES_ID = REV_SERIES_DTL_MSTR.REV_SERIES_ID WHERE ORDER_MASTER.ORDER_ID = " + iOrderID + " AND REV_SERIES_DTL_MSTR.INTERNAL_REV_NO = 0";

                if (oTools.GetData(oTools.Native, sSql, ref oDsProjectRevisionInfo, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);

                if (oDsProjectRevisionInfo == null || oDsProjectRevisionInfo.Tables.Count == 0)
                    throw new Exception("Failed to get revision series details");

                if (oDsProjectRevisionInfo.Tables[0].Rows.Count > 0)
                {
                    // An empty value or a number below 1 means no series is assigned. The
                    // emptiness test comes first so that Convert.ToInt32 never receives an empty
                    // string.
                    if ((oDsProjectRevisionInfo.Tables[0].Rows[0]["REV_SERIES_ID"].ToString().Trim().Equals(string.Empty)) || (Convert.ToInt32(oDsProjectRevisionInfo.Tables[0].Rows[0]["REV_SERIES_ID"].ToString().Trim()) < 1))
                        throw new Exception("Revision series is not assigned for the given project");

                    if (Convert.ToInt32(oDsProjectRevisionInfo.Tables[0].Rows[0]["REV_SERIES_ID"].ToString().Trim()) > 0)
                    {
                        iRevSerId = Convert.ToInt32(oDsProjectRevisionInfo.Tables[0].Rows[0]["REV_SERIES_ID"].ToString().Trim());
                    }
                }
                else
                    throw new Exception("Revision series is not assigned for the given project");

                // The flag defaults to false when SYS_CONFIG has no row, but an existing row with
                // an empty value is treated as an error.
                bool bUseMinorForFirstApprovalOnly = false;
                if (oDsProjectRevisionInfo.Tables[1].Rows.Count > 0)
                {
                    if (oDsProjectRevisionInfo.Tables[1].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString().Equals(string.Empty))
                        throw new Exception("Revision series control setting is missing");
                    else
                        bUseMinorForFirstApprovalOnly = Convert.ToInt32(oDsProjectRevisionInfo.Tables[1].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString()) == 1;
                }

                // A non-empty order-level value overrides the system flag.
                if (oDsProjectRevisionInfo.Tables[2].Rows.Count > 0)
                {
                    if (oDsProjectRevisionInfo.Tables[2].Rows.Count > 0 && !oDsProjectRevisionInfo.Tables[2].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString().Equals(string.Empty))
                        bUseMinorForFirstApprovalOnly = Convert.ToInt32(oDsProjectRevisionInfo.Tables[2].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString()) == 1;
                }

                // If the series has no header row or no INTERNAL_REV_NO 0 row, these blocks are
                // skipped: UserRevNo keeps what the caller passed in, and the method still returns
                // 1.
                if (oDsProjectRevisionInfo.Tables[3].Rows.Count > 0)
                {
                    if (oDsProjectRevisionInfo.Tables[3].Rows.Count == 0 || oDsProjectRevisionInfo.Tables[3].Rows[0]["USE_MINOR"].ToString().Trim().Equals(string.Empty))
                        throw new Exception("Revision series settings are missing");

                    bool blnUseMinor = Convert.ToInt32(oDsProjectRevisionInfo.Tables[3].Rows[0]["USE_MINOR"].ToString()) == 1;

                    if (oDsProjectRevisionInfo.Tables[4].Rows.Count > 0)
                    {
                        if (oDsProjectRevisionInfo.Tables[4].Rows.Count == 0 || oDsProjectRevisionInfo.Tables[4].Rows[0]["EXTERNAL_REV_NO"].ToString().Trim().Equals(string.Empty) || oDsProjectRevisionInfo.Tables[4].Rows[0]["EXTERNAL_REV_NO_MINOR"].ToString().Trim().Equals(string.Empty))
                            throw new Exception("Revision series is not yet populated");

                        string sMajor = oDsProjectRevisionInfo.Tables[4].Rows[0]["EXTERNAL_REV_NO"].ToString().Trim();
                        string sMinor = oDsProjectRevisionInfo.Tables[4].Rows[0]["EXTERNAL_REV_NO_MINOR"].ToString().Trim();
                        string strDivider = ".";

                        // Example with major "A" and minor "0": flag on with USE_MINOR on gives
                        // "0"; flag off with USE_MINOR on gives "A.0"; USE_MINOR off gives "A"
                        // whatever the flag.
                        if ((bUseMinorForFirstApprovalOnly) && (blnUseMinor))
                        {
                            UserRevNo = sMinor;
                        }
                        else if ((!bUseMinorForFirstApprovalOnly) && (blnUseMinor))
                        {
                            UserRevNo = sMajor + strDivider + sMinor;
                        }
                        else
                            UserRevNo = sMajor;
                    }
                }

                return 1;
            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }
                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Genealogy form of Get_FirstUserRevisionNumber. It uses the series linked on DP_LEVEL_DOC
        /// and falls back to the system default series when the link yields no USE_MINOR row.
        /// </summary>
        public int Get_FirstUserRevisionNumber_Genealogy(int iGenoKey, ref string UserRevNo, ref int iRevSeriesId, ref string ErrorOnFailure)
        {
            try
            {
                string[] sSql = new string[5];
                DataSet oDsGenealogyRevisionInfo = new DataSet();
                DataSet oDsDefaultGenealogyRev = new DataSet();
                string sDefSeries = "";

                // Four queries fill Tables[0] to [3]: the genealogy's series ID, the system flag,
                // the series USE_MINOR, and the series detail row with INTERNAL_REV_NO 0.
                sSql[0] = "*, SELECT REVISION_SERIES_ID FROM DP_LEVEL_DOC WHERE GENO_KEY = " + iGenoKey;
                sSql[1] = "*, SELECT USE_MINOR_FIRST_APPROVAL_ONLY FROM SYS_CONFIG";
                sSql[2] = "*, SELECT REV_SERIES_HDR_MST.USE_MINOR FROM DP_LEVEL_DOC INNER JOIN REV_SERIES_HDR_MST ON DP_LEVEL_DOC.REVISION_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID WHERE DP_LEVEL_DOC.Geno_Key = " + iGenoKey;
                sSql[3] = "*, SELECT REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO, REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO_MINOR FROM DP_LEVEL_DOC INNER JOIN REV_SERIES_HDR_MST ON DP_LEVEL_DOC.REVISION_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID INNER JOIN REV_SERIES_DTL_MSTR ON REV_SERIES_HDR_MST.REV_SERIES_ID = REV_SERIES_DTL_MSTR.REV_SERIES_ID WHERE DP_LEVEL_DOC.Geno_Key = " + iGenoKey + " AND REV_SERIES_DTL_MSTR.INTERNAL_REV_NO = 0";

                if (oTools.GetData(oTools.Native, sSql, ref oDsGenealogyRevisionInfo, ref ErrorOnFailure) < 1)
                    throw new Exception(ErrorOnFailure);

                if (oDsGenealogyRevisionInfo == null || oDsGenealogyRevisionInfo.Tables.Count == 0  )
                    throw new Exception("Failed to get revision series details");

                // No USE_MINOR row means the genealogy has no usable series link. The default
                // series is therefore loaded now for the else branch below, and a failure here
                // ends the method with -1.
                if (oDsGenealogyRevisionInfo.Tables[2].Rows.Count == 0)
                {
                     if (Get_DefaultRevisionSeries(ref oDsDefaultGenealogyRev, ref sDefSeries) < 1)
                         throw new Exception("Default Revision series is unavailable . A Revision series is not assigned to the genealogy.");
                }

                // Only SYS_CONFIG sets this flag here; there is no per-genealogy override as there
                // is for orders.
                bool bUseMinorForFirstApprovalOnly = false;
                if (oDsGenealogyRevisionInfo.Tables[1].Rows.Count > 0)
                {
                    if (oDsGenealogyRevisionInfo.Tables[1].Rows.Count > 0 && !oDsGenealogyRevisionInfo.Tables[1].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString().Equals(string.Empty))
                        bUseMinorForFirstApprovalOnly = Convert.ToInt32(oDsGenealogyRevisionInfo.Tables[1].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString()) == 1;
                }

                if (oDsGenealogyRevisionInfo.Tables[2].Rows.Count > 0)
                {
                    if (oDsGenealogyRevisionInfo.Tables[2].Rows.Count == 0 || oDsGenealogyRevisionInfo.Tables[2].Rows[0]["USE_MINOR"].ToString().Trim().Equals(string.Empty))
                        throw new Exception("Revision series settings are missing");

                    bool blnUseMinor = Convert.ToInt32(oDsGenealogyRevisionInfo.Tables[2].Rows[0]["USE_MINOR"].ToString()) == 1;

                    if (oDsGenealogyRevisionInfo.Tables[3].Rows.Count > 0)
                    {
                        if (oDsGenealogyRevisionInfo.Tables[3].Rows.Count == 0 || oDsGenealogyRevisionInfo.Tables[3].Rows[0]["EXTERNAL_REV_NO"].ToString().Trim().Equals(string.Empty) || oDsGenealogyRevisionInfo.Tables[3].Rows[0]["EXTERNAL_REV_NO_MINOR"].ToString().Trim().Equals(string.Empty))
                            throw new Exception("Revision series is not yet populated");

                        string sMajor = oDsGenealogyRevisionInfo.Tables[3].Rows[0]["EXTERNAL_REV_NO"].ToString().Trim();
                        string sMinor = oDsGenealogyRevisionInfo.Tables[3].Rows[0]["EXTERNAL_REV_NO_MINOR"].ToString().Trim();
                        // A row in Tables[2] comes from a join on DP_LEVEL_DOC for the same key,
                        // so Tables[0] has a row to read here.
                        int iRevSerId = Convert.ToInt32(oDsGenealogyRevisionInfo.Tables[0].Rows[0]["REVISION_SERIES_ID"].ToString().Trim());
                        string strDivider = ".";

                        // Same choice as for orders. With flag and USE_MINOR both on, only the
                        // minor text is used; with USE_MINOR on alone, the text is major.minor;
                        // otherwise it is the major alone.
                        if ((bUseMinorForFirstApprovalOnly) && (blnUseMinor))
                        {
                            UserRevNo = sMinor;
                            iRevSeriesId = iRevSerId;
                        }
                        else if ((!bUseMinorForFirstApprovalOnly) && (blnUseMinor))
                        {
                            UserRevNo = sMajor + strDivider + sMinor;
                            iRevSeriesId = iRevSerId;
                        }
                        else
                        {
                            UserRevNo = sMajor;
                            iRevSeriesId = iRevSerId;
                        }
                    }
                }
                else
                {
                    // This else block calls Default Document Center Revision Number for Genealogy .

                    if  (oDsDefaultGenealogyRev.Tables[1].Rows.Count == 0 || oDsDefaultGenealogyRev.Tables[1].Rows[0]["EXTERNAL_REV_NO"].ToString().Trim().Equals(string.Empty) || oDsDefaultGenealogyRev.Tables[1].Rows[0]["EXTERNAL_REV_NO_MINOR"].ToString().Trim().Equals(string.Empty))
                        throw new Exception("Revision series is not yet populated");

                        // Values come from the default set's Tables[1] (detail rows) and Tables[0]
                        // (header), the layout Get_DefaultRevisionSeries leaves. Its detail query
                        // has no INTERNAL_REV_NO filter or ordering, so this is the first row the
                        // database returns.
                        string sMajor = oDsDefaultGenealogyRev.Tables[1].Rows[0]["EXTERNAL_REV_NO"].ToString().Trim();
                        string sMinor = oDsDefaultGenealogyRev.Tables[1].Rows[0]["EXTERNAL_REV_NO_MINOR"].ToString().Trim();
                        int iRevSerId = Convert.ToInt32(oDsDefaultGenealogyRev.Tables[0].Rows[0]["REV_SERIES_ID"].ToString().Trim());

                            

                        // On the default series both branches give the major number alone, so the
                        // first-approval flag and USE_MINOR do not change the text here.
                        if (bUseMinorForFirstApprovalOnly)
                        {
                            UserRevNo = sMajor;
                            iRevSeriesId = iRevSerId;
                        }
                        else if (!bUseMinorForFirstApprovalOnly)
                        {
                            UserRevNo = sMajor;
                            iRevSeriesId = iRevSerId;
                        }

                }

                // The method also returns 1 when Tables[2] has a row but Tables[3] is empty;
                // UserRevNo and iRevSeriesId then keep the values the caller passed in.
                return 1;
            }
            catch (Exception SysExc)
            {
                try
                {
                    oTools.ErrorLog(SysExc.ToString(), SysExc.Message, "", "RevisionManagement", "RevisionManagement");
                }
                catch { }
                ErrorOnFailure = SysExc.Message;
                return -1;
            }
        }
    }
}
