// Stand-in for the Parse Unity SDK's ParseQuery<T>: filters, orders and pages the records of one
// class in ParseStore. Like the SDK's, a query is immutable (each call returns a new query) and
// returns at most 100 results unless Limit says otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	/// <summary>
	/// Filters, sorts and pages the records of one class in the in-memory ParseStore. Each builder
	/// call returns a changed clone. Results are snapshot copies, so editing one changes the store
	/// only when it is saved.
	/// </summary>
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		readonly List<Func<ParseObject, bool>> filters = new List<Func<ParseObject, bool>>();
		readonly List<KeyValuePair<string, bool>> orders = new List<KeyValuePair<string, bool>>();
		int limit = 100;
		int skip;

		public ParseQuery(string className)
		{
			this.className = className;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value) { return Where(key, v => Same(v, value)); }
		public ParseQuery<T> WhereNotEqualTo(string key, object value) { return Where(key, v => !Same(v, value)); }

		public ParseQuery<T> OrderBy(string key) { return Sorted(key, false, true); }
		public ParseQuery<T> OrderByDescending(string key) { return Sorted(key, true, true); }
		public ParseQuery<T> ThenBy(string key) { return Sorted(key, false, false); }

		public ParseQuery<T> Limit(int count)
		{
			ParseQuery<T> q = Clone();
			q.limit = count;
			return q;
		}

		public ParseQuery<T> Skip(int count)
		{
			ParseQuery<T> q = Clone();
			q.skip = count;
			return q;
		}

		/// <summary>
		/// The task is already complete when returned, because it reads memory; in the SDK this is
		/// a network request to the server.
		/// </summary>
		public Task<IEnumerable<T>> FindAsync()
		{
			return Task.FromResult<IEnumerable<T>>(Run());
		}

		public Task<T> FirstOrDefaultAsync()
		{
			return Task.FromResult(Limit(1).Run().FirstOrDefault());
		}

		public Task<int> CountAsync()
		{
			return Task.FromResult(Matches().Count());
		}

		ParseQuery<T> Clone()
		{
			var q = new ParseQuery<T>(className) { limit = limit, skip = skip };
			q.filters.AddRange(filters);
			q.orders.AddRange(orders);
			return q;
		}

		ParseQuery<T> Where(string key, Func<object, bool> test)
		{
			ParseQuery<T> q = Clone();
			q.filters.Add(o => test(Field(o, key)));
			return q;
		}

		ParseQuery<T> Sorted(string key, bool descending, bool first)
		{
			ParseQuery<T> q = Clone();
			if (first) q.orders.Clear();
			q.orders.Add(new KeyValuePair<string, bool>(key, descending));
			return q;
		}

		IEnumerable<ParseObject> Matches()
		{
			return ParseStore.Table(className).Where(o => filters.All(f => f(o)));
		}

		List<T> Run()
		{
			IEnumerable<ParseObject> found = Matches();
			if (orders.Count > 0) found = found.OrderBy(o => o, Comparer<ParseObject>.Create(CompareRecords));
			return found.Skip(skip).Take(limit).Select(o => (T)ParseStore.Snapshot(o)).ToList();
		}

		int CompareRecords(ParseObject x, ParseObject y)
		{
			foreach (KeyValuePair<string, bool> order in orders) {
				object a = Field(x, order.Key), b = Field(y, order.Key);
				int c = Order(a, b) ?? (a == null ? 0 : 1) - (b == null ? 0 : 1);
				if (c != 0) return order.Value ? -c : c;
			}
			return 0;
		}

		static object Field(ParseObject o, string key)
		{
			if (key == "objectId") return o.ObjectId;
			if (key == "createdAt") return o.CreatedAt;
			if (key == "updatedAt") return o.UpdatedAt;
			object value;
			o.data.TryGetValue(key, out value);
			return value;
		}

		// Equal values; a pointer equals its object or its objectId; a list field matches a value it holds.
		static bool Same(object field, object value)
		{
			var list = field as IList;
			if (list != null && !(value is IList)) return list.Cast<object>().Any(x => Same(x, value));
			return Equals(Id(field), Id(value)) || Order(field, value) == 0;
		}

		static object Id(object value)
		{
			var p = value as ParseObject;
			return p != null ? p.ObjectId : value;
		}

		// Numbers compare as numbers, dates as dates, strings ordinally; null when not comparable.
		static int? Order(object a, object b)
		{
			a = Id(a);
			b = Id(b);
			if (a == null || b == null) return null;
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (a is string && b is string) return string.CompareOrdinal((string)a, (string)b);
			if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
			return null;
		}

		static bool IsNumber(object value)
		{
			TypeCode code = Convert.GetTypeCode(value);
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}
	}
}
