using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Runs its reactions together (those listed, and those on its direct children) and completes when they all have.
	/// </summary>
	public class CompoundReaction : Reaction
	{
		[SerializeField]
		private List<Reaction> m_reactions;

		protected override IEnumerator _React()
		{
			var children = GetComponentsInChildren<Reaction>().Where(child => child.transform.parent == transform);
			var running = m_reactions.Union(children).Where(reaction => reaction != null)
				.Select(reaction => StartCoroutine(reaction.React())).ToList();

			foreach (var coroutine in running)
			{
				yield return coroutine;
			}
		}
	}
}
