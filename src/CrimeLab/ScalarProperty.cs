using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A number that one script reports as it changes and others follow (a fill, an emission rate, a fade).
	/// </summary>
	public class ScalarProperty : MonoBehaviour
	{
		public event Action<float> PropertyChanged;

		public void NotifyChanged(float value)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(value);
			}
		}
	}
}
