namespace Belviro.SceneCapture
{
	/// <summary>
	/// A component whose state is saved with the scene and restored when the scene loads again.
	/// </summary>
	public interface IObjectCapture
	{
		/// <summary>
		/// Writes the state; returns the version of the format written, which OnCaptureLoad is given back.
		/// </summary>
		int OnCaptureSave(CaptureWriter writer);

		void OnCaptureLoad(CaptureReader reader, int version);
	}
}
