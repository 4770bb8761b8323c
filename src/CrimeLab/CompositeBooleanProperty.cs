using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A boolean property computed from others: those listed, and those on its direct children. It follows their changes.
	/// </summary>
	public abstract class CompositeBooleanProperty : BooleanPropertyBase
	{
		[SerializeField]
		private List<BooleanPropertyBase> m_children;

		protected abstract bool Recompute(IEnumerable<BooleanPropertyBase> children);

		private void Start()
		{
			var children = m_children.Union(GetComponentsInChildren<BooleanPropertyBase>()
				.Where(child => child.transform.parent == transform)).ToList();

			foreach (var child in children)
			{
				child.Changed += () => Value = Recompute(children);
			}
			SetValue(Recompute(children), false);
		}
	}
}
