using UnityEngine;

namespace CrimeLab.Investigation.EvidencePanel
{
	/// <summary>
	/// The evidence info panel of an item in the scene.
	/// </summary>
	public class EvidencePanel : MonoBehaviour
	{
	}
}
