/*
 * Holds a public InControl flag that any code can set and read.
 */
using UnityEngine;

namespace CrimeLab
{
	public class ControlArea : MonoBehaviour {
	
		public bool InControl{get; set;}
		
	}
}
