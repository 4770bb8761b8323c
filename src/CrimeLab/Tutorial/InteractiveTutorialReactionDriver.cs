/*
 * Fires the assigned reaction when the tutorial raises AllFragmentsComplete, then unsubscribes so
 * that later raises, such as repeated reads of Completed, do not fire it again.
 */
using System;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class InteractiveTutorialReactionDriver : MonoBehaviour
  {
    [SerializeField]
    private InteractiveTutorial m_tutorial;
    [SerializeField]
    private Reaction m_completed;

    private void Start()
    {
      this.m_tutorial.AllFragmentsComplete += new Action(this.Complete);
    }

    private void Complete()
    {
      ReactionDriver.Fire(this.m_completed, this);
      this.m_tutorial.AllFragmentsComplete -= new Action(this.Complete);
    }
  }
}
