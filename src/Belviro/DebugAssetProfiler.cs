/*
 * Measures loaded engine assets of six kinds in debug Engineering builds, tallying count and
 * runtime memory per kind and keeping a descending list of the 32 largest objects. TakeSample
 * samples, raises the high-watermark totals and, when the scene has changed, sends summary and
 * largest-asset telemetry. OnGUI shows the same figures, with buttons that resample on demand.
 * AssetMetrics and WorstMetrics are static arrays rewritten by every sample, so each sample
 * replaces the last and all instances share them. Nothing runs until CoroutineInitialise has set
 * IsReady and decided m_isEnabled.
 */
using UnityEngine;
using Belviro.Core;
using System.Collections;
using System.Collections.Generic;
using Belviro.Network.Analytics;
using System.Text;

namespace Belviro
{
	public class DebugAssetProfiler : SingletonBehaviour
	{
		/// <summary>
		/// One measurement row. In AssetMetrics it holds a kind's total Size in bytes and its
		/// object Count; in WorstMetrics it holds one object's name, kind and Size, and a null Type
		/// marks an empty slot.
		/// </summary>
		private struct AssetMetric
		{
			public System.Type Type;
			public string Name;
			public int Size;
			public int Count;
		}

		/// <summary>
		/// Kinds measured by Sample; the Size and Count of each entry are overwritten in place
		/// through a ref on every sample.
		/// </summary>
		private static readonly AssetMetric[] AssetMetrics = new AssetMetric[]
		{
			new AssetMetric() { Name = "Texture", Type = typeof(Texture) },
			new AssetMetric() { Name = "Sound", Type = typeof(AudioClip) },
			new AssetMetric() { Name = "Material", Type = typeof(Material) },
			new AssetMetric() { Name = "Animation", Type = typeof(AnimationClip) },
			new AssetMetric() { Name = "Mesh", Type = typeof(Mesh) },
			new AssetMetric() { Name = "Shader", Type = typeof(Shader) },
		};

		/// <summary>
		/// Largest objects of the last sample, sorted by Size descending; every slot is reset to
		/// default at the start of each Sample(bool).
		/// </summary>
		private static readonly AssetMetric[] WorstMetrics = new AssetMetric[32];

		/// <summary>
		/// Scene last reported to telemetry; because it starts empty, the first enabled TakeSample
		/// sends a report.
		/// </summary>
		private string m_sceneName = string.Empty;
		private int m_sceneChange = 0;
		private StringBuilder m_displayText = new StringBuilder(256);

		private const int MaxWatermarkLevelInBytes = 83886080;  // 80MiB 
		/// <summary>
		/// Set the first time the byte watermark passes 80 MiB and never reset here, so the
		/// overflow event is logged at most once.
		/// </summary>
		private bool m_hasReachedMaximumWatermark = false;

		public bool IsEnabled
		{
			get
			{
				return m_isEnabled;
			}
		}

		private bool m_shouldDisplay = false;


		public bool ShouldDisplay
		{
			get
			{
				return m_shouldDisplay;
			}
			set
			{
				m_shouldDisplay = value;
			}
		}

		private bool m_isEnabled = false;

		private int m_highWatermarkTotalObjects = 0;
		public int HighWatermarkTotalObjects
		{
			get
			{
				return m_highWatermarkTotalObjects;
			}
		}
		private int m_highWatermarkTotalBytes = 0;
		public int HighWatermarkTotalBytes
		{
			get
			{
				return m_highWatermarkTotalBytes;
			}
		}

		public bool HasReachedMaximumWatermark
		{
			get
			{
				return m_hasReachedMaximumWatermark;
			}
		}

		/// <summary>
		/// Does nothing unless the profiler was enabled during initialisation.
		/// </summary>
		public void TakeSample()
		{
			if (m_isEnabled)
			{
				Sample(true);
				UpdateWatermark();
				ReportToTelemetry();
			}
		}

