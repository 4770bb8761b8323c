/*
 * Iterator helpers: MakeDisposable runs an iterator to its first yield and returns it as an
 * IDisposable, and Dispose disposes an enumerator when it can, reporting whether it did.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab
{
    public static class DisposableExtensions
    {
		public static IDisposable MakeDisposable<T>(this IEnumerator<T> dispoable)
		{
			dispoable.MoveNext();
			return dispoable;
		}

	    public static bool Dispose(this IEnumerator enumerator)
	    {
		    var disposable = enumerator as IDisposable;
		    
			if (disposable != null) 
			{
				disposable.Dispose(); 
				return true;
			}
			return false;
	    }
	}
}
