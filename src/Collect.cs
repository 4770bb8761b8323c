/*
 * Component with a ClaimRuntimeIdentity array field; Start and AddCaptureComponent are empty.
 */
using UnityEngine;

using Belviro.SceneCapture;
using Belviro.Core;

public class Collect : MonoBehaviour
{
	ClaimRuntimeIdentity[] m_reactions;

	void Start()
	{
	}

	public void AddCaptureComponent()
	{
	}
}
