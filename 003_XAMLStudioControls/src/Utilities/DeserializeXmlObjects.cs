/*
 * Turns an XML string into an object of type T with XmlSerializer, reading it through a
 * StringReader.
 */
using System.IO;
using System.Xml.Serialization;

namespace XAMLStudioControls.Utilities
{
	public static class DeserializeXmlObjects
	{
		public static T DeserializeObject<T>(string xml)
		{
			var x = new XmlSerializer(typeof(T));
			using (var reader = new StringReader(xml))
			{
				return (T)x.Deserialize(reader);
			}
		}
	}
}
