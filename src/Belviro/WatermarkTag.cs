/*
 * Shows the asset profiler's high-watermark object count and bytes, and turns the text red once
 * the profiler reports that the 80 MiB limit has been passed.
 */
using UnityEngine;
using Belviro.Core;

namespace Belviro
{
	public class WatermarkTag : TagBase
	{
		private bool m_watermarkError;

		override protected Color ContentColor
		{
			get
			{
				if (m_watermarkError)
				{
					return Color.red;
				}
				return base.ContentColor;
			}
		}

		override protected Color BackColor
		{
			get
			{
				return base.BackColor;
			}
		}

		override protected string GetLabelText()
		{
			DebugAssetProfiler profiler = SingletonManager.Get<DebugAssetProfiler>();
			// The text stays empty until the profiler exists, is ready and is enabled.
			if (profiler == null)
			{
				return string.Empty;
			}
			if (!profiler.IsReady)
			{
				return string.Empty;
			}

			if (!profiler.IsEnabled)
			{
				return string.Empty;
			}

			// The flag is only ever set, so the text stays red for the rest of the component's
			// life.
			if (profiler.HasReachedMaximumWatermark)
			{
				m_watermarkError = true;
			}

			return ProfileFormatHelper.Format("Watermark", profiler.HighWatermarkTotalObjects, profiler.HighWatermarkTotalBytes);
		}
	}
}
