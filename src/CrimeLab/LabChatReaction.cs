using UnityEngine;
using System;
using System.Collections;
using Belviro;
using System.Collections.Generic;

namespace CrimeLab
{
    public class LabChatReaction : Reaction
    {
        #region Fields

        [SerializeField] GameObject           m_InstantiateLocation;
        [SerializeField] LabChatExchangeView  m_MessageExchangeView;
        [SerializeField] LabChatExchange      m_MessageExchange;
        [SerializeField] CrimeLab.Investigation.DeviceInfoPanelData m_deviceInfoPanelData;
        [SerializeField] bool                 m_BlurScene = true;



        bool m_actuallyComplete = false;
        #endregion Fields

        public static event Action<LabChatReaction> Started;
        #region Methods

        protected override IEnumerator _React()
        {
            if(Started != null)
            {
                Started(this);
            }

            //               disable navigation
            //               |                blur scene
            //               |                |                 we don't want the closest UI to react to blackberry
            using(GameSpecificGlobals.GameGlobals.m_navigationManager.RequestDisable())
            using (m_BlurScene ? SceneFadeDirector.Request() : null)
            using(BackButton.PushHandler(() => {}))
            {
                var i = DoLabChat();
                while (i.MoveNext()) yield return i.Current;
                i = DoDeviceInfo();
                while (i.MoveNext()) yield return i.Current;
            }

            m_actuallyComplete = true;
        }

        IEnumerator DoLabChat()
        {
            // No exhcnage, no chat
            if (m_MessageExchange == null)
            {
                yield break;
            }

            // Get relationship between location and chat, this will give instantiate cycles if
            // we want to observe the event.
            var broadcaster = m_InstantiateLocation.GetComponent<LabChatEventNotifier>();
            broadcaster.FireOpenReactions();

            // Instantiate our view
            var view = Instantiate(m_MessageExchangeView) as LabChatExchangeView;
            view.Initialise(m_InstantiateLocation);

            // Get this mother.
            foreach (var action in view.Execute(m_MessageExchange))
            {
                yield return action;
            }

            // Clean us up, and trigger any cleanup.
            Destroy(view.gameObject);
            broadcaster.FireCloseReactions();
        }

        IEnumerator DoDeviceInfo()
        {
            // only do this stuff if the device info panel data is set...
            if (m_deviceInfoPanelData == null)
            {
                yield break;
            }

            var i = Investigation.DeviceInfoPanelData.Show(m_deviceInfoPanelData);
            while (i.MoveNext()) yield return i.Current;
        }

        #endregion Methods
    }
}
