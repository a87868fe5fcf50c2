using System;

namespace LvConverter
{
	/// <summary>
	///     Message severity.
	/// </summary>
	[Serializable]
	public enum MessageSeverity
	{
		/// <summary>
		///     No message.
		/// </summary>
		None = 0,

		/// <summary>
		///     Severity: Information.
		/// </summary>
		Info,
		
		/// <summary>
		///     Severity: Warning.
		/// </summary>
		Warning,

		/// <summary>
		///     Severity: Error.
		/// </summary>
		Error,

		/// <summary>
		///     Severity: Fatal Error.
		/// </summary>
		FatalError
	}
}
