using Belviro.Core;
using System;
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
      if ((UnityEngine.Object) this.m_tutorialParent != (UnityEngine.Object) null)
        this.m_tutorialParent.WhenResolved((Action<GameObject>) (go =>
        {
          this.m_parent = go.transform;
          this.m_symbol = UnityEngine.Object.Instantiate((UnityEngine.Object) this.m_tutorialPrefab) as GameObject;
          this.m_symbol.transform.parent = this.m_parent;
          this.m_symbol.transform.localRotation = Quaternion.identity;
          this.m_symbol.transform.localPosition = Vector3.zero;
          this.m_symbol.transform.localScale = Vector3.one;
        }));
      return true;
    }

    public override void Complete()
    {
      base.Complete();
      UnityEngine.Object.Destroy((UnityEngine.Object) this.m_symbol);
    }
  }
}
