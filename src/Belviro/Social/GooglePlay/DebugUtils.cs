namespace Belviro.Social.GooglePlay
{
	/// <summary>
	/// Log lines in colour (Unity's console rich text), to pick the Google+ messages out.
	/// </summary>
	public static class DebugUtils
	{
		public enum LogColor
		{
			blue,
			orange,
		}

		public static void Log_InColor(LogColor color, string text)
		{
			Logging.Log("<color=" + color + ">" + text + "</color>");
		}

		public static void Log_InOrange(string text)
		{
			Log_InColor(LogColor.orange, text);
		}
	}
}
