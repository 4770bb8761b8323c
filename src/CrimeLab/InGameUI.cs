// SKELETON(camera): the in-game HUD root that GameSpecificGlobals.m_ingameUI points at (no member is used yet).
using UnityEngine;

namespace CrimeLab
{
	public class InGameUI : MonoBehaviour
	{
	}
}
