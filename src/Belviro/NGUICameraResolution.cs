/*
 * Holds one inspector flag, ScaleSwitch, and has no behaviour.
 */
using Belviro.Core;
using UnityEngine;

namespace Belviro{
  public class NGUICameraResolution : MonoBehaviour {
		public bool ScaleSwitch = true;
  }
}
