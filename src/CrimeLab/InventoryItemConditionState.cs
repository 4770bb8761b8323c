namespace CrimeLab
{
	/// <summary>
	/// What a drop of an inventory item met, for telemetry: no interaction, no condition, or the condition true or false with the correct or incorrect item.
	/// </summary>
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
