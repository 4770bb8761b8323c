using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Blocks line of sight to its object for as long as it is there.
	/// </summary>
	public class DisposableLineOfSightBreaker : MonoBehaviour
	{
	}
}
