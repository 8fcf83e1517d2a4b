// Stand-in for the ABBYY Cloud OCR service, which no machine here reaches. A small console program that
// answers the client in stubs/Abbyy.CloudOcrSdk on the loopback address it is given:
//   dotnet OcrServer.dll http://127.0.0.1:8080/
// It hands the recognition to Debian's tesseract (tesseract-ocr, tesseract-ocr-eng, tesseract-ocr-rus):
// when processing starts, tesseract runs on the uploaded image in the background, the task reads as in
// progress until it ends, then as completed with the URL of its result, FineReader 10 XML built from
// tesseract's TSV output, or as failed when tesseract cannot read the image.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace OcrServer
{
    class OcrTask
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public List<string> DownloadUrls { get; set; } = new List<string>();
    }

    static class Program
    {
        static readonly XNamespace fr = "http://www.abbyy.com/FineReader_xml/FineReader10-schema-v1.xml";
        static readonly ConcurrentDictionary<string, OcrTask> tasks = new ConcurrentDictionary<string, OcrTask>();
        static readonly string folder = Directory.CreateTempSubdirectory("ocrserver").FullName;
        static string prefix;

        static void Main(string[] args)
        {
            prefix = args[0];
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Answer(context));
            }
        }

        /// <summary>
        /// No request's Authorization header is read here, so any application id and password are
        /// accepted, unlike the ABBYY Cloud OCR service, which checks those credentials on every
        /// call.
        /// </summary>
        static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            byte[] body;
            try
            {
                string path = request.Url.AbsolutePath.Substring(new Uri(prefix).AbsolutePath.Length);
                if (path.StartsWith("result/"))
                    body = File.ReadAllBytes(Path.Combine(folder, Path.GetFileName(path) + ".xml"));
                else
                    body = JsonSerializer.SerializeToUtf8Bytes(Act(path, request));
            }
            catch (Exception e)
            {
                context.Response.StatusCode = e is KeyNotFoundException || e is FileNotFoundException ? 404 : 400;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }

        static OcrTask Act(string path, HttpListenerRequest request)
        {
            string id = request.QueryString["taskId"];
            switch (path)
            {
                case "upload":
                    id ??= Guid.NewGuid().ToString("N");
                    using (FileStream image = File.Create(Path.Combine(folder, id)))
                        request.InputStream.CopyTo(image);
                    // An upload that names a known taskId overwrites that task's image file and
                    // replaces the task object, so a task holds one image here, while the ABBYY
                    // service adds each uploaded image to the existing task.
                    return tasks[id] = new OcrTask { Id = id, Status = "Submitted" };
                case "process":
                    OcrTask task = tasks[id];
                    // Only the xml export format and, through TesseractLanguage, only english and
                    // russian are served, whereas the ABBYY service offers many export formats and
                    // recognition languages.
                    if (request.QueryString["exportFormat"] != "xml")
                        throw new ArgumentException("only the xml export format is served");
                    string languages = string.Join("+", request.QueryString["language"].Split(',').Select(TesseractLanguage));
                    task.Status = "InProgress";
                    Task.Run(() => Recognize(task, languages));
                    return task;
                case "status":
                    return tasks[id];
                default:
                    throw new KeyNotFoundException("no such request: " + path);
            }
        }

        static string TesseractLanguage(string language)
        {
            switch (language)
            {
                case "english": return "eng";
                case "russian": return "rus";
                default: throw new ArgumentException("unknown language: " + language);
            }
        }

        static void Recognize(OcrTask task, string languages)
        {
            try
            {
                var start = new ProcessStartInfo("tesseract") { RedirectStandardOutput = true, RedirectStandardError = true };
                foreach (string argument in new[] { Path.Combine(folder, task.Id), "stdout", "-l", languages, "tsv" })
                    start.ArgumentList.Add(argument);
                using (Process tesseract = Process.Start(start))
                {
                    Task<string> errors = tesseract.StandardError.ReadToEndAsync();
                    string tsv = tesseract.StandardOutput.ReadToEnd();
                    tesseract.WaitForExit();
                    if (tesseract.ExitCode != 0)
                        throw new Exception(errors.Result);
                    ToFineReaderXml(tsv, languages).Save(Path.Combine(folder, task.Id + ".xml"));
                }
                task.DownloadUrls.Add(prefix + "result/" + task.Id);
                task.Status = "Completed";
            }
            catch (Exception e)
            {
                Console.WriteLine("recognition of " + task.Id + " failed: " + e.Message);
                task.Status = "ProcessingFailed";
            }
        }

        // tesseract's TSV has a row for each page (level 1), block (2), paragraph (3), line (4) and word (5):
        // level, page_num, block_num, par_num, line_num, word_num, left, top, width, height, conf, text.
        static XDocument ToFineReaderXml(string tsv, string languages)
        {
            var page = new XElement(fr + "page");
            XElement text = null, par = null, formatting = null;
            foreach (string row in tsv.Split('\n').Skip(1))
            {
                string[] column = row.TrimEnd('\r').Split('\t');
                if (column.Length < 12)
                    continue;
                int l = int.Parse(column[6]), t = int.Parse(column[7]), r = l + int.Parse(column[8]), b = t + int.Parse(column[9]);
                switch (column[0])
                {
                    case "1":
                        page.Add(new XAttribute("width", r), new XAttribute("height", b));
                        break;
                    case "2":
                        text = new XElement(fr + "text");
                        page.Add(Boxed(new XElement(fr + "block", new XAttribute("blockType", "Text"), text), l, t, r, b));
                        break;
                    case "3":
                        par = new XElement(fr + "par");
                        text.Add(par);
                        break;
                    case "4":
                        formatting = new XElement(fr + "formatting");
                        par.Add(Boxed(new XElement(fr + "line", formatting), l, t, r, b));
                        break;
                    case "5":
                        string word = column[11].Trim();
                        if (word.Length == 0)
                            break;
                        if (formatting.HasElements)
                            formatting.Add(new XElement(fr + "charParams", " "));
                        for (int i = 0; i < word.Length; i++)
                            formatting.Add(Boxed(new XElement(fr + "charParams", word[i]), l + (r - l) * i / word.Length, t, l + (r - l) * (i + 1) / word.Length, b));
                        break;
                }
            }
            return new XDocument(new XElement(fr + "document", new XAttribute("version", "1.0"), new XAttribute("producer", "OcrServer"), new XAttribute("languages", languages), page));
        }

        static XElement Boxed(XElement element, int l, int t, int r, int b)
        {
            element.Add(new XAttribute("l", l), new XAttribute("t", t), new XAttribute("r", r), new XAttribute("b", b));
            return element;
        }
    }
}
