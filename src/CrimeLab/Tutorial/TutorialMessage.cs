// SKELETON(tutorial): the message box prefab a ScriptedMessage names: TutorialSystem places it, shows the text and the NEXT/DONE button, and reports the dismissal (no member is used yet).
using UnityEngine;

namespace CrimeLab.Tutorial
{
	public class TutorialMessage : MonoBehaviour
	{
	}
}
