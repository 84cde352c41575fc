// Replacement of the X_UniTMX tile-map plug-in: reads a TMX <properties> block and its typed values.
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace X_UniTMX
{
	internal static class TmxProperties
	{
		/// <summary>The name/value pairs of the element's own &lt;properties&gt; child (empty when it has none).</summary>
		public static Dictionary<string, string> Read(XmlElement owner)
		{
			var properties = new Dictionary<string, string>();
			XmlElement block = owner["properties"];
			if (block == null)
				return properties;
			foreach (XmlElement property in block.GetElementsByTagName("property"))
			{
				// A multi-line value is written as the element's text instead of the value attribute.
				string value = property.HasAttribute("value") ? property.GetAttribute("value") : property.InnerText;
				properties[property.GetAttribute("name")] = value;
			}
			return properties;
		}

		/// <summary>A missing property reads as the empty string.</summary>
		public static string AsString(Dictionary<string, string> properties, string name)
		{
			string value;
			return properties.TryGetValue(name, out value) ? value : string.Empty;
		}

		/// <summary>A missing or unreadable property reads as 0.</summary>
		public static float AsFloat(Dictionary<string, string> properties, string name)
		{
			float value;
			return float.TryParse(AsString(properties, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
		}

		/// <summary>A missing or unreadable property reads as 0.</summary>
		public static int AsInt(Dictionary<string, string> properties, string name)
		{
			int value;
			return int.TryParse(AsString(properties, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		/// <summary>"true" (any case) or "1" read as true; anything else, missing included, as false.</summary>
		public static bool AsBoolean(Dictionary<string, string> properties, string name)
		{
			string value = AsString(properties, name).Trim();
			return value == "1" || value.ToLowerInvariant() == "true";
		}
	}
}
