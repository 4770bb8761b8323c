// SKELETON(investigation): marks where a question's icon goes in the deduction map prefab; must carry the Question it stands for.
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class DeductionMapQuestionPoint : MonoBehaviour
	{
	}
}
