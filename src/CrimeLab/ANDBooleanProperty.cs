/*
 * Combines the child boolean properties with logical AND, so with no children the value stays
 * true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab {
	public class ANDBooleanProperty : CompositeBooleanProperty {
		protected override bool Recompute(IEnumerable<BooleanPropertyBase> children) {
			bool result = true;
			foreach (var c in children) {
				result &= c.Value;
			}
			
			return result;
		}
	}
}
