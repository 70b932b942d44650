// Stand-in for UnityEngine.Analytics (Unity Analytics module): the code imports the namespace and calls none of it; one of its types makes the namespace exist.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }
}
