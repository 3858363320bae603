// Stand-in for the SimpleJSON plug-in: JSON text read into nodes through System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// Entry point of the parser.
	/// </summary>
	public static class JSON
	{
		/// <summary>
		/// Parses JSON text into its root node; malformed text throws a <see cref="JsonException"/>.
		/// </summary>
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				return new JSONNode(document.RootElement.Clone());
			}
		}
	}

	/// <summary>
	/// A value of a parsed JSON text. Asking for a missing key or index gives an empty node: Count 0,
	/// Value "", AsInt 0, AsFloat 0, AsBool false.
	/// </summary>
	public class JSONNode
	{
		static readonly JSONNode mEmpty = new JSONNode(default(JsonElement));

		readonly JsonElement mElement;

		internal JSONNode(JsonElement element)
		{
			mElement = element;
		}

		/// <summary>
		/// The member of an object with that key.
		/// </summary>
		public JSONNode this[string key]
		{
			get
			{
				JsonElement child;
				if (mElement.ValueKind == JsonValueKind.Object && mElement.TryGetProperty(key, out child))
				{
					return new JSONNode(child);
				}
				return mEmpty;
			}
		}

		/// <summary>
		/// The element of an array at that index.
		/// </summary>
		public JSONNode this[int index]
		{
			get
			{
				if (mElement.ValueKind == JsonValueKind.Array && index >= 0 && index < mElement.GetArrayLength())
				{
					return new JSONNode(mElement[index]);
				}
				return mEmpty;
			}
		}

		/// <summary>
		/// Number of elements of an array or members of an object; 0 for anything else.
		/// </summary>
		public int Count
		{
			get
			{
				switch (mElement.ValueKind)
				{
				case JsonValueKind.Array:
					return mElement.GetArrayLength();
				case JsonValueKind.Object:
					return mElement.GetPropertyCount();
				default:
					return 0;
				}
			}
		}

		/// <summary>
		/// A string as it is, a number as written, a bool as "true"/"false"; "" for anything else.
		/// </summary>
		public string Value
		{
			get
			{
				switch (mElement.ValueKind)
				{
				case JsonValueKind.String:
					return mElement.GetString();
				case JsonValueKind.Number:
				case JsonValueKind.True:
				case JsonValueKind.False:
					return mElement.GetRawText();
				default:
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// The value as a whole number (a fraction is cut off); 0 when it is not a number.
		/// </summary>
		public int AsInt
		{
			get
			{
				return (int)AsDouble;
			}
		}

		/// <summary>
		/// The value as a number; 0 when it is not a number.
		/// </summary>
		public float AsFloat
		{
			get
			{
				return (float)AsDouble;
			}
		}

		/// <summary>
		/// The value as a bool ("true" in any case); false otherwise.
		/// </summary>
		public bool AsBool
		{
			get
			{
				bool value;
				return bool.TryParse(Value, out value) && value;
			}
		}

		double AsDouble
		{
			get
			{
				double value;
				return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0d;
			}
		}

		public static implicit operator string(JSONNode node)
		{
			return node.Value;
		}
	}
}
