using System.Collections.Generic;
using Belviro.SceneCapture;

namespace Belviro.Core
{
	/// <summary>
	/// What one save slot holds: whether the game is new or completed, the scenes completed and the captured state of each scene.
	/// </summary>
	public class GameData
	{
		public bool m_isNew = true;
		public bool m_isCompleted;
		public List<string> m_completedScenes = new List<string>();
		public Dictionary<string, Dictionary<string, ObjectCapture>> m_sceneCaptures = new Dictionary<string, Dictionary<string, ObjectCapture>>();

		public void MarkSceneAsCompleted(string sceneName)
		{
			if (!m_completedScenes.Contains(sceneName))
			{
				m_completedScenes.Add(sceneName);
			}
		}
	}
}
