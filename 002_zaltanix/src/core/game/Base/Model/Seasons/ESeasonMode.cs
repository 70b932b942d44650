namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>
    /// The season's mode, from SeasonStaticModel.mode ("synchronous | period").
    /// </summary>
    public enum ESeasonMode
    {
        Synchronous,
        Period
    }
}
