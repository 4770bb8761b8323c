/*
 * Sets the shared ScannableArea.scanDelay to zero while this tutorial step runs. On Complete it
 * puts back the value saved at Init.
 */
namespace CrimeLab.Tutorial
{
  public class DisableScanningDelayTutorialFragment : InteractiveTutorialFragment
  {
    private float m_previousDelay;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_previousDelay = ScannableArea.scanDelay;
      ScannableArea.scanDelay = 0.0f;
      return true;
    }

    public override void Complete()
    {
      ScannableArea.scanDelay = this.m_previousDelay;
      base.Complete();
    }
  }
}
