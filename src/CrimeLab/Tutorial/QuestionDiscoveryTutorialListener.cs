/*
 * Shows the configured messages once, when a discovery toast is created for a question for the
 * clue matcher. Toasts without that question are ignored.
 */
using CrimeLab.Investigation.ClueMatcher;
using Belviro.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class QuestionDiscoveryTutorialListener : TutorialListener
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
        ClueDiscoveryToastListener component = go.GetComponent<ClueDiscoveryToastListener>();
        component.MultiToastCreated += mt =>
        {
          if (!mt.QuestionForClueMatcher)
            return;
          this.StartCoroutine(this.ShowTutorial(t));
        };
      });
    }

    private IEnumerator ShowTutorial(TutorialSystem sys)
    {
      if (this.m_hasShown)
        yield break;
      this.TutorialStarted();
      IEnumerable<TutorialSystem.MessageAtLocation> messages = this.m_tutorialMessages;
      // Unlike the other listeners, this one sets the shown flag before the first message, so a
      // second qualifying toast during the run exits early instead of starting another run.
      this.m_hasShown = true;
      foreach (TutorialSystem.MessageAtLocation message in messages)
      {
        // Waits until the location has a claimant, then converts its world position to viewport
        // coordinates for the message.
        while (!message.m_location.IsResolved)
          yield return null;
        Vector3 pos = sys.Camera.WorldToViewportPoint(message.m_location.CurrentClaimant.transform.position);
        bool done = false;
        sys.ShowMessage(message.m_message, new Vector2(pos.x, pos.y), () => done = true);
        while (!done)
          yield return null;
      }
      this.TutorialEnded();
    }
  }
}
