namespace Zaltanix.Core.Analytics
{
    public class ResourceEvent : IEvent
    {
        public enum EType
        {
            Source,
            Sink,
            Input = Source,
            Gain = Source,
            Spend = Sink,
            Spent = Sink
        }

        public EType FlowType { get; }
        public string ItemType { get; }
        public string ItemId { get; }
        public float Amount { get; }
        public string Currency { get; }

        public ResourceEvent(EType flowType, string itemType, string itemId, float amount, string currency)
        {
            FlowType = flowType;
            ItemType = itemType;
            ItemId = itemId;
            Amount = amount;
            Currency = currency;
        }
    }
}
