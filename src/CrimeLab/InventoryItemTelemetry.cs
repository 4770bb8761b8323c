// SKELETON(inventory): logs inventory analytics events (an item picked up; an item used on a drop target, with the correct item, correctness, whether it could interact and the condition state) through the TelemetryManager.
namespace CrimeLab
{
	public static class InventoryItemTelemetry
	{
		public static void LogItemPickedUp(InventoryItem item)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public static void LogItemUsed(InventoryItem item, InventoryItem correctItem, bool isCorrect, bool canInteract, InventoryItemConditionState state)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
