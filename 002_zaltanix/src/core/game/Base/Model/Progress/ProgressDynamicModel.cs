/*
 * Plain data that pairs an id with its current level.
 */
namespace Zaltanix.Core.Game.Base.Model.Progress
{
    public class ProgressDynamicModel
    {
        public string id;
        public int currentLevel;
    }
}
