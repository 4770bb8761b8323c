namespace CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour
{
	/// <summary>
	/// What a service is waiting for while it initialises; the splash screen shows it.
	/// </summary>
	public class WaitingFor
	{
		private string m_isWaitingFor;

		public void SetIsWaitingFor<T>()
		{
			m_isWaitingFor = typeof(T).Name;
		}

		public string GetIsWaitingFor()
		{
			return m_isWaitingFor;
		}
	}
}
