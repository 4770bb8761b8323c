/*
 * Camera stage that, before each render, takes the material's _InputTex as its source and asks the
 * manager to run the effects that belong to it.
 */
using UnityEngine;

namespace CrimeLab
{
    public class PostProcessCompositor : PostProcessStage
    {
        void OnPreRender()
        {
            Source = (RenderTexture)PostProcessor.Material.GetTexture("_InputTex");

            PostProcessor.OnStageUpdated(this);
        }
    }
}
