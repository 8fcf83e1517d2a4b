/*
 * Runs abbyyocr.dll as a separate dotnet process against the loopback OcrServer and checks what it
 * leaves on disk. The xUnit class fixture starts one server for the whole class and rewrites the
 * ServerUrl value in abbyyocr.dll.config before any test runs, so every abbyyocr run reaches that
 * server. xUnit builds a new test object for each test, so each test gets its own temporary folder
 * for the result file. A test passes an image path, a result path and a language string, waits for
 * abbyyocr to exit, then reads the Yandex Vision JSON or checks that only the ".end" marker beside
 * the result appeared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace AbbyyOCR.Tests
{
    // Starts stubs/OcrServer on a free loopback port and points abbyyocr.dll.config's ServerUrl at it.
    public sealed class OcrServerFixture : IDisposable
    {
        readonly Process server;

        public OcrServerFixture()
        {
            // Port 0 makes the system pick a free loopback port, which is read back and released
            // so that OcrServer can listen on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server = OcrJobTests.StartDotnet(true, "OcrServer.dll", url);
            // Reading the first line blocks until the server prints its "Listening on" line, which
            // it writes only after listener.Start, so no test connects before the server accepts
            // requests.
            server.StandardOutput.ReadLine(); // it is listening
            string config = Path.Combine(AppContext.BaseDirectory, "abbyyocr.dll.config");
            // Every single-line value element in the file receives the URL, which is how the
            // ServerUrl setting gets pointed at this server.
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<value>.*</value>", "<value>" + url + "</value>"));
        }

        public void Dispose()
        {
            // Kill is needed because the server loops forever waiting for requests and never exits
            // on its own.
            server.Kill();
            server.Dispose();
        }
    }

    public class OcrJobTests : IClassFixture<OcrServerFixture>
    {
        readonly string folder, resultFile;

        public OcrJobTests()
        {
            folder = Directory.CreateTempSubdirectory("abbyyocr-test").FullName;
            resultFile = Path.Combine(folder, "result.json");
        }

        /// <summary>
        /// Standard output is redirected only when the caller reads it; abbyyocr is started without
        /// redirection, so its output goes to the test console instead of an unread pipe.
        /// </summary>
        internal static Process StartDotnet(bool readOutput, string program, params string[] arguments)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = readOutput };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program));
            foreach (string argument in arguments)
                start.ArgumentList.Add(argument);
            return Process.Start(start);
        }

        void RunAbbyyOcr(string image, string resultFile, string languages)
        {
            using (Process abbyyocr = StartDotnet(false, "abbyyocr.dll", image, resultFile, languages))
                Assert.True(abbyyocr.WaitForExit(120000), "abbyyocr did not end");
        }

        static List<JsonYandexVision.Line> ReadLines(string resultFile)
        {
            var root = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonYandexVision.RootObject>(File.ReadAllText(resultFile));
            // Only the lines of the first block on the first page of the first result are read.
            return root.results[0].results[0].textDetection.pages[0].blocks[0].lines;
        }

        [Fact]
        public void TurnsBothLinesOfAnImageIntoYandexVisionJson()
        {
            RunAbbyyOcr(Path.Combine(AppContext.BaseDirectory, "twolines.png"), resultFile, "eng+rus");

            List<JsonYandexVision.Line> lines = ReadLines(resultFile);
            // Each recognised line must come back as one word whose text is the whole line, for
            // example "Quick brown fox" rather than three words.
            Assert.Equal(new[] { "Quick brown fox", "Быстрая лиса" }, lines.Select(line => line.words[0].text));
            foreach (JsonYandexVision.Line line in lines)
            {
                List<JsonYandexVision.Vertex3> corners = line.words.Single().boundingBox.vertices;
                int[] x = corners.Select(corner => int.Parse(corner.x)).ToArray(), y = corners.Select(corner => int.Parse(corner.y)).ToArray();
                // Vertices run top-left, top-right, bottom-right, bottom-left, so vertices 0 and 3
                // share the left x and vertices 1 and 2 share the right x.
                Assert.True(x[0] == x[3] && x[1] == x[2] && x[0] < x[1], "left and right edges");
                Assert.True(y[0] == y[1] && y[2] == y[3] && y[0] < y[2], "top and bottom edges");
            }
            Assert.True(File.Exists(Path.Combine(folder, ".end")));
        }

        [Fact]
        public void RecognisesEnglishWhenNoKnownLanguageIsGiven()
        {
            // "deu" is not one of the two languages the server maps, yet the first line must still
            // be recognised as English.
            RunAbbyyOcr(Path.Combine(AppContext.BaseDirectory, "twolines.png"), resultFile, "deu");

            Assert.Equal("Quick brown fox", ReadLines(resultFile)[0].words[0].text);
        }

        [Fact]
        public void WritesOnlyTheEndFileWhenTheImageIsMissing()
        {
            RunAbbyyOcr(Path.Combine(folder, "missing.png"), resultFile, "eng");

            // Even when the image cannot be opened, abbyyocr must still write ".end" beside the
            // result path and must not create the result file.
            Assert.True(File.Exists(Path.Combine(folder, ".end")));
            Assert.False(File.Exists(resultFile));
        }

        [Fact]
        public void EndsWhenTheServiceFailsToRecogniseTheImage()
        {
            string notes = Path.Combine(folder, "notes.txt");
            // A text file uploads without error, but tesseract cannot read it, so the server marks
            // the task ProcessingFailed, and abbyyocr must still end without writing a result.
            File.WriteAllText(notes, "not an image");

            RunAbbyyOcr(notes, resultFile, "eng");

            Assert.True(File.Exists(Path.Combine(folder, ".end")));
            Assert.False(File.Exists(resultFile));
        }
    }
}
