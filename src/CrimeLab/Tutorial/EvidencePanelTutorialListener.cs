/*
 * Shows the configured messages when the first evidence panel is created after the factory
 * identity resolves. The handler removes itself on its first call, so later panels do not start
 * the tutorial again through this subscription, and the coroutine also exits early when m_hasShown
 * is already set. Unlike the other listeners here, it calls neither TutorialStarted nor
 * TutorialEnded.
 */
using CrimeLab.Investigation.EvidencePanel;
using Belviro.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class EvidencePanelTutorialListener : TutorialListener
  {
    [SerializeField]
    private RuntimeIdentity m_evidenceInspectorFactor;
    [SerializeField]
    private List<TutorialSystem.MessageAtLocation> m_tutorialMessages = new List<TutorialSystem.MessageAtLocation>();

    private void Start()
    {
      TutorialSystem t = this.GetComponent<TutorialSystem>();
      this.m_evidenceInspectorFactor.WhenResolved(go =>
      {
        EvidenceInfoListener factory = go.GetComponent<EvidenceInfoListener>();
        // Declared as null first so that the lambda can refer to itself when it removes its own
        // subscription.
        Action<EvidencePanel> ShowTheTutorial = null;
        ShowTheTutorial = cm =>
        {
          this.StartCoroutine(this.ShowTutorial(cm, t));
          factory.PanelCreated -= ShowTheTutorial;
        };
        factory.PanelCreated += ShowTheTutorial;
      });
    }

    private IEnumerator ShowTutorial(EvidencePanel cm, TutorialSystem sys)
    {
      if (this.m_hasShown)
        yield break;
      IEnumerable<TutorialSystem.MessageAtLocation> messages = this.m_tutorialMessages;
      foreach (TutorialSystem.MessageAtLocation message in messages)
      {
        while (!message.m_location.IsResolved)
          yield return null;
        Vector3 pos = sys.Camera.WorldToViewportPoint(message.m_location.CurrentClaimant.transform.position);
        bool done = false;
        sys.ShowMessage(message.m_message, new Vector2(pos.x, pos.y), () => done = true);
        while (!done)
          yield return null;
      }
      this.m_hasShown = true;
    }
  }
}
