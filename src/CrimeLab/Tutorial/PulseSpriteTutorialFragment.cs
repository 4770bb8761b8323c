/*
 * Fragment that activates a pulsing sprite object under the affected object during the step and
 * deactivates it on completion.
 */
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class PulseSpriteTutorialFragment : InteractiveTutorialFragment
  {
    private GameObject m_spritePulseGo;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      // Includes inactive children, so a sprite hidden at start is found. The first fragment in
      // the list, which may be on the affected object itself, supplies the object to toggle.
      InteractiveTutorialFragment[] componentsInChildren = this.m_resolvedGameObject.GetComponentsInChildren<InteractiveTutorialFragment>(true);
      this.m_spritePulseGo = componentsInChildren.Length <= 0 ? null : componentsInChildren[0].gameObject;
      if (this.m_spritePulseGo != null)
        this.m_spritePulseGo.SetActive(true);
      return true;
    }

    public override void Complete()
    {
      if (this.m_spritePulseGo != null)
        this.m_spritePulseGo.SetActive(false);
      base.Complete();
    }
  }
}
