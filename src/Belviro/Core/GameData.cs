using System.Collections.Generic;
using Belviro.SceneCapture;

namespace Belviro.Core
{
	/// <summary>
	/// What one save slot holds: the scenes completed and the captured state of each scene.
	/// </summary>
	public class GameData
	{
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
