namespace zaltanix.tutorial
{
    /// <summary>
    /// Optional component beside a TutorialController that can keep its tutorial from being
    /// enabled.
    /// </summary>
    public interface ITutorialCondition
    {
        bool CanEnableTutorial();
    }
}
