// inventory: what a drop of an inventory item met, for telemetry: no interaction, no condition, or the condition true/false with the correct/incorrect item.
namespace CrimeLab
{
	public enum InventoryItemConditionState
	{
		NoInteraction,
		NoCondition,
		ConditionTrueAndCorrectItem,
		ConditionFalseAndCorrectItem,
		ConditionTrueAndIncorrectItem,
		ConditionFalseAndIncorrectItem,
	}
}
