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
        static string imageFile;
        static string resultFile;
        static string languages;

        [STAThread]
        static void Main()
        {
            try
            {
                string[] args = Environment.GetCommandLineArgs();
                imageFile = args[1];
                resultFile = args[2];
                languages = args[3];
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
                OcrSdkTask task = restClient.UploadAndAddFileToTask(imageFile, null);
                restClient.StartProcessingTask(task.Id, processingSettings);

                while (true)
                {
                    task = restClient.GetTaskStatus(task.Id);
                    if (task.Status != TaskStatus.Submitted && task.Status != TaskStatus.Queued && task.Status != TaskStatus.InProgress)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                string tempFile = System.IO.Path.GetTempFileName();
                if (task.Status == TaskStatus.Completed)
                {
                    restClient.DownloadUrl(task.DownloadUrls[0], tempFile);
                }
                var xml = AbbyyOCR.Serializer.Deserialize<AbbyyOCR.XML.Document>(File.ReadAllText(tempFile, Encoding.UTF8));

                data.results = new List<AbbyyOCR.JsonYandexVision.Result>();
                var object_ = new AbbyyOCR.JsonYandexVision.Result();
                object_.results = new List<AbbyyOCR.JsonYandexVision.Result2>();
                data.results.Add(object_);
                var object2 = new AbbyyOCR.JsonYandexVision.Result2();
                object2.textDetection = new AbbyyOCR.JsonYandexVision.TextDetection();
                object2.textDetection.pages = new List<AbbyyOCR.JsonYandexVision.Page>();
                object_.results.Add(object2);
                var object3 = new AbbyyOCR.JsonYandexVision.Page();
                object3.blocks = new List<AbbyyOCR.JsonYandexVision.Block>();
                object2.textDetection.pages.Add(object3);
                var object4 = new AbbyyOCR.JsonYandexVision.Block();
                object4.lines = new List<AbbyyOCR.JsonYandexVision.Line>();
                object3.blocks.Add(object4);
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
                                var object5 = new AbbyyOCR.JsonYandexVision.Line();
                                object5.words = new List<AbbyyOCR.JsonYandexVision.Word>();
                                StringBuilder B = new StringBuilder();
                                foreach (var syms in formatting.CharParams)
                                {
                                    B.Append((syms.Text ?? " "));
                                }
                                var object6 = new AbbyyOCR.JsonYandexVision.Word() { boundingBox = new AbbyyOCR.JsonYandexVision.BoundingBox3() { vertices = new List<JsonYandexVision.Vertex3>() }, text = B.ToString() };
                                object6.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.L, y = line.T });
                                object6.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.R, y = line.T });
                                object6.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.R, y = line.B });
                                object6.boundingBox.vertices.Add(new AbbyyOCR.JsonYandexVision.Vertex3() { x = line.L, y = line.B });
                                object5.words.Add(object6);
                                object4.lines.Add(object5);
                            }
                        }
                    }
                }
                var str = JsonConvert.SerializeObject(data);
                File.WriteAllText(resultFile, str);
            }
            catch
            { }
            finally
            {
                try
                {
                    var filename = Path.Combine(Path.GetDirectoryName(resultFile), ".end");
                    File.WriteAllText(filename, "end");
                }
                catch
                { }
                resetevent.Set();
            }
        }

        static ManualResetEvent resetevent = new ManualResetEvent(false);

        static ProcessingSettings GetProcessingSettings()
        {
            ProcessingSettings processingSettings = new ProcessingSettings();
            processingSettings.SetLanguage(getLanguages(languages));
            processingSettings.SetOutputFormat(Abbyy.CloudOcrSdk.OutputFormat.Xml);
            return processingSettings;
        }

        private static string getLanguages(string lang)
        {
            List<string> strings = new List<string>();
            if (lang.Contains("eng"))
                strings.Add("english");
            if (lang.Contains("rus"))
                strings.Add("russian");
            if (strings.Count == 0)
                return "english";
            return String.Join(",", strings.ToArray());
        }

    }
}
