// Stand-in for the GameSparks SDK's data types (GameSparks.Core): GSData, a key/value JSON object
// read with typed getters; GSObject, the same with a "@class" type; GSRequestData, the writable
// form requests use; GSEnumerable<T>, a typed view over a JSON list; GSJson, JSON to and from
// dictionaries (on Newtonsoft.Json). Nested objects are kept as Dictionary<string, object>, lists
// as List<object>, numbers as long or double, as they come out of GSJson.From.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	/// <summary>
	/// Holds JSON-like data as a string-keyed dictionary and reads it back with lenient typed
	/// getters. A missing key gives null, as does a bool read as a number or a string that does not
	/// parse, and numbers stored as strings are parsed with the invariant culture. GSJson.From
	/// turns text into the dictionaries, lists, long, double, string or null values the getters
	/// expect, and GSJson.To flattens GSData at any depth back into dictionaries before
	/// serialising. A GSData built from a Dictionary keeps that same instance, so GSRequestData's
	/// Add methods, which overwrite keys in place, write through to it. GSEnumerable converts each
	/// list item only when enumerated.
	/// </summary>
	public class GSData
	{
		protected readonly Dictionary<string, object> _data;

		public GSData()
		{
			_data = new Dictionary<string, object>();
		}

		public GSData(IDictionary<string, object> data)
		{
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			_data = dict ?? (data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data));
		}

		public IDictionary<string, object> BaseData
		{
			get { return _data; }
		}

		public string JSON
		{
			get { return GSJson.To(_data); }
		}

		public bool ContainsKey(string key)
		{
			return _data.ContainsKey(key);
		}

		public object GetObject(string key)
		{
			object value;
			return _data.TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key)
		{
			object value = GetObject(key);
			if (value == null)
			{
				return null;
			}
			if (value is string)
			{
				return (string)value;
			}
			if (value is IConvertible)
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return GSJson.To(value);
		}

		public double? GetDouble(string key)
		{
			object value = GetObject(key);
			if (value == null || value is bool)
			{
				return null;
			}
			if (value is string)
			{
				double parsed;
				return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : (double?)null;
			}
			if (value is IConvertible)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			return null;
		}

		public long? GetLong(string key)
		{
			object value = GetObject(key);
			if (value is long || value is int || value is short || value is byte || value is Enum)
			{
				return Convert.ToInt64(value, CultureInfo.InvariantCulture);
			}
			double? number = GetDouble(key);
			return number.HasValue ? (long)number.Value : (long?)null;
		}

		public long? GetNumber(string key)
		{
			return GetLong(key);
		}

		public int? GetInt(string key)
		{
			long? number = GetLong(key);
			return number.HasValue ? (int)number.Value : (int?)null;
		}

		public float? GetFloat(string key)
		{
			double? number = GetDouble(key);
			return number.HasValue ? (float)number.Value : (float?)null;
		}

		public bool? GetBoolean(string key)
		{
			object value = GetObject(key);
			if (value is bool)
			{
				return (bool)value;
			}
			if (value is string)
			{
				bool parsed;
				return bool.TryParse((string)value, out parsed) ? parsed : (bool?)null;
			}
			return null;
		}

		public GSData GetGSData(string key)
		{
			return AsGSData(GetObject(key));
		}

		public List<GSData> GetGSDataList(string key)
		{
			List<object> list = GetObjectList(key);
			if (list == null)
			{
				return null;
			}
			List<GSData> result = new List<GSData>();
			foreach (object item in list)
			{
				result.Add(AsGSData(item));
			}
			return result;
		}

		public List<object> GetObjectList(string key)
		{
			object value = GetObject(key);
			if (value is List<object>)
			{
				return (List<object>)value;
			}
			if (value is IEnumerable && !(value is string) && !(value is IDictionary<string, object>) && !(value is GSData))
			{
				List<object> result = new List<object>();
				foreach (object item in (IEnumerable)value)
				{
					result.Add(item);
				}
				return result;
			}
			return null;
		}

		public List<int> GetIntList(string key)
		{
			List<object> list = GetObjectList(key);
			if (list == null)
			{
				return null;
			}
			List<int> result = new List<int>();
			foreach (object item in list)
			{
				result.Add(Convert.ToInt32(item, CultureInfo.InvariantCulture));
			}
			return result;
		}

		public List<double> GetDoubleList(string key)
		{
			List<object> list = GetObjectList(key);
			if (list == null)
			{
				return null;
			}
			List<double> result = new List<double>();
			foreach (object item in list)
			{
				result.Add(Convert.ToDouble(item, CultureInfo.InvariantCulture));
			}
			return result;
		}

		internal static GSData AsGSData(object value)
		{
			if (value is GSData)
			{
				return (GSData)value;
			}
			if (value is IDictionary<string, object>)
			{
				return new GSData((IDictionary<string, object>)value);
			}
			return null;
		}

		public override string ToString()
		{
			return JSON;
		}
	}

	/// <summary>A GSData that carries the "@class" of the request, response or message it is.</summary>
	public class GSObject : GSData
	{
		public GSObject(IDictionary<string, object> data) : base(data)
		{
		}

		public string Type
		{
			get { return GetString("@class"); }
		}
	}

	/// <summary>The writable data of a request (and of the script data attached to one).</summary>
	public class GSRequestData : GSData
	{
		public GSRequestData()
		{
		}

		public GSRequestData(IDictionary<string, object> data) : base(data)
		{
		}

		public GSRequestData(GSData data) : base(data == null ? null : data.BaseData)
		{
		}

		public GSRequestData Add(string key, object value)
		{
			_data[key] = value;
			return this;
		}

		public GSRequestData AddString(string key, string value)
		{
			_data[key] = value;
			return this;
		}

		public GSRequestData AddNumber(string key, long value)
		{
			_data[key] = value;
			return this;
		}

		public GSRequestData AddBoolean(string key, bool value)
		{
			_data[key] = value;
			return this;
		}

		public GSRequestData AddObject(string key, GSData value)
		{
			_data[key] = value;
			return this;
		}

		public GSRequestData AddStringList(string key, List<string> value)
		{
			_data[key] = value;
			return this;
		}
	}

	/// <summary>A typed, lazily converted view over a JSON list of objects.</summary>
	public class GSEnumerable<T> : IEnumerable<T>
	{
		private readonly List<object> _items;
		private readonly Func<GSData, T> _convert;

		public GSEnumerable(List<object> items, Func<GSData, T> convert)
		{
			_items = items;
			_convert = convert;
		}

		public IEnumerator<T> GetEnumerator()
		{
			if (_items == null)
			{
				yield break;
			}
			foreach (object item in _items)
			{
				yield return _convert(GSData.AsGSData(item));
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>JSON text to dictionaries and back.</summary>
	public static class GSJson
	{
		/// <summary>Parses a JSON object into a dictionary (nested objects as dictionaries, arrays as
		/// List&lt;object&gt;, numbers as long or double); JSON that is not an object gives null.</summary>
		public static Dictionary<string, object> From(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			JToken token = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			return FromToken(token) as Dictionary<string, object>;
		}

		public static string To(object value)
		{
			return JsonConvert.SerializeObject(ToPlain(value));
		}

		internal static object FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dict[property.Name] = FromToken(property.Value);
					}
					return dict;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						list.Add(FromToken(item));
					}
					return list;
				case JTokenType.Integer:
					return Convert.ToInt64(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				case JTokenType.String:
					return token.ToString();
				default:
					return ((JValue)token).Value;
			}
		}

		/// <summary>Turns GSData values (at any depth) into their dictionaries, for serialising.</summary>
		private static object ToPlain(object value)
		{
			if (value is GSData)
			{
				value = ((GSData)value).BaseData;
			}
			if (value is IDictionary<string, object>)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
				{
					dict[pair.Key] = ToPlain(pair.Value);
				}
				return dict;
			}
			if (value is IList && !(value is Array && value.GetType().GetElementType().IsPrimitive))
			{
				List<object> list = new List<object>();
				foreach (object item in (IList)value)
				{
					list.Add(ToPlain(item));
				}
				return list;
			}
			return value;
		}
	}
}
