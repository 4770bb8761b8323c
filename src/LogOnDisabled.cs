/*
 * Debug component that logs a warning, with itself as context, when it is enabled, disabled or
 * destroyed.
 */
using UnityEngine;
using Belviro;

public class LogOnDisabled : MonoBehaviour
{
	void OnEnable()
	{
		Logging.LogWarning("LogOnDisabled: OnEnable", this);
	}

	void OnDisable()
	{
		Logging.LogWarning("LogOnDisabled: OnDisable", this);
	}

	void OnDestroy()
	{
		Logging.LogWarning("LogOnDisabled: OnDestroy", this);
	}
}
