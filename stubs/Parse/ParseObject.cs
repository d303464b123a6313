// Stand-in for the Parse Unity SDK's ParseObject: one record of the game's server, read from and
// saved to the in-memory ParseStore. Like the SDK's, a save sends only the fields set since the last
// fetch/save, and a pointer field reads back as the record it points at.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
		readonly HashSet<string> dirty = new HashSet<string>();

		public ParseObject(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }
		public string ObjectId { get; internal set; }
		public ICollection<string> Keys { get { return data.Keys; } }
		public DateTime? CreatedAt { get; internal set; }
		public DateTime? UpdatedAt { get; internal set; }

		public static ParseObject CreateWithoutData(string className, string objectId)
		{
			return new ParseObject(className) { ObjectId = objectId };
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		public object this[string key] {
			get { return ConvertTo(data[key], typeof(object)); }
			set { data[key] = value; dirty.Add(key); }
		}

		public bool ContainsKey(string key)
		{
			return data.ContainsKey(key);
		}

		public T Get<T>(string key)
		{
			return (T)ConvertTo(data[key], typeof(T));
		}

		public Task SaveAsync()
		{
			ParseObject stored;
			if (ObjectId == null) {
				ObjectId = ParseStore.NewId(ClassName);
				CreatedAt = DateTime.UtcNow;
				stored = new ParseObject(ClassName) { ObjectId = ObjectId, CreatedAt = CreatedAt };
				ParseStore.Table(ClassName).Add(stored);
			}
			else {
				stored = ParseStore.Find(ClassName, ObjectId);
				if (stored == null) return NotFound<int>();
			}
			foreach (string key in dirty) stored.data[key] = Copy(data[key]);
			dirty.Clear();
			UpdatedAt = stored.UpdatedAt = DateTime.UtcNow;
			return Task.FromResult(0);
		}

		public Task DeleteAsync()
		{
			if (ParseStore.Table(ClassName).RemoveAll(o => o.ObjectId == ObjectId) == 0) return NotFound<int>();
			return Task.FromResult(0);
		}

		internal void Fill(ParseObject stored)
		{
			CreatedAt = stored.CreatedAt;
			UpdatedAt = stored.UpdatedAt;
			foreach (KeyValuePair<string, object> field in stored.data) data[field.Key] = Copy(field.Value);
		}

		static Task<T> NotFound<T>()
		{
			return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "object not found"));
		}

		// The form a value is stored in: objects become pointers (a new one is saved first), lists and
		// dictionaries are copied.
		internal static object Copy(object value)
		{
			var p = value as ParseObject;
			if (p != null) {
				if (p.ObjectId == null) p.SaveAsync();
				return CreateWithoutData(p.ClassName, p.ObjectId);
			}
			if (value is IDictionary) {
				var d = new Dictionary<string, object>();
				foreach (DictionaryEntry e in (IDictionary)value) d[e.Key.ToString()] = Copy(e.Value);
				return d;
			}
			if (value is IList) {
				var list = new List<object>();
				foreach (object item in (IList)value) list.Add(Copy(item));
				return list;
			}
			return value;
		}

		// A stored value as the asked type: numbers converted, lists as List<item type>, pointers resolved.
		internal static object ConvertTo(object value, Type type)
		{
			var p = value as ParseObject;
			if (p != null) return ParseStore.Resolve(p);
			if (value is IDictionary) {
				var d = new Dictionary<string, object>();
				foreach (DictionaryEntry e in (IDictionary)value) d[e.Key.ToString()] = ConvertTo(e.Value, typeof(object));
				return d;
			}
			if (value is IList) {
				Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
				foreach (object item in (IList)value) list.Add(ConvertTo(item, itemType));
				return list;
			}
			if (value == null || type.IsInstanceOfType(value)) return value;
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
