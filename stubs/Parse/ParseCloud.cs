// Stand-in for the Parse Unity SDK's ParseCloud: the stand-in server holds no cloud function, so every
// call fails as the server does for a function it does not have.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ScriptFailed, "function not found: " + name));
		}
	}
}
