/*
 * Fragment that, once executed, resolves its camera point and keeps that point's
 * CameraPointBehaviour; it changes nothing else itself.
 */
using Belviro.Core;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class MoveForwardTutorialFragment : InteractiveTutorialFragment
  {
    [SerializeField]
    private RuntimeIdentity m_cameraPoint;
    private CameraPointBehaviour m_cameraPointBeh;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_cameraPoint.WhenResolved(go => this.m_cameraPointBeh = go.GetComponent<CameraPointBehaviour>());
      return true;
    }
  }
}
