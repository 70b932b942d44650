namespace Zaltanix.Frameworks.Achievements.Systems
{
    /// <summary>
    /// The platform's achievements as the game sees them, by the game-side id.
    /// </summary>
    public interface IAchievementSystem
    {
        bool IsUnlocked(string id);

        bool Unlock(string id);
    }
}