		private void OnGUI()
		{
			if (!IsReady)
			{
				return;
			}

			if (!m_isEnabled)
			{
				return;
			}

			if (!ShouldDisplay)
			{
				return;
			}

			float x = 35.0f;
			float y = 35.0f;
			float width = Screen.width - 70.0f;
			float height = Screen.height - 70.0f;
			GUI.Box(new Rect(x, y, width, height), string.Empty);

			float btnWidth = 200.0f;
			float btnHeight = 35.0f;
			float padding = 20.0f;

			// The text is rebuilt every GUI pass from the arrays filled by the last sample.
			m_displayText.Length = 0;

			x += padding;
			y += padding;

			if (GUI.Button(new Rect(x, y, btnWidth, btnHeight), "Sample"))
			{
				Sample(true);
				UpdateWatermark();
			}

			x += btnWidth + padding;

			// Skips unnamed objects and, unlike the first button, leaves the watermarks unchanged.
			if (GUI.Button(new Rect(x, y, btnWidth, btnHeight), "Sample (-Dynamic Assets)"))
			{
				Sample(false);
			}

			x = 35.0f + padding;
			y += btnHeight + padding;

			int totalCount = 0;
			int totalLength = 0;
			foreach (AssetMetric metric in AssetMetrics)
			{
				m_displayText.AppendLine(ProfileFormatHelper.Format(metric.Type.Name, metric.Count, metric.Size));
				totalCount += metric.Count;
				totalLength += metric.Size;
			}
			m_displayText.AppendLine(ProfileFormatHelper.Format("Total", totalCount, totalLength));
			m_displayText.AppendLine();

			foreach (AssetMetric metric in WorstMetrics)
			{
				if (metric.Type != null)
				{
					PrintAsset(metric.Name, metric.Type.Name, metric.Size);
				}
			}

			// Clamped to 10 so the label keeps a positive size on very small screens.
			float maxTextWidth = System.Math.Max(10, width - x);
			float maxTextHeight = System.Math.Max(10, height - y);
	
			GUI.Label(new Rect(x, y, maxTextWidth, maxTextHeight), m_displayText.ToString());
		}

		/// <summary>
		/// Raises each high watermark only when the new total is larger, so the values only grow.
		/// Example: byte totals of 60 MiB, then 90 MiB, then 70 MiB leave 90 MiB, and the 90 MiB
		/// step logs the overflow event.
		/// </summary>
		private void UpdateWatermark()
		{
			int totalObjects = 0;
			int totalBytes = 0;
			foreach (AssetMetric metric in AssetMetrics)
			{
				totalObjects += metric.Count;
				totalBytes += metric.Size;
			}

			if (m_highWatermarkTotalBytes < totalBytes)
			{
				m_highWatermarkTotalBytes = totalBytes;

				if (!m_hasReachedMaximumWatermark && m_highWatermarkTotalBytes > MaxWatermarkLevelInBytes)
				{
					m_hasReachedMaximumWatermark = true;
					TelemetryParams parameters = new TelemetryParams( "WatermarkBytesMax", MaxWatermarkLevelInBytes.ToString() );
					parameters.Add("WatermarkBytesReached", m_highWatermarkTotalBytes.ToString());
					SingletonManager.Get<TelemetryManager>().LogEvent("WatermarkOverflow", parameters);
				}
			}
			if (m_highWatermarkTotalObjects < totalObjects)
			{
				m_highWatermarkTotalObjects = totalObjects;
			}
		}

		private void ReportToTelemetry()
		{
			// Reports only when the loaded level differs from the last reported one, so repeated
			// samples in one scene send nothing.
			if (m_sceneName != Application.loadedLevelName)
			{
				TelemetryManager telemetryManager = SingletonManager.Get<TelemetryManager>();

				TelemetryParams totalParameters = new TelemetryParams("#Scene", Application.loadedLevelName);
				TelemetryParams worstParameters = new TelemetryParams("#Scene", Application.loadedLevelName);

				// Resamples even though TakeSample has just sampled.
				Sample(true);

				foreach (AssetMetric metric in AssetMetrics)
				{
					totalParameters.Add(metric.Type.Name, metric.Size.ToString());
				}

				for (int i = 0; i < WorstMetrics.Length; ++i)
				{
					AssetMetric metric = WorstMetrics[i];
					if (metric.Type != null)
					{
						worstParameters.Add("Name" + i, metric.Name);
						worstParameters.Add("Type" + i, metric.Type.Name);
						worstParameters.Add("Size" + i, metric.Size.ToString());
					}
				}

				totalParameters.Add("#LastScene", m_sceneName);
				worstParameters.Add("#LastScene", m_sceneName);

				totalParameters.Add("#SceneChange", m_sceneChange.ToString());
				worstParameters.Add("#SceneChange", m_sceneChange.ToString());

				telemetryManager.LogEvent("AssetSummary", totalParameters);
				telemetryManager.LogEvent("AssetSample", worstParameters);

				m_sceneName = Application.loadedLevelName;
				++m_sceneChange;
			}
		}

