/*
 * Holds scene-wide manager references behind the static GameGlobals. Awake keeps the first
 * instance and destroys later duplicates' GameObjects, while OnDestroy raises Destroyed and clears
 * GameGlobals only if it still points here.
 */
using System;
using UnityEngine;
using Belviro;
using CrimeLab.Investigation;

namespace CrimeLab
{
	public class GameSpecificGlobals : MonoBehaviour
	{
		public event Action Destroyed;

		public _3DObjectManager m_3dguiManager;
		public InventoryManager m_inventoryManager;
		public InGameUI m_ingameUI;
		public NavigationManager m_navigationManager;
		public CameraManager m_cameraManager;
		public EvidenceInspector m_evidenceInspector;

		public static GameSpecificGlobals GameGlobals;

		void Awake()
		{
			if(GameGlobals != null && GameGlobals != this)
			{
				Destroy(this.gameObject);
				return;
			}

			GameGlobals = this;
		}

		void OnDestroy()
		{
			if (Destroyed != null)
			{
				Destroyed();
			}
			// Dropping subscribers after the raise means each handler fires once and this object
			// stops referencing it.
			Destroyed = null;
			if (GameGlobals == this)
			{
				GameGlobals = null;
			}
		}
	}
}
