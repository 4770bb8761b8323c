// SKELETON(investigation): blocks NGUI UICamera input while any token from Request is held (reference-counted); disposing the last lets input through again.
using System;

namespace CrimeLab
{
	public static class DisposableUICameraBlocker
	{
		public static IDisposable Request()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
