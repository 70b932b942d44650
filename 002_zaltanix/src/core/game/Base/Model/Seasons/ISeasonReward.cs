using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    /// <summary>
    /// A season reward, given by ranking position, by percent of the ranking or by elo range.
    /// </summary>
    public interface ISeasonReward : IModel
    {
        int Percentage { get; }
        int Position { get; }
        int MinElo { get; }
        int MaxElo { get; }
        string Rank { get; }
        string GachaId { get; }

        void AssociateWith(SeasonRewardStaticModel template);
        string GetResourceName(int index);
        int GetResourceAmount(int index);
        string GetItemName(int index);
        int GetItemAmount(int index);
    }
}
