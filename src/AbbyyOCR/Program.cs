/*
 * Entry point that sends one image to the cloud OCR service, waits for its XML result and rewrites
 * it as JSON in the JsonYandexVision shape. Main stores the command-line values in static fields,
 * starts Processed on a second thread and blocks on resetevent. Processed configures
 * RestServiceClient, uploads and polls the task, deserializes the downloaded XML with Serializer
 * and writes the JSON. On success or failure alike, Processed then writes a marker file named .end
 * beside the result file and sets the event, so Main returns only after the worker is done.
 */
using Abbyy.CloudOcrSdk;
using AbbyyOCR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace AbbyyOCR
{
    static class Program
    {
        /// <summary>
        /// Set by Main before the worker thread starts, then read by Processed and
        /// GetProcessingSettings.
        /// </summary>
        static string imageFile;
        static string resultFile;
        static string languages;

        [STAThread]
        static void Main()
        {
            try
            {
                // GetCommandLineArgs puts the executable path at index 0, so the image path,
                // result path and language string are indexes 1 to 3. With fewer than three
                // arguments the indexing throws, the catch takes it, and Main returns without
                // starting the worker.
                string[] args = Environment.GetCommandLineArgs();
                imageFile = args[1];
                resultFile = args[2];
                languages = args[3];
                // Clears the signal so WaitOne blocks until Processed reaches its finally block.
                resetevent.Reset();
                new Thread(Processed).Start();
                resetevent.WaitOne();
            }
            catch
            { }
        }

        static void Processed()
        {
            try
            {
                var data = new AbbyyOCR.JsonYandexVision.RootObject();
                ProcessingSettings processingSettings = GetProcessingSettings();
                RestServiceClient restClient = new RestServiceClient();
                restClient.IsSecureConnection = true;
                restClient.ServerUrl = Properties.Settings.Default.ServerUrl;
                restClient.Proxy = WebRequest.GetSystemWebProxy();
                restClient.RequestAuthSetup = new BasicRequestAuthSetup();
                restClient.ApplicationId = "<application-id>";
                restClient.Password = "<password>";
                // The returned task id is what StartProcessingTask and every later status request
                // use.
                OcrSdkTask task = restClient.UploadAndAddFileToTask(imageFile, null);
                restClient.StartProcessingTask(task.Id, processingSettings);

                // Polls once a second while the status is Submitted, Queued or InProgress; any
                // other status ends the loop, and there is no limit on how long it waits.
                while (true)
                {
                    task = restClient.GetTaskStatus(task.Id);
                    if (task.Status != TaskStatus.Submitted && task.Status != TaskStatus.Queued && task.Status != TaskStatus.InProgress)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                // GetTempFileName creates an empty file, and it is filled only for a Completed
                // task. For any other final status the empty text makes deserialization throw,
                // nothing is written to resultFile, and only the finally block runs.
                string tempFile = System.IO.Path.GetTempFileName();
                if (task.Status == TaskStatus.Completed)
                {
                    // Only the first download URL is fetched, which holds the XML output requested
                    // in GetProcessingSettings.
                    restClient.DownloadUrl(task.DownloadUrls[0], tempFile);
                }
                var xml = AbbyyOCR.Serializer.Deserialize<AbbyyOCR.XML.Document>(File.ReadAllText(tempFile, Encoding.UTF8));

                // Builds a fixed spine of one Result, one Result2, one Page and one Block. Every
                // recognized line is added to that single Block, so the JSON never holds more than
                // one page or block.
                data.results = new List<AbbyyOCR.JsonYandexVision.Result>();
                var result = new AbbyyOCR.JsonYandexVision.Result();
                result.results = new List<AbbyyOCR.JsonYandexVision.Result2>();
                data.results.Add(result);
                var detectionResult = new AbbyyOCR.JsonYandexVision.Result2();
                detectionResult.textDetection = new AbbyyOCR.JsonYandexVision.TextDetection();
                detectionResult.textDetection.pages = new List<AbbyyOCR.JsonYandexVision.Page>();
                result.results.Add(detectionResult);
                var resultPage = new AbbyyOCR.JsonYandexVision.Page();
                resultPage.blocks = new List<AbbyyOCR.JsonYandexVision.Block>();
                detectionResult.textDetection.pages.Add(resultPage);
                var resultBlock = new AbbyyOCR.JsonYandexVision.Block();
                resultBlock.lines = new List<AbbyyOCR.JsonYandexVision.Line>();
                resultPage.blocks.Add(resultBlock);
                // Blocks with no text element and paragraphs with no line elements are skipped.
                // Each formatting run of a line becomes its own JSON Line that holds exactly one
                // Word.
                foreach (var block in xml.Page.Block)
                {
                    if (block.Text == null)
                        continue;
                    foreach (var par in block.Text.Par)
                    {
                        if (par.Line == null)
                            continue;
                        foreach (var line in par.Line)
                        {
                            foreach (var formatting in line.Formatting)
                            {
                                var resultLine = new AbbyyOCR.JsonYandexVision.Line();
                                resultLine.words = new List<AbbyyOCR.JsonYandexVision.Word>();
                                StringBuilder wordText = new StringBuilder();
                                // Concatenates the character texts, using a space when Text is
                                // null so that the character still takes one position; characters
                                // H, i, null, A give "Hi A".
                                foreach (var charParams in formatting.CharParams)
                                {
                                    wordText.Append(charParams.Text ?? " ");
                                }
                                var resultWord = new AbbyyOCR.JsonYandexVision.Word() { boundingBox = new AbbyyOCR.JsonYandexVision.BoundingBox3() { vertices = new List<JsonYandexVision.Vertex3>() }, text = wordText.ToString() };
                                // All four vertices come from the line's rectangle, not from the
                                // characters, so every run on the same line gets the same box,
                                // listed in the order (l,t), (r,t), (r,b), (l,b).
                                resultWord.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.L, y = line.T });
                                resultWord.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.R, y = line.T });
                                resultWord.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.R, y = line.B });
                                resultWord.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.L, y = line.B });
                                resultLine.words.Add(resultWord);
                                resultBlock.lines.Add(resultLine);
                            }
                        }
                    }
                }
                // Default serialization writes unset members as null or zero, for example line
                // boundingBox, word languages and confidence, and page width and height.
                File.WriteAllText(resultFile, JsonConvert.SerializeObject(data));
            }
            catch
            { }
            finally
            {
                try
                {
                    // The marker is written whether or not the JSON was. For a bare file name,
                    // GetDirectoryName returns an empty string and the marker lands in the working
                    // directory.
                    var filename = Path.Combine(Path.GetDirectoryName(resultFile), ".end");
                    File.WriteAllText(filename, "end");
                }
                catch
                { }
                // Set after the marker write, so Main cannot return before the marker exists.
                resetevent.Set();
            }
        }

        /// <summary>
        /// Created unsignaled and shared by both threads: Main waits on it and Processed sets it.
        /// </summary>
        static ManualResetEvent resetevent = new ManualResetEvent(false);

        static ProcessingSettings GetProcessingSettings()
        {
            ProcessingSettings processingSettings = new ProcessingSettings();
            // Reads the languages field, so Main must have set it before Processed runs.
            processingSettings.SetLanguage(getLanguages(languages));
            processingSettings.SetOutputFormat(Abbyy.CloudOcrSdk.OutputFormat.Xml);
            return processingSettings;
        }

        /// <summary>
        /// Maps substrings of the argument to names for SetLanguage, with english always listed
        /// first. For example, "rus+eng" gives "english,russian", and "deu" matches nothing and
        /// falls back to "english". Matching is case-sensitive, so "ENG" is not recognized.
        /// </summary>
        private static string getLanguages(string lang)
        {
            List<string> strings = new List<string>();
            if (lang.Contains("eng"))
                strings.Add("english");
            if (lang.Contains("rus"))
                strings.Add("russian");
            if (strings.Count == 0)
                return "english";
            return String.Join(",", strings);
        }

    }
}
