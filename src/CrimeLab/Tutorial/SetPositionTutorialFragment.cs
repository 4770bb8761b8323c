using Belviro.Core;
using System;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class SetPositionTutorialFragment : InteractiveTutorialFragment
  {
    [SerializeField]
    private RuntimeIdentity m_position;
    private Vector3 m_resolvedPosition;
    private Vector3 m_previousPosition;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_position.WhenResolved((Action<GameObject>) (go =>
      {
        this.m_resolvedPosition = go.transform.localPosition;
        this.m_previousPosition = this.m_resolvedGameObject.transform.localPosition;
        this.m_resolvedGameObject.transform.localPosition = this.m_resolvedPosition;
      }));
      return true;
    }

    public override void Complete()
    {
      this.m_resolvedGameObject.transform.localPosition = this.m_previousPosition;
      base.Complete();
    }
  }
}
