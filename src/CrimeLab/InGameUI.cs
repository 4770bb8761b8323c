using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The in-game HUD root that GameSpecificGlobals.m_ingameUI points at.
	/// </summary>
	public class InGameUI : MonoBehaviour
	{
	}
}
