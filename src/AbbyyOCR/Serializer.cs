/*
 * XML helpers: Deserialize turns a string into an object of the requested type, and
 * MyXmlTextWriter is an XmlTextWriter that drops the declaration and controls how end tags are
 * written.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace AbbyyOCR
{
    public class Serializer
    {
        public static T Deserialize<T>(string input) where T : class
        {
            // A new XmlSerializer is built on every call. Empty input, or input whose root element
            // does not match T's XmlRoot, throws InvalidOperationException.
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

            using (StringReader sr = new StringReader(input))
            {
                return (T)ser.Deserialize(sr);
            }
        }



        public class MyXmlTextWriter : XmlTextWriter
        {
            string _localName = "";

            /// <summary>
            /// Always writes UTF-8; because WriteStartDocument is overridden to do nothing, no XML
            /// declaration is emitted.
            /// </summary>
            public MyXmlTextWriter(Stream stream) : base(stream, Encoding.UTF8)
            {
            }

            public override void WriteStartDocument()
            {
            }

            public override void WriteStartElement(string prefix, string localName, string ns)
            {
                // Records the name of the most recently started element, which is what
                // WriteEndElement checks. After a child element has been started, closing its
                // parent checks the child's name.
                _localName = localName;
                base.WriteStartElement(prefix, localName, ns);
            }

            public override void WriteEndElement()
            {
                // After Element or Process the base short form is used, so an empty element
                // becomes self-closing. Any other name forces a full end tag, so an empty element
                // is written as an open tag and a close tag.
                if (_localName == "Element")
                    base.WriteEndElement();
                else if (_localName == "Process")
                    base.WriteEndElement();
                else
                    base.WriteFullEndElement();
            }
        }

    }
}
