/*
 * Coroutine helpers that wait for an Animation, or one named state of it, to finish playing, and
 * that step an AnimationCurve frame by frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab
{
    public static class AnimationExtensions
    {
	    public static IEnumerator AwaitFinish(this Animation animation)
	    {
			while (animation && animation.isPlaying)
				yield return null;
	    }
	    
	    public static IEnumerator AwaitFinish(this Animation animation, string name)
	    {
		    var state = animation[name];
		    // The loop yields once before its first check, then ends when the state is disabled or
		    // its time reaches its length.
		    do {
			    yield return null;
		    } while(state.enabled && state.time < state.length);
	    }
		
		public static IEnumerable<float> Evaluate(this AnimationCurve curve)
		{
			var value = 0f;
			
			if(curve != null && curve.length > 0)
			{
				var duration = curve[curve.length-1].time;
				
		    	// Steps t by each frame's deltaTime up to the last key's time, then yields the
		    	// exact end value; a null or empty curve yields only 0.
		    	for(var t=0f; t < duration; t += Time.deltaTime)
			    	yield return curve.Evaluate(t);
				
				value = curve.Evaluate(duration);
			}
			
			yield return value;
		}
	}
}
