/*
 * Saves the current scene capture when fired and completes in the same step.
 */
using UnityEngine;
using System.Collections.Generic;
using Belviro.SceneCapture;
using System.Collections;

namespace CrimeLab
{
    public class SaveCaptureReaction : Reaction
    {

        protected override IEnumerator _React()
        {
            SceneCapture.SaveScene();
            yield break;
        }
    }
}
