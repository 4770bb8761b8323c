/*
 * Blocks pinch navigation on the resolved object's NavigationManager during this step. Complete
 * sets CanPinch back to true rather than to a saved value.
 */
namespace CrimeLab.Tutorial
{
  public class StopPinchNavigationTutorialFragment : InteractiveTutorialFragment
  {
    private NavigationManager m_navManager;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_navManager = this.m_resolvedGameObject.GetComponent<NavigationManager>();
      this.m_navManager.CanPinch = false;
      return true;
    }

    public override void Complete()
    {
      this.m_navManager.CanPinch = true;
      base.Complete();
    }
  }
}
