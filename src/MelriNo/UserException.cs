using System;

namespace MelriNo
{
	/// <summary>
	/// Exception whose message is meant for the user; ResultClass(Exception) takes its message as error message.
	/// </summary>
	public class UserException : Exception
	{
		/// <summary>
		/// detailed information for the user, empty if there is none
		/// </summary>
		public string Details { get; private set; }

		public UserException(string message)
			: base(message)
		{
			// Details is empty rather than null here, so callers can test its length without a
			// null check.
			Details = string.Empty;
		}

		public UserException(string message, string details)
			: base(message)
		{
			Details = details;
		}

		public UserException(string message, Exception innerException)
			: base(message, innerException)
		{
			Details = string.Empty;
		}

		/// <summary>
		/// Carries both the error message and the details of a failed result.
		/// </summary>
		public UserException(ResultClass result)
			: this(result.ErrorMessage, result.Details)
		{
		}
	}
}
