/*
 * Shows the configured messages the first time the inventory opens with at least one item.
 * DontClose is set while the messages run. Afterwards the flag is cleared and a close is requested
 * with a 0.5 argument, and only then is TutorialEnded called.
 */
using Belviro.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class InventoryTutorialListener : TutorialListener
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
        InventoryStateListener factory = go.GetComponent<InventoryStateListener>();
        factory.Opened += manager =>
        {
          // An inventory with a count of zero or below does not start the tutorial, so the
          // tutorial waits for a later opening that has items.
          if (manager.InventoryCount <= 0)
            return;
          this.StartCoroutine(this.ShowTutorial(t, factory));
        };
      });
    }

    private IEnumerator ShowTutorial(TutorialSystem sys, InventoryStateListener listener)
    {
      if (this.m_hasShown)
        yield break;
      this.TutorialStarted();
      // Set before the first message and cleared only after the last one has been dismissed.
      listener.DontClose = true;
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
      listener.DontClose = false;
      listener.RequestClose(0.5f);
      this.TutorialEnded();
    }
  }
}
