/*
 * Declares an interaction type that adds no members to its base.
 */
using Belviro;
using UnityEngine;

namespace CrimeLab
{
	public class DragTransformInteraction : Interaction
	{
	}
}
