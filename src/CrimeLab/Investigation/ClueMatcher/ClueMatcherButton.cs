/*
 * Turns this object into a button that opens a clue matcher through the sibling
 * ClueMatcherFactory, and shows a counter and a glow after the counter is incremented. The button
 * hides itself while a clue matcher from that factory exists, reappears when it is destroyed, and
 * forwards each creation through ClueMatcherCreated.
 */
using UnityEngine;
using System;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcherButton : MonoBehaviour
	{
		public event Action<ClueMatcher> ClueMatcherCreated;

		[SerializeField]
		private UISprite m_sprite;

		[SerializeField]
		private UISprite m_glow;

		[SerializeField]
		private ClueMatcherButtonCounter m_counter;

		[SerializeField]
		private string m_closeSpriteName;
		
		[SerializeField]
		private string m_openSpriteName;

		private ClueMatcherFactory m_factory;
		private IDisposable m_screenBlur;

		public void Start()
		{
			m_factory = GetComponent<ClueMatcherFactory>();

			var investigation = FindObjectOfType<Investigation>();
			if(investigation == null)
			{
				throw new ApplicationException("You need a GameObject in the scene with an Investigation component");
			}
			
			SetupCounter (investigation);			
			SetupGlow();

			var	button = UIEventListener.Get(gameObject);
			button.onClick += (a) => MakeClueMatcher(investigation);

			// This handler covers every matcher this factory creates for any caller, not only
			// those opened by a click.
			m_factory.ClueMatcherCreated += cm =>
			{
                gameObject.SetActive(false);

                cm.Destroyed += () =>
                {
                    gameObject.SetActive(true);
                };

				if(ClueMatcherCreated!=null)
					ClueMatcherCreated(cm);
			};
		}
		
		private void SetupCounter(Investigation i) 
		{			
			m_counter.Setup (i);
			var counterGO = m_counter.gameObject;
			// The counter starts hidden and appears on its first increment.
			counterGO.SetActive (false);
			m_counter.Incremented += () => counterGO.SetActive (true);
			m_counter.Cleared += () => counterGO.SetActive (false);
		}
		
		private void SetupGlow()
		{				
			m_glow.gameObject.SetActive (false);
			// The counter and the glow subscribe to the same counter events, so they are shown and
			// hidden together.
			m_counter.Incremented += () =>
			{
				m_glow.gameObject.SetActive (true);
				m_glow.animation.Play();
			};
			m_counter.Cleared += () => 
			{
				m_glow.animation.Stop();				
				m_glow.gameObject.SetActive (false);
			};
		}
		
		public void MakeClueMatcher(Investigation i)
		{
			m_counter.Clear();
			// A null question is passed here, while the toast path passes the question the toast
			// reports.
			m_factory.MakeClueMatcher(i, null);
		}
	}
}
