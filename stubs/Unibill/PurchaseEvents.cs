// Stand-in for the Unibill plugin's namespaced types (Unibill.PurchaseEvent, PurchaseFailedEvent,
// PurchaseFailureReason, UnibillError).
namespace Unibill
{
	public enum PurchaseFailureReason { USER_CANCELLED }

	// The stand-in's initialisation cannot fail, so it has no error to report.
	public enum UnibillError { }

	public class PurchaseEvent
	{
		internal PurchaseEvent(PurchasableItem item, string receipt)
		{
			PurchasedItem = item;
			Receipt = receipt;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
	}

	public class PurchaseFailedEvent
	{
		internal PurchaseFailedEvent(PurchaseFailureReason reason)
		{
			Reason = reason;
		}

		public PurchaseFailureReason Reason { get; private set; }
	}
}
