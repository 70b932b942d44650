namespace zaltanix.ranking
{
    public delegate void OnRefreshRanking();

    /// <summary>
    /// The rankings the server sent, their expiry and their refresh.
    /// </summary>
    public interface IRankingController
    {
        IRankingModel GetRanking(string rankingId);
        bool IsRankingExpired(string rankingId);
        void RefreshRanking(string rankingId, OnRefreshRanking successCallback, OnRefreshRanking errorCallback);
    }
}
