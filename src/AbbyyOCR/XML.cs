/*
 * Maps the ABBYY FineReader 10 XML output onto classes for XmlSerializer, following document,
 * page, block, text, par, line, formatting and charParams. Every element and attribute is bound by
 * name within the FineReader10 namespace, so content in another namespace does not bind. All
 * coordinates, sizes and layout values are kept as strings, and Program copies them into the JSON
 * vertices as text without parsing. Program deserializes only Document; the XmlRoot on the other
 * classes would apply only if one were deserialized on its own.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AbbyyOCR
{
    public class XML
    {
        /// <summary>
        /// One rectangle of a region, with the edges l, t, r and b held as attribute text.
        /// </summary>
        [XmlRoot(ElementName = "rect", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Rect
        {
            [XmlAttribute(AttributeName = "l")]
            public string L { get; set; }
            [XmlAttribute(AttributeName = "t")]
            public string T { get; set; }
            [XmlAttribute(AttributeName = "r")]
            public string R { get; set; }
            [XmlAttribute(AttributeName = "b")]
            public string B { get; set; }
        }

        /// <summary>
        /// A block's outline, made of a list of rectangles, each bound from one rect element.
        /// </summary>
        [XmlRoot(ElementName = "region", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Region
        {
            [XmlElement(ElementName = "rect", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public List<Rect> Rect { get; set; }
        }

        /// <summary>
        /// One recognized character: its box attributes, its character as element content through
        /// XmlText, and the suspicious attribute as text. Program reads only Text and writes a
        /// space when it is null.
        /// </summary>
        [XmlRoot(ElementName = "charParams", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class CharParams
        {
            [XmlAttribute(AttributeName = "l")]
            public string L { get; set; }
            [XmlAttribute(AttributeName = "t")]
            public string T { get; set; }
            [XmlAttribute(AttributeName = "r")]
            public string R { get; set; }
            [XmlAttribute(AttributeName = "b")]
            public string B { get; set; }
            [XmlText]
            public string Text { get; set; }
            [XmlAttribute(AttributeName = "suspicious")]
            public string Suspicious { get; set; }
        }

        /// <summary>
        /// A run of charParams within a line, all under one lang attribute. Program turns each run
        /// into one JSON line containing one word.
        /// </summary>
        [XmlRoot(ElementName = "formatting", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Formatting
        {
            [XmlElement(ElementName = "charParams", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public List<CharParams> CharParams { get; set; }
            [XmlAttribute(AttributeName = "lang")]
            public string Lang { get; set; }
        }

        /// <summary>
        /// A text line with its baseline and rectangle. Program copies l, t, r and b into the box
        /// of every word built from this line's runs.
        /// </summary>
        [XmlRoot(ElementName = "line", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Line
        {
            [XmlElement(ElementName = "formatting", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public List<Formatting> Formatting { get; set; }
            [XmlAttribute(AttributeName = "baseline")]
            public string Baseline { get; set; }
            [XmlAttribute(AttributeName = "l")]
            public string L { get; set; }
            [XmlAttribute(AttributeName = "t")]
            public string T { get; set; }
            [XmlAttribute(AttributeName = "r")]
            public string R { get; set; }
            [XmlAttribute(AttributeName = "b")]
            public string B { get; set; }
        }

        /// <summary>
        /// A paragraph holding its line elements, plus align, indent and spacing attributes kept as
        /// text; Program reads only Line and skips the paragraph when it is null.
        /// </summary>
        [XmlRoot(ElementName = "par", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Par
        {
            [XmlElement(ElementName = "line", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public List<Line> Line { get; set; }
            [XmlAttribute(AttributeName = "align")]
            public string Align { get; set; }
            [XmlAttribute(AttributeName = "rightIndent")]
            public string RightIndent { get; set; }
            [XmlAttribute(AttributeName = "lineSpacing")]
            public string LineSpacing { get; set; }
            [XmlAttribute(AttributeName = "startIndent")]
            public string StartIndent { get; set; }
        }

        /// <summary>
        /// Text content of a block: its paragraphs and the orientation attribute.
        /// </summary>
        [XmlRoot(ElementName = "text", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Text
        {
            [XmlElement(ElementName = "par", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public List<Par> Par { get; set; }
            [XmlAttribute(AttributeName = "orientation")]
            public string Orientation { get; set; }
        }

        /// <summary>
        /// A page block. It can carry a region outline, a text element, a separator, blockType and
        /// blockName, and a bounding rectangle; Program reads only Text and skips the block when
        /// Text is null.
        /// </summary>
        [XmlRoot(ElementName = "block", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Block
        {
            [XmlElement(ElementName = "region", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public Region Region { get; set; }
            [XmlElement(ElementName = "text", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public Text Text { get; set; }
            [XmlAttribute(AttributeName = "blockType")]
            public string BlockType { get; set; }
            [XmlAttribute(AttributeName = "blockName")]
            public string BlockName { get; set; }
            [XmlAttribute(AttributeName = "l")]
            public string L { get; set; }
            [XmlAttribute(AttributeName = "t")]
            public string T { get; set; }
            [XmlAttribute(AttributeName = "r")]
            public string R { get; set; }
            [XmlAttribute(AttributeName = "b")]
            public string B { get; set; }
            [XmlElement(ElementName = "separator", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public Separator Separator { get; set; }
        }

        /// <summary>
        /// Starting point of a separator, with x and y held as text.
        /// </summary>
        [XmlRoot(ElementName = "start", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Start
        {
            [XmlAttribute(AttributeName = "x")]
            public string X { get; set; }
            [XmlAttribute(AttributeName = "y")]
            public string Y { get; set; }
        }

        /// <summary>
        /// End point of a separator, with x and y held as text.
        /// </summary>
        [XmlRoot(ElementName = "end", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class End
        {
            [XmlAttribute(AttributeName = "x")]
            public string X { get; set; }
            [XmlAttribute(AttributeName = "y")]
            public string Y { get; set; }
        }

        /// <summary>
        /// A separator described by its start and end points, its type and its thickness.
        /// </summary>
        [XmlRoot(ElementName = "separator", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Separator
        {
            [XmlElement(ElementName = "start", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public Start Start { get; set; }
            [XmlElement(ElementName = "end", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public End End { get; set; }
            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }
            [XmlAttribute(AttributeName = "thickness")]
            public string Thickness { get; set; }
        }

        /// <summary>
        /// Page size, resolution and originalCoords as text, plus the block list that Program walks
        /// in document order.
        /// </summary>
        [XmlRoot(ElementName = "page", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Page
        {
            [XmlElement(ElementName = "block", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public List<Block> Block { get; set; }
            [XmlAttribute(AttributeName = "width")]
            public string Width { get; set; }
            [XmlAttribute(AttributeName = "height")]
            public string Height { get; set; }
            [XmlAttribute(AttributeName = "resolution")]
            public string Resolution { get; set; }
            [XmlAttribute(AttributeName = "originalCoords")]
            public string OriginalCoords { get; set; }
        }

        /// <summary>
        /// Root class passed to Serializer.Deserialize. The root element must be named document and
        /// be in the FineReader10 namespace, or deserialization throws.
        /// </summary>
        [XmlRoot(ElementName = "document", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
        public class Document
        {
            /// <summary>
            /// A single page property; Program reads the blocks of this page only.
            /// </summary>
            [XmlElement(ElementName = "page", Namespace = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml")]
            public Page Page { get; set; }
            [XmlAttribute(AttributeName = "xmlns")]
            public string Xmlns { get; set; }
            [XmlAttribute(AttributeName = "version")]
            public string Version { get; set; }
            [XmlAttribute(AttributeName = "producer")]
            public string Producer { get; set; }
            [XmlAttribute(AttributeName = "languages")]
            public string Languages { get; set; }
            [XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
            public string Xsi { get; set; }
            [XmlAttribute(AttributeName = "schemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
            public string SchemaLocation { get; set; }
        }

    }
}
