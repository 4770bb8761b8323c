using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	/// <summary>
	/// Marks where a deduction's icon goes in the deduction map prefab; its DeductionMapQuestionPoints are its children.
	/// </summary>
	public class DeductionMapDeductionPoint : MonoBehaviour
	{
		[SerializeField]
		private Deduction m_deduction;

		public Deduction Deduction { get { return m_deduction; } }
	}
}
