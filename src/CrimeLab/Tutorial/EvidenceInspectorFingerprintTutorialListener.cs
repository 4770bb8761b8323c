/*
 * Shows a sequence of positioned tutorial messages the first time the player looks at a hand
 * inside an evidence inspector. Start waits for the factory identity, then subscribes to its
 * inspector created and destroyed events. Each created inspector gets its LookingAtHand event
 * hooked, and each destroyed one has it unhooked. The hand event starts a coroutine that shows
 * each message in turn at its location's viewport position, waiting for one to be dismissed before
 * the next.
 */
using CrimeLab.Investigation;
using Belviro.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class EvidenceInspectorFingerprintTutorialListener : TutorialListener
  {
    [SerializeField]
    private RuntimeIdentity m_evidenceInspectorFactor;
    private TutorialSystem m_tutorialSystem;
    [SerializeField]
    private List<TutorialSystem.MessageAtLocation> m_tutorialMessages = new List<TutorialSystem.MessageAtLocation>();

    private void Start()
    {
      this.m_tutorialSystem = this.GetComponent<TutorialSystem>();
      // The subscriptions are made only after the identity resolves, so inspectors created before
      // then are not watched.
      this.m_evidenceInspectorFactor.WhenResolved(go =>
      {
        EvidenceInspectorStateListener component = go.GetComponent<EvidenceInspectorStateListener>();
        component.InspectorCreated += new Action<EvidenceInspectorUI>(this.InspectorCreated);
        component.InspectorDestroyed += new Action<EvidenceInspectorUI>(this.InspectorDestroyed);
      });
    }

    private void LookingAtHandEvent(EvidenceInspectorUI ei)
    {
      this.StartCoroutine(this.ShowTutorial(ei, this.m_tutorialSystem));
    }

    private void InspectorCreated(EvidenceInspectorUI ei)
    {
      ei.LookingAtHand += new Action<EvidenceInspectorUI>(this.LookingAtHandEvent);
    }

    private void InspectorDestroyed(EvidenceInspectorUI ei)
    {
      ei.LookingAtHand -= new Action<EvidenceInspectorUI>(this.LookingAtHandEvent);
    }

    private IEnumerator ShowTutorial(EvidenceInspectorUI cm, TutorialSystem sys)
    {
      if (this.m_hasShown)
        yield break;
      this.TutorialStarted();
      IEnumerable<TutorialSystem.MessageAtLocation> messages = this.m_tutorialMessages;
      foreach (TutorialSystem.MessageAtLocation message in messages)
      {
        // Waits frame by frame until the location has a claimant, because the message position is
        // read from that object.
        while (!message.m_location.IsResolved)
          yield return null;
        Vector3 pos = sys.Camera.WorldToViewportPoint(message.m_location.CurrentClaimant.transform.position);
        bool done = false;
        sys.ShowMessage(message.m_message, new Vector2(pos.x, pos.y), () => done = true);
        while (!done)
          yield return null;
      }
      this.TutorialEnded();
      if (messages == this.m_tutorialMessages)
        this.m_hasShown = true;
    }
  }
}
