/*
 * Converts objects to and from XML strings with XmlSerializer. A null value serializes to null,
 * and a null or empty string deserializes to default(T).
 */
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Storage
{
	public static class XmlStorage
	{
		public static string Serialize<T>(T value)
		{
			if(value == null)
			{
				return null;
			}
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			
			var settings = new XmlWriterSettings();
			settings.Encoding = new UnicodeEncoding(false,false); // no BOM in a .NET string
	        settings.Indent = false;
		    // The declaration is kept so the string carries its own encoding header.
		    settings.OmitXmlDeclaration = false;

		    using(var textWriter = new StringWriter())
		    {
		        using(var xmlWriter = XmlWriter.Create(textWriter, settings))
		        {
		            serializer.Serialize(xmlWriter, value);
		        }
		        // Read only after the inner using has disposed and flushed the XmlWriter; before
		        // that the text may be incomplete.
		        return textWriter.ToString();
		    }
		}
		
		public static T Deserialize<T>(string xml)
		{
			if(string.IsNullOrEmpty(xml))
			{
				return default(T);
			}
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			var settings = new XmlReaderSettings();

		    using(var textReader = new StringReader(xml))
		    {
		        using(var xmlReader = XmlReader.Create(textReader, settings))
		        {
		            // Malformed XML or a different root makes XmlSerializer throw rather than
		            // return default.
		            return (T) serializer.Deserialize(xmlReader);
		        }
		    }
		}
	}
}
