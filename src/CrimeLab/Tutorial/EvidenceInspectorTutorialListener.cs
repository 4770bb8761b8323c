/*
 * Plays the configured messages once, when an evidence inspector is created after the factory
 * identity resolves. The coroutine marks the inspector as overridden by the tutorial, shows each
 * message at its location's viewport position and waits for it to be dismissed, then clears the
 * override.
 */
using CrimeLab.Investigation;
using Belviro.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class EvidenceInspectorTutorialListener : TutorialListener
  {
    [SerializeField]
    private RuntimeIdentity m_evidenceInspectorFactor;
    [SerializeField]
    private List<TutorialSystem.MessageAtLocation> m_tutorialMessages = new List<TutorialSystem.MessageAtLocation>();

    private void Start()
    {
      TutorialSystem t = this.GetComponent<TutorialSystem>();
      this.m_evidenceInspectorFactor.WhenResolved(go => go.GetComponent<EvidenceInspectorStateListener>().InspectorCreated += cm => this.StartCoroutine(this.ShowTutorial(cm, t)));
    }

    private IEnumerator ShowTutorial(EvidenceInspectorUI cm, TutorialSystem sys)
    {
      if (this.m_hasShown)
        yield break;
      // The override stays set for the whole message run and is cleared only after the last
      // message is dismissed.
      cm.TutorialIsOverriding = true;
      this.TutorialStarted();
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
      this.TutorialEnded();
      cm.TutorialIsOverriding = false;
      if (messages == this.m_tutorialMessages)
        this.m_hasShown = true;
    }
  }
}
