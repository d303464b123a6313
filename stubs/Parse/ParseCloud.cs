// Stand-in for the Parse Unity SDK's ParseCloud: runs the cloud functions the project registers in
// process; any other name fails as the server does for a function it does not have.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		static readonly Dictionary<string, Func<IDictionary<string, object>, object>> functions = new Dictionary<string, Func<IDictionary<string, object>, object>>();

		public static void Register(string name, Func<IDictionary<string, object>, object> function)
		{
			functions[name] = function;
		}

		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			Func<IDictionary<string, object>, object> function;
			if (!functions.TryGetValue(name, out function))
				return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ScriptFailed, "function not found"));
			try {
				return Task.FromResult((T)ParseObject.ConvertTo(function(parameters), typeof(T)));
			}
			catch (Exception e) {
				return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ScriptFailed, e.Message));
			}
		}
	}
}
