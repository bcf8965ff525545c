namespace LORRONIX.ImageProcessor2.Interop
{
	//internal base class for commonly used callbacks
	abstract class CommonCallbackHandler: ICallbackHandler
	{
		public uint MaxInternalThreads { get { return m_max_thread_count; } }
		public uint CallbackInterval { get { return m_callback_interval; } }

		private uint m_max_thread_count, m_callback_interval;

		public abstract bool HandleProgress(float PercentCompleted);
		public abstract bool HandleWarning(string WarningString, ResultCode ErrorCode, IParamsContainer AdditionalInfo);
		/// <summary>
		/// The interval reported here is the one passed to the constructor, as the CallbackInterval
		/// property returns.
		/// </summary>
		public void GetTraits(out uint MaxThreadCount, out uint CallbackInterval)
		{
			MaxThreadCount = m_max_thread_count;
			CallbackInterval = m_callback_interval;
		}

		public CommonCallbackHandler(uint MaxInternalThreadCount, uint msCallbackInterval = 200)
		{
			m_max_thread_count = MaxInternalThreadCount;
			m_callback_interval = msCallbackInterval;
		}
	}
}
