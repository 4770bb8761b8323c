/*
 * Loads each configured prefab through the FabricManager when reacting. On destruction it queues
 * their unloading on the manager's FabricPrefabUnloader instead of unloading them at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using UnityEngine;

namespace CrimeLab
{
	public class FabricPrefabLoaderReaction : Reaction
	{
		[SerializeField]
		private HierarchyResourceBinding[] m_RequiredPrefabs = new HierarchyResourceBinding[0];

		protected override IEnumerator _React()
		{
			FabricManager fabricManager = FabricManager.Instance;
			if (fabricManager == null)
				yield break;
			foreach(HierarchyResourceBinding binding in m_RequiredPrefabs)
				fabricManager.LoadAsset(binding.ResourceName, binding.HierarchyLocation);
		}

		// Unload the prefabs on destruction.
		void OnDestroy()
		{
			FabricManager fabricManager = FabricManager.Instance;
			if (fabricManager == null)
				return;
			FabricPrefabUnloader unloader = fabricManager.GetComponent<FabricPrefabUnloader>();
			if (unloader)
			{
				HierarchyResourceBinding[] bindings = m_RequiredPrefabs;
				// The delegate captures local copies of the array and the manager, so it never
				// touches this destroyed component. Without an unloader, nothing is unloaded.
				unloader.UnloadActions += delegate()
				{
					foreach (HierarchyResourceBinding binding in bindings)
						fabricManager.UnloadAsset(binding.HierarchyName, false);
				};
			}
		}

		[Serializable]
		private struct HierarchyResourceBinding
		{
			public string PrefabName;
			public string ResourceLocation;
			public string HierarchyLocation;
			
			/// <summary>
			/// Loading uses the resource path and unloading uses the hierarchy name. For example,
			/// ResourceLocation "Audio", PrefabName "Rain" and HierarchyLocation "Env" give
			/// "Audio/Rain" and "Env_Rain".
			/// </summary>
			public string ResourceName
				{ get { return ResourceLocation + "/" + PrefabName; } }
			public string HierarchyName
				{ get { return HierarchyLocation + "_" + PrefabName; } }
		}
	}
}
