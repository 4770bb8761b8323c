// SKELETON(investigation): marks where a deduction's icon goes in the deduction map prefab; must carry the Deduction it stands for (its DeductionMapQuestionPoints are its children).
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class DeductionMapDeductionPoint : MonoBehaviour
	{
	}
}
