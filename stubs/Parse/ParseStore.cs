// Stand-in for the Parse server: the records of every class, held in memory and seeded from a JSON
// file ({"Class": [{"objectId": .., field: value, ..}], ..}; {"__type":"Pointer"} and {"__type":"Date"}
// values as in Parse's REST format). Queries read it, saves write it.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Facebook.MiniJSON;

namespace Parse
{
	public static class ParseStore
	{
		static Dictionary<string, List<ParseObject>> classes;
		static int lastId;

		// Replaces the whole store with the file's records.
		public static void Load(string path)
		{
			classes = new Dictionary<string, List<ParseObject>>();
			lastId = 0;
			var root = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path));
			foreach (KeyValuePair<string, object> cls in root) {
				List<ParseObject> table = Table(cls.Key);
				foreach (Dictionary<string, object> record in (List<object>)cls.Value) {
					var o = new ParseObject(cls.Key);
					foreach (KeyValuePair<string, object> field in record) {
						object value = FromJson(field.Value);
						if (field.Key == "objectId") o.ObjectId = (string)value;
						else if (field.Key == "createdAt") o.CreatedAt = value as DateTime? ?? Iso((string)value);
						else if (field.Key == "updatedAt") o.UpdatedAt = value as DateTime? ?? Iso((string)value);
						else o.data[field.Key] = value;
					}
					table.Add(o);
				}
			}
		}

		// Empties the store; the next use loads server-data.json beside the assembly again.
		public static void Reset()
		{
			classes = null;
		}

		// Copies of every record of the class, as a query would return them.
		public static List<ParseObject> All(string className)
		{
			return Table(className).ConvertAll(Snapshot);
		}

		// The classes the store holds records of (the host's `server` command lists them).
		public static IEnumerable<string> ClassNames()
		{
			Table("player");
			return classes.Keys.ToList();
		}

		internal static List<ParseObject> Table(string className)
		{
			if (classes == null)
				Load(Path.Combine(AppContext.BaseDirectory, "server-data.json"));
			List<ParseObject> table;
			if (!classes.TryGetValue(className, out table))
				classes[className] = table = new List<ParseObject>();
			return table;
		}

		internal static ParseObject Find(string className, string objectId)
		{
			return Table(className).Find(o => o.ObjectId == objectId);
		}

		internal static string NewId(string className)
		{
			string id;
			do id = "obj" + (++lastId).ToString("D4"); while (Find(className, id) != null);
			return id;
		}

		internal static ParseObject Snapshot(ParseObject stored)
		{
			var o = new ParseObject(stored.ClassName) { ObjectId = stored.ObjectId };
			o.Fill(stored);
			return o;
		}

		// A pointer read from a record becomes a copy of the record it points at, when the store has it.
		internal static ParseObject Resolve(ParseObject pointer)
		{
			ParseObject stored = pointer.ObjectId == null ? null : Find(pointer.ClassName, pointer.ObjectId);
			return stored == null ? pointer : Snapshot(stored);
		}

		static object FromJson(object value)
		{
			var d = value as Dictionary<string, object>;
			if (d != null) {
				object type;
				d.TryGetValue("__type", out type);
				if ("Pointer".Equals(type)) return ParseObject.CreateWithoutData((string)d["className"], (string)d["objectId"]);
				if ("Date".Equals(type)) return Iso((string)d["iso"]);
				foreach (string key in new List<string>(d.Keys)) d[key] = FromJson(d[key]);
			}
			var list = value as List<object>;
			if (list != null)
				for (int i = 0; i < list.Count; i++) list[i] = FromJson(list[i]);
			return value;
		}

		static DateTime Iso(string s)
		{
			return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}
	}
}
