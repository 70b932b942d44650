namespace Zaltanix.Frameworks.Statistics
{
    /// <summary>
    /// The player's server-defined statistics, by string id: progress added and read back.
    /// </summary>
    public interface IStatisticsProvider
    {
        void AddProgress(string statisticId, int amount);

        int GetProgressValue(string statisticId, int defaultvalue = 0);

        string GetProgressValueAsString(string statisticId, string defaultvalue = "none");

        string GetProgressMessage(string statisticId, string defaultvalue = "none");
    }
}
