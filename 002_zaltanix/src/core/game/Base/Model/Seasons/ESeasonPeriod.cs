namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>
    /// How long a season lasts, from SeasonStaticModel.start.
    /// </summary>
    public enum ESeasonPeriod
    {
        DAILY,
        WEEKLY,
        MONTHLY
    }
}
