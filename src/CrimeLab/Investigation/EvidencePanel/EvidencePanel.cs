// SKELETON(investigation): the evidence info panel of an item in the scene (name, description, its evidence icons); probably what calls ItemHoldingEvidence.MarkDiscovered (no member is used yet).
using UnityEngine;

namespace CrimeLab.Investigation.EvidencePanel
{
	public class EvidencePanel : MonoBehaviour
	{
	}
}
