using Belviro.Core;
using Belviro.Network.Analytics;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Reports to analytics the items the player picks up and uses.
	/// </summary>
	public static class InventoryItemTelemetry
	{
		public static void LogItemPickedUp(InventoryItem item)
		{
			TelemetryParams parameters = new TelemetryParams("Item", item.name);
			parameters.Add("Level", Application.loadedLevelName);

			SingletonManager.Get<TelemetryManager>().LogEvent("InventoryItemPickedUp", parameters);
		}

		/// <summary>
		/// An item dropped on a drop interaction: the item it wanted, whether it was that one, whether the interaction was on, and the condition met.
		/// </summary>
		public static void LogItemUsed(InventoryItem item, InventoryItem correctItem, bool isCorrect, bool canInteract, InventoryItemConditionState state)
		{
			TelemetryParams parameters = new TelemetryParams("Item", item.name);
			parameters.Add("CorrectItem", correctItem != null ? correctItem.name : "None");
			parameters.Add("IsCorrect", isCorrect.ToString());
			parameters.Add("CanInteract", canInteract.ToString());
			parameters.Add("ConditionState", state.ToString());
			parameters.Add("Level", Application.loadedLevelName);

			SingletonManager.Get<TelemetryManager>().LogEvent("InventoryItemUsed", parameters);
		}
	}
}
