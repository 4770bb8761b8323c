/*
 * Options screen that runs the shared screen setup, then creates its reset-game option under the
 * UI camera root.
 */
using UnityEngine;
using Belviro;
using Fabric;

namespace CrimeLab.FrontEnd
{
    public class MainOptionsScreen : MenuScreenLogic
    {
        [System.Serializable]
        class ResetGame : Options
        {

        };

        [SerializeField] ResetGame m_resetGame;

        protected override void Start()
        {
            base.Start();

            m_resetGame.Create(m_root, this);
        }
    }
}
