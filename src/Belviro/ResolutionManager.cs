using Belviro.Core;
using UnityEngine;

namespace Belviro
{
	/// <summary>
	/// The screen-resolution service: the size the game renders at, and the scales between screen pixels and it.
	/// </summary>
	public class ResolutionManager : SingletonBehaviour
	{
		public int width
		{
			get { return Screen.width; }
		}

		public int height
		{
			get { return Screen.height; }
		}

		/// <summary>
		/// Screen pixels to render pixels.
		/// </summary>
		public Vector2 xyScale
		{
			get { return new Vector2((float)width / Screen.width, (float)height / Screen.height); }
		}

		public Vector2 xyScaleInv
		{
			get { return new Vector2((float)Screen.width / width, (float)Screen.height / height); }
		}
	}
}
