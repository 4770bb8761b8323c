// SKELETON(framework): the screen-resolution service: the scale between screen pixels and the UI's aspect space (xyScale) and back (xyScaleInv).
using Belviro.Core;
using UnityEngine;

namespace Belviro
{
	public class ResolutionManager : SingletonBehaviour
	{
		public Vector2 xyScale
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public Vector2 xyScaleInv
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}
	}
}
