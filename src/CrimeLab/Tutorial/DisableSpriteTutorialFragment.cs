/*
 * During this step, the resolved object's UISprite is dimmed to half alpha and its collider is
 * disabled. Complete restores both.
 */
namespace CrimeLab.Tutorial
{
  public class DisableSpriteTutorialFragment : InteractiveTutorialFragment
  {
    private UISprite m_sprite;
    private float m_originalAlpha;
    private bool m_originalColliderState;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_sprite = this.m_resolvedGameObject.GetComponent<UISprite>();
      // The prior values are saved before they change, so that Complete writes back whatever the
      // sprite had and does not assume full opacity.
      this.m_originalAlpha = this.m_sprite.alpha;
      this.m_originalColliderState = this.m_sprite.collider.enabled;
      this.m_sprite.alpha = 0.5f;
      this.m_sprite.collider.enabled = false;
      return true;
    }

    public override void Complete()
    {
      this.m_sprite.alpha = this.m_originalAlpha;
      this.m_sprite.collider.enabled = this.m_originalColliderState;
      base.Complete();
    }
  }
}