		public override System.Collections.IEnumerator CoroutineInitialise()
		{
			WaitingFor.SetIsWaitingFor<ApplicationSettingsBehaviour>();
			while (!SingletonManager.IsReady<ApplicationSettingsBehaviour>())
			{
				yield return null;
			}

			// Enabled only for the Engineering profile, and the check below turns it off again in
			// non-debug builds.
			ProfileFriendlyName profile = SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings.friendlyProfileName;
			if (profile == ProfileFriendlyName.Engineering)
			{
				m_isEnabled = true;
			}
			if (!Debug.isDebugBuild)
			{
				m_isEnabled = false;
			}

			IsReady = true;
			yield return null;
		}


		/// <summary>
		/// Resetting WorstMetrics first lets the six per-kind passes build one ranking across all
		/// kinds.
		/// </summary>
		private void Sample(bool dynamicAssets)
		{
			for (int i = 0; i < WorstMetrics.Length; ++i)
			{
				WorstMetrics[i] = default(AssetMetric);
			}

			for (int i = 0; i < AssetMetrics.Length; ++i)
			{
				Sample(ref AssetMetrics[i], dynamicAssets);
			}
		}

		/// <summary>
		/// Fills one kind's totals and inserts its objects into the WorstMetrics ranking. With
		/// dynamicAssets false, objects with an empty name are skipped and count toward neither.
		/// </summary>
		private void Sample(ref AssetMetric metric, bool dynamicAssets)
		{
			Object[] objects = Resources.FindObjectsOfTypeAll(metric.Type);
			metric.Size = 0;
			metric.Count = 0;
			for (int i = 0; i < objects.Length; ++i)
			{
				Object o = objects[i];

				if (string.IsNullOrEmpty(o.name) && !dynamicAssets)
				{
					continue;
				}

				int length = Profiler.GetRuntimeMemorySize(o);

				// Walks the ranking from the top. Because shift stays index + 1, the copy moves
				// slots index to 30 down one place and drops the last. Example: sizes [500, 200,
				// 0, ...] and a 300-byte object: index 0 fails, index 1 wins, giving [500, 300,
				// 200, ...].
				int index = 0;
				int shift = 1;
				while (index < WorstMetrics.Length)
				{
					// If an entry with the same name is met before a smaller one, the object is
					// not inserted, though it still counts in the totals.
					if (o.name == WorstMetrics[index].Name)
					{
						break;
					}
					else if (length > WorstMetrics[index].Size)
					{
						System.Array.Copy(WorstMetrics, index, WorstMetrics, shift, WorstMetrics.Length - shift);
						WorstMetrics[index].Name = o.name;
						WorstMetrics[index].Type = metric.Type;
						WorstMetrics[index].Size = length;
						break;
					}
					++index;
					++shift;
				}

				metric.Size += length;
				metric.Count++;
			}
			// Runs a full garbage collection after each kind's pass.
			System.GC.Collect();
		}

		private void PrintAsset(string name, string type, int length)
		{
			// Zero-length entries are skipped, which also keeps the logarithm below defined.
			if (length > 0)
			{
				string[] ByteSuffix = ProfileFormatHelper.ByteSuffix;
				// Picks the unit as a whole power of 1024 and truncates the value. Example:
				// 1,536,000 bytes gives log 2 and human 1, printed with ByteSuffix[2].
				int log = Mathf.FloorToInt(Mathf.Log(length, 1024));
				int human = Mathf.FloorToInt(length / Mathf.Pow(1024, log));
				m_displayText.AppendFormat("{0}({1}) = {2}{3}\n", name, type, human, ByteSuffix[log]);
			}
		}
	}
}
