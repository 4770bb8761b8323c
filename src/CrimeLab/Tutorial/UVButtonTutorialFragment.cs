/*
 * When the step initializes, the BoxCollider on the resolved object is disabled.
 */
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class UVButtonTutorialFragment : InteractiveTutorialFragment
  {
    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_resolvedGameObject.GetComponent<BoxCollider>().enabled = false;
      return true;
    }
  }
}
