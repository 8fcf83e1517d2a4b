// Stand-in that replaces ABBYY's Cloud OCR SDK client (Abbyy.CloudOcrSdk), which cannot be had here.
// It holds only what abbyyocr calls, and talks to ServerUrl in a plain HTTP protocol of its own:
//   POST {ServerUrl}upload[?taskId=ID]                           body: the image file's bytes
//   POST {ServerUrl}process?taskId=ID&language=L1,L2&exportFormat=xml
//   GET  {ServerUrl}status?taskId=ID
// each answered with the task as JSON: {"Id":"...","Status":"InProgress","DownloadUrls":["..."]}.
// stubs/OcrServer answers it on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Abbyy.CloudOcrSdk
{
    public enum TaskStatus { Submitted, Queued, InProgress, Completed, ProcessingFailed, Deleted, NotEnoughCredits }

    /// <summary>
    /// Only Xml exists in this stub, while the OutputFormat of ABBYY's Cloud OCR SDK also lists
    /// other export formats, such as plain text, rtf, docx and searchable pdf.
    /// </summary>
    public enum OutputFormat { Xml }

    public class OcrSdkTask
    {
        public string Id { get; set; }
        public TaskStatus Status { get; set; }
        public List<string> DownloadUrls { get; set; }
    }

    public class ProcessingSettings
    {
        string language = "english";
        OutputFormat outputFormat = OutputFormat.Xml;

        public void SetLanguage(string language) { this.language = language; }

        public void SetOutputFormat(OutputFormat outputFormat) { this.outputFormat = outputFormat; }

        internal string AsQuery()
        {
            return "&language=" + Uri.EscapeDataString(language) + "&exportFormat=" + outputFormat.ToString().ToLowerInvariant();
        }
    }

    public class BasicRequestAuthSetup
    {
        public void Run(HttpRequestMessage request, string userName, string password)
        {
            string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        }
    }

    public class RestServiceClient
    {
        static readonly JsonSerializerOptions taskJson = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
        HttpClient client;

        public bool IsSecureConnection { get; set; } // the scheme is the one ServerUrl names
        public string ServerUrl { get; set; }
        public IWebProxy Proxy { get; set; }
        public BasicRequestAuthSetup RequestAuthSetup { get; set; }
        public string ApplicationId { get; set; }
        public string Password { get; set; }

        public OcrSdkTask UploadAndAddFileToTask(string filePath, string taskId)
        {
            string query = taskId == null ? "" : "?taskId=" + Uri.EscapeDataString(taskId);
            return ReadTask(HttpMethod.Post, "upload" + query, new ByteArrayContent(File.ReadAllBytes(filePath)));
        }

        public OcrSdkTask StartProcessingTask(string taskId, ProcessingSettings settings)
        {
            return ReadTask(HttpMethod.Post, "process?taskId=" + Uri.EscapeDataString(taskId) + settings.AsQuery(), null);
        }

        public OcrSdkTask GetTaskStatus(string taskId)
        {
            return ReadTask(HttpMethod.Get, "status?taskId=" + Uri.EscapeDataString(taskId), null);
        }

        public void DownloadUrl(string url, string outputFile)
        {
            using (HttpResponseMessage response = Send(HttpMethod.Get, url, null))
            using (FileStream file = File.Create(outputFile))
            {
                response.Content.ReadAsStream().CopyTo(file);
            }
        }

        OcrSdkTask ReadTask(HttpMethod method, string path, HttpContent content)
        {
            using (HttpResponseMessage response = Send(method, ServerUrl + path, content))
            {
                return JsonSerializer.Deserialize<OcrSdkTask>(response.Content.ReadAsStream(), taskJson);
            }
        }

        HttpResponseMessage Send(HttpMethod method, string url, HttpContent content)
        {
            client ??= new HttpClient(new HttpClientHandler { Proxy = Proxy, UseProxy = Proxy != null });
            var request = new HttpRequestMessage(method, url) { Content = content };
            RequestAuthSetup?.Run(request, ApplicationId, Password);
            HttpResponseMessage response = client.Send(request);
            response.EnsureSuccessStatusCode();
            return response;
        }
    }
}
