/*
 * Component that only exposes one MeshFilter field to the inspector.
 */
using UnityEngine;
using Belviro;

public class FireballGenerator : MonoBehaviour
{
	public MeshFilter filters;
}
