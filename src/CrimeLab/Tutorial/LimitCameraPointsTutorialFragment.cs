/*
 * Fragment that, once its camera point resolves, unlocks that point unless it is an evidence
 * inspection point. It also registers a navigation filter on the affected object's
 * NavigationManager that admits only that point. Complete removes the filter.
 */
using Belviro.Core;
using System;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class LimitCameraPointsTutorialFragment : InteractiveTutorialFragment
  {
    [SerializeField]
    private RuntimeIdentity m_cameraPoint;
    private CameraPointBehaviour m_cameraPointBeh;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_cameraPoint.WhenResolved(go =>
      {
        this.m_cameraPointBeh = go.GetComponent<CameraPointBehaviour>();
        if (this.m_cameraPointBeh && !(this.m_cameraPointBeh is EvidenceInspectionPointBehaviour))
          this.m_cameraPointBeh.Locked = false;
        this.m_resolvedGameObject.GetComponent<NavigationManager>().CanITransitionHere += new Func<CameraPointBehaviour, bool>(this.CanNavigate);
        Action<bool, CameraPointBehaviour> MovedForward = null;
        // This handler removes itself on the first transition, so it runs only once and does
        // nothing else.
        MovedForward = (b, c) =>
        {
          this.m_resolvedGameObject.GetComponent<NavigationManager>().OnTransition -= MovedForward;
        };
        this.m_resolvedGameObject.GetComponent<NavigationManager>().OnTransition += MovedForward;
      });
      return true;
    }

    public override void Complete()
    {
      base.Complete();
      // Reads m_resolvedGameObject, so the fragment needs an affected object.
      this.m_resolvedGameObject.GetComponent<NavigationManager>().CanITransitionHere -= new Func<CameraPointBehaviour, bool>(this.CanNavigate);
    }

    private bool CanNavigate(CameraPointBehaviour cmp)
    {
      return cmp == this.m_cameraPointBeh;
    }
  }
}
