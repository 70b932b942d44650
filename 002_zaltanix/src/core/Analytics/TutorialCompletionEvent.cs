/*
 * Analytics event for a finished tutorial. success is always true, because nothing else assigns
 * it.
 */
namespace Zaltanix.Core.Analytics
{
    public class TutorialCompletionEvent : IEvent
    {
        public readonly string tutorialId;
        public readonly bool success = true;
        public TutorialCompletionEvent(string newTutorialId)
        {
            tutorialId = newTutorialId;
        }
    }
}
