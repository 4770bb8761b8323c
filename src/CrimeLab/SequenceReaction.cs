/*
 * Runs reactions one after another as a single coroutine, passing on every value each one yields,
 * with scene capture delayed for the whole run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belviro.SceneCapture;

namespace CrimeLab
{   
	public class SequenceReaction : Reaction
	{
		
		[SerializeField]
		protected Reaction[] m_reactionSequence = new Reaction[0];
		
		public static IEnumerator Sequence( IEnumerable<Reaction> reactions )
		{
			return Sequence( reactions.GetEnumerator() );
		}
		
		public static IEnumerator Sequence( IEnumerator<Reaction> reactions )
		{
            // The delay scope ends when the sequence finishes or its enumerator is disposed.
            using (SceneCapture.Delay())
            {
                while (reactions.MoveNext())
                {
                    // Null entries are skipped. Each non-null reaction's enumerator is drained
                    // fully before the next starts, and is disposed if it supports that.
                    if (reactions.Current != null)
                    {
                        var it = reactions.Current.React();

                        using (it as System.IDisposable)
                        {
                            while (it.MoveNext())
                            {
                                yield return it.Current;
                            }
                        }
                    }
                }
            }
		}

		protected override IEnumerator _React()
		{
			return Sequence(m_reactionSequence);
		}
	}
}
