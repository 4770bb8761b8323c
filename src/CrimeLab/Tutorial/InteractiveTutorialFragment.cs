/*
 * Base class for one step of an interactive tutorial. Setup waits for the optional affected
 * object, hooks an optional dismiss reaction to Complete, and then either executes at once or
 * waits for a display reaction's moment. Execute calls the virtual Init, which subclasses extend
 * to apply their effect, and marks the step as executed. Complete marks the step done and raises
 * Completed. The done flag is saved with the scene capture, and when InitOnStart is set, an
 * unfinished step sets itself up after each scene load.
 */
using Belviro.Core;
using Belviro.SceneCapture;
using System;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class InteractiveTutorialFragment : MonoBehaviour, IObjectCapture
  {
    [SerializeField]
    protected RuntimeIdentity m_affectedObject;
    protected GameObject m_resolvedGameObject;
    public Action Completed;
    [SerializeField]
    private RuntimeIdentity m_overrideDisplayReaction;
    [SerializeField]
    private Reaction.Moment m_displayMoment;
    [SerializeField]
    private RuntimeIdentity m_overrideDismissReaction;
    [SerializeField]
    private Reaction.Moment m_dismissMoment;
    private Reaction m_startReaction;
    private bool m_alreadyExecuted;
    protected bool m_completed;
    [SerializeField]
    private bool InitOnStart;

    public bool HasDisplayOverride
    {
      get
      {
        return this.m_overrideDisplayReaction != null;
      }
    }

    public bool HasDismissOverride
    {
      get
      {
        return this.m_overrideDismissReaction != null;
      }
    }

    private void Start()
    {
      SceneCapture.SceneLoaded += new Action(this.AfterLoad);
      // Removes the scene-load handler when this object is destroyed, so the static event stops
      // calling into this component.
      ComponentEvents.Get(this.gameObject).Destroyed += () => SceneCapture.SceneLoaded -= new Action(this.AfterLoad);
    }

    private void AfterLoad()
    {
      if (!this.InitOnStart || this.m_completed)
        return;
      this.Setup();
    }

    public void Setup()
    {
      // Setup has no effect after Execute has run or once the step is complete, so repeated calls
      // from the tutorial and from AfterLoad change nothing.
      if (this.m_alreadyExecuted || this.m_completed)
        return;
      if (this.m_affectedObject != null)
      {
        // Subclasses read m_resolvedGameObject in Init, so execution waits here until the affected
        // object resolves. Without an affected object, m_resolvedGameObject stays null.
        this.m_affectedObject.WhenResolved(go =>
        {
          this.m_resolvedGameObject = go;
          RuntimeIdentity.WhenResolved(this.m_overrideDismissReaction, react =>
          {
            Reaction component = react.GetComponent<Reaction>();
            component.AttachListener(this.m_dismissMoment, new Action(this.Complete));
          });
          if (this.m_overrideDisplayReaction != null)
            RuntimeIdentity.WhenResolved(this.m_overrideDisplayReaction, react =>
            {
              Reaction component = react.GetComponent<Reaction>();
              component.AttachListener(this.m_displayMoment, new Action(this.Execute));
            });
          else
            this.Execute();
        });
      }
      else
      {
        RuntimeIdentity.WhenResolved(this.m_overrideDismissReaction, react =>
        {
          Reaction component = react.GetComponent<Reaction>();
          component.AttachListener(this.m_dismissMoment, new Action(this.Complete));
        });
        if (this.m_overrideDisplayReaction != null)
          RuntimeIdentity.WhenResolved(this.m_overrideDisplayReaction, react =>
          {
            Reaction component = react.GetComponent<Reaction>();
            component.AttachListener(this.m_displayMoment, new Action(this.Execute));
          });
        else
          this.Execute();
      }
    }

    private void Execute()
    {
      this.Init();
      this.m_alreadyExecuted = true;
    }

    protected virtual bool Init()
    {
      // Returns false once the step has executed, and subclasses check this first and then skip
      // their effect.
      if (this.m_alreadyExecuted)
        return false;
      return true;
    }

    public virtual void Complete()
    {
      this.m_completed = true;
      if (this.Completed == null)
        return;
      this.Completed();
    }

    public void OnCaptureLoad(CaptureReader loader, int version)
    {
      if (version != 1)
        return;
      this.m_completed = loader.LoadNative<bool>("HasExecuted");
    }

    public int OnCaptureSave(CaptureWriter saver)
    {
      saver.SaveNative<bool>("HasExecuted", this.m_completed);
      return 1;
    }
  }
}
