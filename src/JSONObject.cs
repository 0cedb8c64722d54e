using System.Collections.Generic;
using System.Text.Json;

namespace Quatelix
{
	/// <summary>
	/// A JSON value read with System.Text.Json. str is the string as written in the file, escapes
	/// kept, so "DD\/MM\/YY" reads as DD\/MM\/YY.
	/// </summary>
	public class JSONObject
	{
		private JsonElement _element;

		public JSONObject(string text)
		{
			_element = JsonDocument.Parse(text).RootElement;
		}

		private JSONObject(JsonElement element)
		{
			_element = element;
		}

		public JSONObject this[string name]
		{
			get { return GetField(name); }
		}

		public bool HasField(string name)
		{
			return GetField(name) != null;
		}

		/// <summary>
		/// null when the field is not there.
		/// </summary>
		public JSONObject GetField(string name)
		{
			JsonElement value;
			return _element.ValueKind == JsonValueKind.Object && _element.TryGetProperty(name, out value) ? new JSONObject(value) : null;
		}

		public List<JSONObject> list
		{
			get
			{
				List<JSONObject> items = new List<JSONObject>();
				if (_element.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement item in _element.EnumerateArray()) items.Add(new JSONObject(item));
				}
				return items;
			}
		}

		public string str
		{
			get
			{
				if (_element.ValueKind != JsonValueKind.String) return null;
				string raw = _element.GetRawText();
				return raw.Substring(1, raw.Length - 2);
			}
		}

		public float n
		{
			get { return _element.ValueKind == JsonValueKind.Number ? (float)_element.GetDouble() : 0f; }
		}

		public bool b
		{
			get { return _element.ValueKind == JsonValueKind.True; }
		}

		public static implicit operator bool(JSONObject o)
		{
			return !ReferenceEquals(o, null);
		}
	}
}
