// Stand-in for the host's business enumerations (WBizLogics.CEnum).
namespace WBizLogics
{
    public static class CEnum
    {
        // 0, the default, is a document series.
        public enum RevisionSeries { BOMSeries = 1, ProjectSeries = 2 }
    }
}
