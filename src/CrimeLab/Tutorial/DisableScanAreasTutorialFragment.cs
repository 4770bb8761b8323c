/*
 * Fragment that turns off every ScannableArea under the resolved target while its tutorial step
 * runs, and turns them back on when the step completes.
 */
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class DisableScanAreasTutorialFragment : InteractiveTutorialFragment
  {
    protected override bool Init()
    {
      if (!base.Init())
        return false;
      // Runs only when the base check passes, so a repeated Init leaves the areas alone.
      foreach (ScannableArea scannableArea in this.m_resolvedGameObject.GetComponentsInChildren<ScannableArea>())
        scannableArea.enabled = false;
      return true;
    }

    public override void Complete()
    {
      Debug.Log(this.gameObject.name);
      foreach (ScannableArea scannableArea in this.m_resolvedGameObject.GetComponentsInChildren<ScannableArea>())
        scannableArea.enabled = true;
      base.Complete();
    }
  }
}
