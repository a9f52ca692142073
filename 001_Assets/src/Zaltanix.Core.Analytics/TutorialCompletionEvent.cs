namespace Zaltanix.Core.Analytics
{
    public class TutorialCompletionEvent : IEvent
    {
        public string TutorialId { get; }

        public TutorialCompletionEvent(string tutorialId)
        {
            TutorialId = tutorialId;
        }
    }
}
