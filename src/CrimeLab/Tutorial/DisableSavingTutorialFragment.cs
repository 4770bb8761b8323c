/*
 * Delays scene saving for the length of this tutorial step. Init takes a delay handle from
 * SceneCapture. Complete disposes the handle and then saves the scene. OnDestroy also disposes the
 * handle whenever one was taken.
 */
using Belviro.SceneCapture;
using System;
using UnityEngine;

namespace CrimeLab.Tutorial
{
  public class DisableSavingTutorialFragment : InteractiveTutorialFragment
  {
    private IDisposable m_saveTransaction;

    protected override bool Init()
    {
      if (!base.Init())
        return false;
      this.m_saveTransaction = SceneCapture.Delay();
      return true;
    }

    public override void Complete()
    {
      this.m_saveTransaction.Dispose();
      base.Complete();
      SceneCapture.SaveScene();
    }

    private void OnDestroy()
    {
      if (this.m_saveTransaction == null)
        return;
      this.m_saveTransaction.Dispose();
    }
  }
}
