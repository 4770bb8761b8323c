/*
 * Runs a list of tutorials one after another and keeps the current index in the scene capture.
 * After each scene load it either resumes at the saved index or waits for the start reaction's
 * Started event. StartSet subscribes to the current tutorial's completion, which advances the
 * index and calls StartSet again until the index passes the last tutorial.
 */
using Belviro.Core;
using Belviro.SceneCapture;
using System;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class InteractiveTutorialSet : MonoBehaviour, IObjectCapture
  {
    [SerializeField]
    private RuntimeIdentity m_startWhen;
    [SerializeField]
    private InteractiveTutorial[] m_tutorials;
    private int m_currentTutorial;
    private Reaction m_start;

    public event Action SetComplete;

    private void Start()
    {
      SceneCapture.SceneLoaded += new Action(this.SceneLoad);
    }

    private void OnDestroy()
    {
      SceneCapture.SceneLoaded -= new Action(this.SceneLoad);
    }

    private void SceneLoad()
    {
      // A saved index above zero, for example 2 of 3, resumes directly at the third tutorial
      // without waiting for the start reaction.
      if (this.m_currentTutorial > 0)
        this.StartSet();
      else
        this.m_startWhen.WhenResolved(go =>
        {
          this.m_start = go.GetComponent<Reaction>();
          this.m_start.Started += new Action(this.StartSet);
        });
    }

    public void StartSet()
    {
      // Past the end of the list nothing starts. The start handler is removed in both branches, so
      // Started begins the set only once.
      if (this.m_currentTutorial >= this.m_tutorials.Length)
      {
        if (this.m_start != null)
          this.m_start.Started -= new Action(this.StartSet);
      }
      else
      {
        if (this.m_start != null)
          this.m_start.Started -= new Action(this.StartSet);
        this.m_tutorials[this.m_currentTutorial].AllFragmentsComplete += () =>
        {
          ++this.m_currentTutorial;
          this.StartSet();
        };
        this.m_tutorials[this.m_currentTutorial].StartFragments();
      }
    }

    public void OnCaptureLoad(CaptureReader loader, int version)
    {
      if (version != 1)
        return;
      this.m_currentTutorial = loader.LoadNative<int>("CurrentTutorial");
    }

    public int OnCaptureSave(CaptureWriter saver)
    {
      saver.Save<int>("CurrentTutorial", ref this.m_currentTutorial);
      return 1;
    }
  }
}
