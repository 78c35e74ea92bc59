/*
 * Reads text, integer and boolean values from optional LINQ to XML elements and attributes, so
 * callers can pass the result of an Element or Attribute lookup directly. A missing node yields
 * null or the given default. The integer and boolean readers also fall back to the default when
 * the text does not parse.
 */
using System;
using System.Xml.Linq;

namespace ArcTraxEditor.Common.Base
{
	internal static class XmlHelper
	{
		public static string ParseStringOrDefault(XElement el, string defaultValue)
		{
			if (el == null) return defaultValue;
			return el.Value;
		}

		public static string ParseString(XElement el)
		{
			if (el == null) return null;
			return el.Value;
		}

		public static string ParseString(XAttribute el)
		{
			if (el == null) return null;
			return el.Value;
		}

		public static int ParseIntOrDefault(XElement el, int defaultValue)
		{
			if (el == null) return defaultValue;
			int result;
			// Example: "42" gives 42, while "4.2" or "" fail to parse and return defaultValue.
			if (!int.TryParse(el.Value, out result)) return defaultValue;
			return result;
		}

		public static bool ParseBoolOrDefault(XElement el, bool defaultValue)
		{
			if (el == null) return defaultValue;
			Boolean result;
			// Boolean.TryParse takes "true" or "false" in any letter case; text such as "1" or
			// "yes" returns defaultValue.
			if (!Boolean.TryParse(el.Value, out result)) return defaultValue;
			return result;
		}

		public static int ParseIntOrDefault(XAttribute el, int defaultValue)
		{
			if (el == null) return defaultValue;
			int result;
			if (!int.TryParse(el.Value, out result)) return defaultValue;
			return result;
		}

		public static bool ParseBoolOrDefault(XAttribute el, bool defaultValue)
		{
			if (el == null) return defaultValue;
			Boolean result;
			if (!Boolean.TryParse(el.Value, out result)) return defaultValue;
			return result;
		}
	}
}
