// Stand-in for the SimpleJSON library: JSON.Parse and the node reads the scripts use, handing on
// to System.Text.Json. A missing key or index gives null.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON {
	public static class JSON {
		public static JSONNode Parse(string text) {
			using (var doc = JsonDocument.Parse(text)) return new JSONNode(doc.RootElement.Clone());
		}
	}

	public class JSONNode {
		readonly JsonElement element;

		internal JSONNode(JsonElement element) { this.element = element; }

		public JSONNode this[string key] {
			get {
				JsonElement v;
				return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out v) ? new JSONNode(v) : null;
			}
		}

		public JSONNode this[int index] {
			get {
				return element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength() ?
					new JSONNode(element[index]) : null;
			}
		}

		public string Value { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); } }

		public float AsFloat {
			get {
				float f;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
			}
		}

		public int AsInt { get { return (int)AsFloat; } }
	}
}
