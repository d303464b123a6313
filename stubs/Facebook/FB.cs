// Stand-in for the Facebook SDK for Unity (FB: init, sign-in, feed post, Graph "me"). Nobody is
// signed in unless a test sets a user with SetTestUser; feed posts are recorded and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public static class FB
	{
		static string testId, testFirstName, testFullName;

		public static readonly List<string> Posts = new List<string>();
		public static bool IsLoggedIn { get; private set; }
		public static string UserId { get; private set; }

		// For tests: the user a later Login signs in (null: Login fails). Signs the current user out.
		public static void SetTestUser(string id, string firstName, string fullName)
		{
			testId = id;
			testFirstName = firstName;
			testFullName = fullName;
			IsLoggedIn = false;
			UserId = null;
		}

		public static void Init(Action onInit)
		{
			if (onInit != null) onInit();
		}

		public static void Login(string scope, Action<bool> done)
		{
			IsLoggedIn = testId != null;
			UserId = testId;
			done(IsLoggedIn);
		}

		public static void Feed(string link, string name, string caption, string description, Action<bool> done)
		{
			if (IsLoggedIn) {
				string post = link + " | " + name + " | " + caption + " | " + description;
				Posts.Add(post);
				Debug.Log("FB.Feed " + post);
			}
			done(IsLoggedIn);
		}

		public static void API(string query, Action<IDictionary<string, object>> done)
		{
			var result = new Dictionary<string, object>();
			if (!IsLoggedIn) result["error"] = "not signed in";
			else if (query != "me") result["error"] = "unsupported query: " + query;
			else {
				result["id"] = UserId;
				result["first_name"] = testFirstName;
				result["name"] = testFullName;
			}
			done(result);
		}
	}
}
