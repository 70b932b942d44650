namespace Zaltanix.Frameworks.Achievements.Model
{
    /// <summary>
    /// Maps the game-side achievement ids to the platform's native ids.
    /// </summary>
    public interface IAchievementsContainer
    {
        string GetAchivementNativeId(string id);
    }
}
