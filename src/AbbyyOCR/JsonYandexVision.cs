/*
 * Nested object model that Program fills and JsonConvert writes to the result file: RootObject
 * holds Results, each Result holds Result2 entries with a TextDetection, and its Pages hold
 * Blocks, Lines and Words. The three Vertex and BoundingBox pairs have the same shape and differ
 * only in where they are used: BoundingBox for blocks, BoundingBox2 for lines and BoundingBox3 for
 * words. Coordinates and page sizes are strings, so values copied from the XML attributes pass
 * through without parsing.
 */
using System.Collections.Generic;

namespace AbbyyOCR
{
    public class JsonYandexVision
    {
        public class Vertex
        {
            public string x { get; set; }
            public string y { get; set; }
        }

        public class BoundingBox
        {
            public List<Vertex> vertices { get; set; }
        }

        public class Vertex2
        {
            public string x { get; set; }
            public string y { get; set; }
        }

        public class BoundingBox2
        {
            public List<Vertex2> vertices { get; set; }
        }

        public class Vertex3
        {
            public string x { get; set; }
            public string y { get; set; }
        }

        public class BoundingBox3
        {
            public List<Vertex3> vertices { get; set; }
        }

        public class Language
        {
            public string languageCode { get; set; }
            public double confidence { get; set; }
        }

        /// <summary>
        /// Program sets only boundingBox and text, so languages is written as null and confidence
        /// as 0.
        /// </summary>
        public class Word
        {
            public BoundingBox3 boundingBox { get; set; }
            public List<Language> languages { get; set; }
            public string text { get; set; }
            public double confidence { get; set; }
        }

        public class Line
        {
            public BoundingBox2 boundingBox { get; set; }
            public List<Word> words { get; set; }
            public double confidence { get; set; }
        }

        public class Block
        {
            public BoundingBox boundingBox { get; set; }
            public List<Line> lines { get; set; }
        }

        public class Page
        {
            public List<Block> blocks { get; set; }
            public string width { get; set; }
            public string height { get; set; }
        }

        public class TextDetection
        {
            public List<Page> pages { get; set; }
        }

        public class Result2
        {
            public TextDetection textDetection { get; set; }
        }

        public class Result
        {
            public List<Result2> results { get; set; }
        }

        public class RootObject
        {
            public List<Result> results { get; set; }
        }
    }
}
