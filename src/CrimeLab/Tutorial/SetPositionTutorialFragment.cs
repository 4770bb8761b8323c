/*
 * Fragment that moves the affected object to the local position of a target object during the step
 * and puts it back on completion.
 */
using Belviro.Core;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class SetPositionTutorialFragment : InteractiveTutorialFragment
  {
    [SerializeField]
    private RuntimeIdentity m_position;
    private Vector3 m_resolvedPosition;
    private Vector3 m_previousPosition;
    private bool m_moved;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_position.WhenResolved(go =>
      {
        // If the step completed before the target resolved, nothing moves, and m_moved stays false
        // so that Complete does not restore a position.
        if (this.m_completed)
          return;
        this.m_moved = true;
        this.m_resolvedPosition = go.transform.localPosition;
        this.m_previousPosition = this.m_resolvedGameObject.transform.localPosition;
        this.m_resolvedGameObject.transform.localPosition = this.m_resolvedPosition;
      });
      return true;
    }

    public override void Complete()
    {
      if (this.m_moved)
        this.m_resolvedGameObject.transform.localPosition = this.m_previousPosition;
      base.Complete();
    }
  }
}
