using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	/// <summary>
	/// Marks where a question's icon goes in the deduction map prefab.
	/// </summary>
	public class DeductionMapQuestionPoint : MonoBehaviour
	{
		[SerializeField]
		private Question m_question;

		public Question Question { get { return m_question; } }
	}
}
