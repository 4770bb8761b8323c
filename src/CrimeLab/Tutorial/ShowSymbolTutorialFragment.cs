/*
 * Fragment that, once the parent identity resolves, spawns the symbol prefab under that parent
 * with an identity local transform, and destroys the symbol on completion.
 */
using Belviro.Core;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class ShowSymbolTutorialFragment : InteractiveTutorialFragment
  {
    [SerializeField]
    protected GameObject m_tutorialPrefab;
    [SerializeField]
    protected RuntimeIdentity m_tutorialParent;
    private Transform m_parent;
    private GameObject m_symbol;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      // With no parent identity nothing is spawned, and m_symbol stays null when Complete runs.
      if (this.m_tutorialParent != null)
        this.m_tutorialParent.WhenResolved(go =>
        {
          this.m_parent = go.transform;
          // Reset to the parent's origin with no rotation and unit scale, so the symbol sits
          // exactly on the parent.
          this.m_symbol = UnityEngine.Object.Instantiate(this.m_tutorialPrefab) as GameObject;
          this.m_symbol.transform.parent = this.m_parent;
          this.m_symbol.transform.localRotation = Quaternion.identity;
          this.m_symbol.transform.localPosition = Vector3.zero;
          this.m_symbol.transform.localScale = Vector3.one;
        });
      return true;
    }

    public override void Complete()
    {
      base.Complete();
      UnityEngine.Object.Destroy(this.m_symbol);
    }
  }
}
