/*
 * Drives scene changes between game areas. Start launches a coroutine that finds the active area
 * by matching the loaded level's name against m_gameAreas. It then waits until ExitScreen or
 * Restart queues a next area, switches to the scene named by that area, and loops. ExitScreen uses
 * the override when one is given, or else the active area's NextArea.
 */
using System.Collections;
using System.Linq;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab
{
	public class GameAreaManager : SingletonBehaviour
	{
		private GameArea m_activeArea;
		private GameArea m_nextArea;

		[SerializeField]
		private GameArea[] m_gameAreas = new GameArea[0];

		#region Init

		void Start()
		{
			StartCoroutine(ProcessSceneChangesCoroutine());
		}

		#endregion

		public static void Exit(GameArea screenOverride)
		{
			SingletonManager.Get<GameAreaManager>().ExitScreen(screenOverride);
		}

		public void ExitScreen(GameArea screenOverride)
		{
			var nextArea = screenOverride;

			if(nextArea == null)
			{
				if(m_activeArea == null)
				{
					Belviro.Logging.LogError("GameAreaManager : ExitScreen: m_activeArea == null", this);
				}
				else
					nextArea = m_activeArea.NextArea;
			}

			if(nextArea != null)
				m_nextArea = nextArea;
			else
				Belviro.Logging.LogError("GameAreaManager : ExitScreen: nextArea == null");
		}

		public void Restart()
		{
			m_nextArea = m_activeArea;
		}

		private IEnumerator ProcessSceneChangesCoroutine()
		{
			//wait a frame so no Awakes run at app start
			yield return null;

			while (true)
			{
				m_activeArea = GetCurrentArea();
            
				// Polls once per frame. If the current scene matched no listed area, the lookup is
				// retried on each frame.
				while(m_nextArea == null)
				{
					if(m_activeArea == null)
						m_activeArea = GetCurrentArea();
					
					yield return null;
				}

				m_activeArea = m_nextArea;
				// m_nextArea is cleared before the switch. A request made while the switch runs is
				// therefore kept and handled on the next pass of the loop.
				m_nextArea = null;

				if(m_activeArea != null)
				{
					Belviro.Logging.Log("GameAreaManager : SwitchTo : " + m_activeArea.Name);
					yield return SceneSwitcher.SwitchTo(m_activeArea.Name);
				}
			}
		}

		private GameArea GetCurrentArea()
		{
			var level = Application.loadedLevelName;
			// Also assigns the field directly. An unmatched name yields null and logs an error.
			m_activeArea = m_gameAreas.FirstOrDefault(i => i.Name == level);
        
			if(m_activeArea == null)
				Belviro.Logging.LogError("GameAreaManager : Unknown game area! : " + level);


			return m_activeArea;
		}
	}
}
