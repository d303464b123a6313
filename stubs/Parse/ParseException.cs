// Stand-in for the Parse Unity SDK's ParseException: the error a failed Parse call's Task carries.
using System;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode { ObjectNotFound = 101, ScriptFailed = 141 }

		public ParseException(ErrorCode code, string message) : base(message)
		{
			Code = code;
		}

		public ErrorCode Code { get; private set; }
	}
}
