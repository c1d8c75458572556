// Stand-in for the Krystalware upload helper (no registry serves it): only the members the voice
// message helper calls, a multipart/form-data POST of form fields and files.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace Krystalware.UploadHelper
{
    public class UploadFile
    {
        public UploadFile(string fileName, string fieldName)
        {
            FileName = fileName;
            FieldName = fieldName;
            Data = File.ReadAllBytes(fileName);
        }

        public string FileName { get; }
        public string FieldName { get; }
        public byte[] Data { get; }
    }

    public static class HttpUploadHelper
    {
        /// <summary>Posts the fields and files as multipart/form-data and returns the answer's body.</summary>
        public static string Upload(string url, UploadFile[] files, NameValueCollection form)
        {
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            var body = new MemoryStream();
            Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); };
            foreach (string key in form.AllKeys)
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"\r\n\r\n" + form[key] + "\r\n");
            foreach (UploadFile file in files)
            {
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.FieldName + "\"; filename=\"" + Path.GetFileName(file.FileName) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                body.Write(file.Data, 0, file.Data.Length);
                write("\r\n");
            }
            write("--" + boundary + "--\r\n");
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] data = body.ToArray();
            request.ContentLength = data.Length;
            using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
    }
}
