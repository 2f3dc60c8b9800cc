/*
 * Converts objects to and from XML strings with XmlSerializer: writing uses the object's own
 * runtime type, so a subclass keeps its extra members, while reading always builds a T.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace proxy.torranor.BO
{
	public class Serializer<T> 
	{
		public static String toXML(Object o)
		{
			// The serializer is built for o's runtime type, not for T, so toXML works for any
			// object, including ones unrelated to T.
			XmlSerializer ser = new XmlSerializer(o.GetType());
			StringWriter writer = new StringWriter();

			ser.Serialize(writer, o);
			writer.Close();
			return (writer.GetStringBuilder().ToString());
		}

		public static T fromXML(String xml)
		{
            using (System.IO.TextReader reader = new System.IO.StringReader(xml))
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                return (T)(ser.Deserialize(reader));
            }
		}
	}
}
