/*
 * Leaves the current scene when fired. It exits through the game area manager to the configured
 * area, or switches straight to a fixed scene when no manager is registered.
 */
using UnityEngine;
using Belviro;
using Belviro.Core;
using System.Collections;

namespace CrimeLab
{
    public class LoadSceneReaction : Reaction
    {
        [SerializeField]
        GameArea m_whereToGo;

        [SerializeField]
        bool m_completesAchievement;

        protected override IEnumerator _React()
        {
            var manager = SingletonManager.Get<GameAreaManager>();
            var store = SingletonManager.Get<GameDataStoreManager>();

            if (manager == null)
            {
                // if we aren't using the Unity GO model just switch to the scene
                SceneSwitcher.SwitchTo("LoadSystem");
                yield break;
            }

            // Marks the level being left, by its loaded name, as completed in the current save
            // slot before exiting.
            if (m_completesAchievement)
            {
                store.CurrentSlot.Data.MarkSceneAsCompleted(Application.loadedLevelName);
            }

            manager.ExitScreen(m_whereToGo);
        }
    }
}
