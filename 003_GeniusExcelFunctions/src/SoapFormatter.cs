using System;
using System.Globalization;
using System.Xml;

namespace GeniusExcel.Functions
{
    /// <summary>
    /// This class is formating the outgoing messages (formatting) as well as taking care of the incoming SOAP messages.
    /// </summary>
    public class SoapFormatter
    {
        /// <summary>
        /// The xml convert is the xml convert tool from C#. The culture used is defined here.
        /// </summary>
        private static CultureInfo culture = CultureInfo.InvariantCulture; // XmlConvert.ToString(,...) uses InvariantCulture

        /// <summary>
        /// The opening tag
        /// </summary>
        private const string openingTag = "<ExecuteResponse xmlns=\"http://tempuri.org/\">";

        /// <summary>
        /// The closing tag
        /// </summary>
        private const string closingTag = "</ExecuteResponse>";

        /// <summary>
        /// Type startTag
        /// </summary>
        private const string xsiType = "xsi:type=\"";

        /// <summary>
        /// When null is returned
        /// </summary>
        private const string nullResponse = "<ExecuteResponse xmlns=\"http://tempuri.org/\" />";

        /// <summary>
        /// A string result
        /// </summary>
        private const string stringResult = "<ExecuteResult xsi:type=\"xsd:string\">";

        /// <summary>
        /// Integer result
        /// </summary>
        private const string intResult = "<ExecuteResult xsi:type=\"xsd:int\">";

        /// <summary>
        /// date result
        /// </summary>
        private const string dateResult = "<ExecuteResult xsi:type=\"xsd:dateTime\">";

        /// <summary>
        /// Result start tag
        /// </summary>
        private const string resultBegin = "<ExecuteResult xsi:type=\"";

        /// <summary>
        /// The tag for result closing
        /// </summary>
        private const string resultClosingTag = "</ExecuteResult>";

        /// <summary>
        /// Sets the object in the right SOAP message
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string Format(object o)
        {
            string type = "";
            string val = "";

            if (o == null)
            {
                val = "";
                type = "xsd:string";
            }
            else if (o is string)
            {
                val = o as string;
                type = "xsd:string";
            }
            else if (o is char)
            {
                val = o.ToString();
                type = "xsd:string";
            }
            else if (o is bool)
            {
                val = XmlConvert.ToString(((bool)o));
                type = "xsd:boolean";
            }
            else if (o is DateTime)
            {
                // Local mode writes the machine's UTC offset, so the server gets the local time
                // with its offset.
                val = XmlConvert.ToString(((DateTime)o), XmlDateTimeSerializationMode.Local);
                type = "xsd:dateTime";
            }
            else if (o is Guid)
            {
                val = XmlConvert.ToString(((Guid)o));
                type = "xsd:string";
            }
            else if (o is decimal)
            {
                val = XmlConvert.ToString(((decimal)o));
                type = "xsd:decimal";
            }
            else if (o is double)
            {
                val = XmlConvert.ToString(((double)o));
                // Double and float are labelled xsd:decimal, while GetType labels only double that
                // way.
                type = "xsd:decimal";
            }
            else if (o is float)
            {
                val = XmlConvert.ToString(((float)o));
                type = "xsd:decimal";
            }
            else if (o is int)
            {
                val = XmlConvert.ToString(((int)o));
                type = "xsd:int";
            }
            else if (o is byte)
            {
                val = XmlConvert.ToString(((byte)o));
                type = "xsd:int";
            }
            else if (o is uint)
            {
                val = XmlConvert.ToString(((uint)o));
                type = "xsd:int";
            }
            else if (o is ulong)
            {
                val = XmlConvert.ToString(((ulong)o));
                // All integer widths are labelled xsd:int, even values outside the 32-bit range
                // such as large long or ulong.
                type = "xsd:int";
            }
            else if (o is long)
            {
                val = XmlConvert.ToString(((long)o));
                type = "xsd:int";
            }
            else if (o is sbyte)
            {
                val = XmlConvert.ToString(((sbyte)o));
                type = "xsd:int";
            }
            else if (o is short)
            {
                val = XmlConvert.ToString(((short)o));
                type = "xsd:int";
            }
            else if (o is ushort)
            {
                val = XmlConvert.ToString(((ushort)o));
                type = "xsd:int";
            }
            else
            {
                // Any other type is sent as its ToString() text, typed as a string.
                val = o.ToString();
                type = "xsd:string";
            }

            // Escape turns XML special characters into entities, e.g. "a<b" becomes "a&lt;b", so
            // values cannot break the envelope.
            return string.Format("<anyType xsi:type=\"{0}\">{1}</anyType>", type, System.Security.SecurityElement.Escape(val));
        }

        /// <summary>
        /// Parses the result in the soap XML in the response
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static object ParseResult(string xml)
        {
			// The response is scanned as text, not parsed as XML; a reply with no ExecuteResult
			// closing tag, such as the self-closing null response, gives null.
			int end = xml.IndexOf(resultClosingTag);
            if(end == -1)
                return null;

            int resultStart = xml.IndexOf(resultBegin) + resultBegin.Length;
			int length = end - resultStart;
			string full = xml.Substring(resultStart, length);

			int typeTagEnd = full.IndexOf('>');
            // The type runs up to the quote before '>': for `xsd:int">42`, typeTagEnd is 8, the
            // type is "xsd:int" and the result is "42".
            string type = full.Substring(0, typeTagEnd - 1); 
			// The text comes entity-escaped, e.g. "a&amp;b" stands for "a&b".
			string result = System.Net.WebUtility.HtmlDecode(full.Substring(typeTagEnd +1));
			object o;

			try
			{
				// Every numeric XSD type is returned as decimal, so callers never get int or
				// double from here.
				switch (type)
				{
					case "xsd:string":
						o = result;
						break;
					case "xsd:dateTime":
						// The date is parsed with the invariant culture, so it reads the same
						// whatever the user's regional settings.
						o = DateTime.Parse(result, culture);
						break;
					case "xsd:boolean":
						o = Boolean.Parse(result);
						break;
					case "xsd:float":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:double":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:decimal":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:integer":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:long":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:int":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:short":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:byte":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:nonPositiveInteger":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:negativeInteger":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:nonNegativeInteger":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:unsignedLong":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:unsignedInt":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:unsignedShort":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:unsignedByte":
						o = decimal.Parse(result, culture);
						break;
					case "xsd:positiveInteger":
						o = decimal.Parse(result, culture);
						break;
					default:
						o = result;
						break;
				}
			}
			catch
			{
				// If parsing fails, the raw text is returned, so a badly formed number shows as
				// text rather than an error.
				o = result;
			}

            return o;
        }

        /// <summary>
        /// Base on a type, get the string that should be passed as the soap type
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string GetType(object o)
        {
            // This covers fewer types than Format; bool, Guid and the other integer types all fall
            // back to xsd:string here.
            if (o is string)
            {
                return "xsd:string";
            }
            else if (o is int)
            {
                return "xsd:int";
            }
            else if (o is decimal)
            {
                return "xsd:decimal";
            }
            else if (o is double)
            {
                return "xsd:decimal";
            }
            else if (o is DateTime)
            {
                return "xsd:dateTime";
            }
            else
            {
                return "xsd:string";
            }
        }
    }
}
