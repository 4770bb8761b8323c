/*
 * Runs a group of tutorial fragments found among this object's children and tracks whether the
 * group is finished, saving that flag with the scene capture. StartFragments either sets the
 * fragments up at once or waits for an optional start reaction to reach its moment. InitFragments
 * then calls Setup on each fragment and hooks the completion reaction to StopFragments.
 * StopFragments completes the fragments that have no dismiss override of their own and raises
 * AllFragmentsComplete.
 */
using Belviro.Core;
using Belviro.SceneCapture;
using System;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class InteractiveTutorial : MonoBehaviour, IObjectCapture
  {
    private InteractiveTutorialFragment[] m_fragments;
    private bool m_completed;
    public Action AllFragmentsComplete;
    [SerializeField]
    private RuntimeIdentity m_completeReaction;
    [SerializeField]
    private Reaction.Moment m_completeMoment;
    [SerializeField]
    private RuntimeIdentity m_overrideStartReaction;
    [SerializeField]
    private Reaction.Moment m_startMoment;
    private bool m_alreadyExecuted;

    private void Start()
    {
    }

    /// <summary>
    /// Reading this property while the group is complete also raises AllFragmentsComplete, so every
    /// such read notifies the listeners again.
    /// </summary>
    public bool Completed
    {
      get
      {
        if (this.m_completed)
        {
          if (this.AllFragmentsComplete != null)
            this.AllFragmentsComplete();
          return true;
        }
        return false;
      }
    }

    private void InitFragments()
    {
      this.m_fragments = this.gameObject.GetComponentsInChildren<InteractiveTutorialFragment>();
      RuntimeIdentity.WhenResolved(this.m_completeReaction, go =>
      {
        Reaction component = go.GetComponent<Reaction>();
        Reaction.AttachListener(component, this.m_completeMoment, new Action(this.StopFragments));
      });
      foreach (InteractiveTutorialFragment fragment in this.m_fragments)
      {
        fragment.Setup();
      }
      this.m_alreadyExecuted = true;
    }

    public void StartFragments()
    {
      // A group already completed, for example one restored from a capture, returns here. Because
      // reading Completed raises AllFragmentsComplete, an owning set that subscribed first can
      // still advance past it.
      if (this.m_alreadyExecuted || this.Completed)
        return;
      if (this.m_overrideStartReaction != null)
        RuntimeIdentity.WhenResolved(this.m_overrideStartReaction, go =>
        {
          Reaction component = go.GetComponent<Reaction>();
          component.AttachListener(this.m_startMoment, new Action(this.InitFragments));
        });
      else
        this.InitFragments();
    }

    public void StopFragments()
    {
      if (this.m_completed)
        return;
      foreach (InteractiveTutorialFragment fragment in this.m_fragments)
      {
        if (!fragment.HasDismissOverride)
          fragment.Complete();
      }
      if (this.AllFragmentsComplete != null)
        this.AllFragmentsComplete();
      this.m_completed = true;
    }

    public void OnCaptureLoad(CaptureReader loader, int version)
    {
      if (version != 1)
        return;
      this.m_completed = loader.LoadNative<bool>("Complete");
    }

    public int OnCaptureSave(CaptureWriter saver)
    {
      saver.SaveNative<bool>("Complete", this.m_completed);
      return 1;
    }
  }
}
