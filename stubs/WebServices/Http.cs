// Stand-in for the social networks' web services: the HTTP side. A request as the proxy read it,
// the answer a handler gives, and the reading and writing of both on a connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace WebServices
{
    public class Request
    {
        public string Method;
        public Uri Url;
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> Query { get { return ParseForm(Url.Query.TrimStart('?')); } }

        /// <summary>The url-encoded form of the body, or the named parts of a multipart body.</summary>
        public Dictionary<string, string> Form
        {
            get
            {
                var type = Header("Content-Type") ?? "";
                if (!type.StartsWith("multipart/form-data")) return ParseForm(Encoding.UTF8.GetString(Body));
                return Parts().Where(p => p.FileName == null).ToDictionary(p => p.Name, p => Encoding.UTF8.GetString(p.Data));
            }
        }

        /// <summary>The query's and the form's values together, as a service reads its parameters.</summary>
        public Dictionary<string, string> Parameters
        {
            get
            {
                var all = Query;
                foreach (var pair in Form) all[pair.Key] = pair.Value;
                return all;
            }
        }

        public string Cookie(string name)
        {
            return (Header("Cookie") ?? "").Split(';').Select(c => c.Trim().Split(new[] { '=' }, 2))
                .Where(c => c.Length == 2 && c[0] == name).Select(c => c[1]).FirstOrDefault();
        }

        public class Part
        {
            public string Name, FileName;
            public byte[] Data;
        }

        /// <summary>The parts of a multipart/form-data body.</summary>
        public List<Part> Parts()
        {
            var boundary = "--" + Header("Content-Type").Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            var text = Encoding.Latin1.GetString(Body);
            var parts = new List<Part>();
            foreach (var chunk in text.Split(boundary).Skip(1))
            {
                var split = chunk.IndexOf("\r\n\r\n");
                if (split < 0) continue;
                var head = chunk.Substring(0, split);
                var data = chunk.Substring(split + 4);
                if (data.EndsWith("\r\n")) data = data.Substring(0, data.Length - 2);
                parts.Add(new Part
                {
                    Name = Attribute(head, "name"),
                    FileName = Attribute(head, "filename"),
                    Data = Encoding.Latin1.GetBytes(data)
                });
            }
            return parts;
        }

        private static string Attribute(string head, string name)
        {
            var at = head.IndexOf(" " + name + "=\"");
            if (at < 0) return null;
            at += name.Length + 3;
            return head.Substring(at, head.IndexOf('"', at) - at);
        }

        public static Dictionary<string, string> ParseForm(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in text.Split('&').Where(p => p.Length > 0))
            {
                var bits = pair.Split(new[] { '=' }, 2);
                values[WebUtility.UrlDecode(bits[0])] = bits.Length > 1 ? WebUtility.UrlDecode(bits[1]) : "";
            }
            return values;
        }

        internal static Request Read(Stream stream, string scheme, string authority)
        {
            var line = ReadLine(stream);
            if (string.IsNullOrEmpty(line)) return null;
            var words = line.Split(' ');
            var request = new Request { Method = words[0] };
            string header;
            while (!string.IsNullOrEmpty(header = ReadLine(stream)))
            {
                var colon = header.IndexOf(':');
                request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
            }
            var target = words[1];
            request.Url = request.Method == "CONNECT" ? new Uri("https://" + target)
                : target.StartsWith("/") ? new Uri(scheme + "://" + (authority ?? request.Header("Host")) + target)
                : new Uri(target);

            var body = new MemoryStream();
            if ((request.Header("Transfer-Encoding") ?? "").Contains("chunked"))
            {
                int size;
                while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0], 16)) > 0)
                {
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
                // Chunk extensions after the size are dropped, and trailer lines after the last
                // chunk are read and discarded rather than added to the headers.
                while (!string.IsNullOrEmpty(ReadLine(stream))) { }
            }
            else if (request.Header("Content-Length") != null)
            {
                Copy(stream, body, int.Parse(request.Header("Content-Length")));
            }
            request.Body = body.ToArray();
            return request;
        }

        private static void Copy(Stream from, Stream to, int count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                var read = from.Read(buffer, 0, Math.Min(count, buffer.Length));
                if (read == 0) throw new EndOfStreamException();
                to.Write(buffer, 0, read);
                count -= read;
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType = "text/html; charset=utf-8";
        public byte[] Body = new byte[0];
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Response Text(string text, string contentType = "text/html; charset=utf-8", int status = 200)
        {
            return new Response { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Response Json(object value, int status = 200)
        {
            return Text(JsonSerializer.Serialize(value), "application/json", status);
        }

        public static Response Form(string text, int status = 200)
        {
            return Text(text, "application/x-www-form-urlencoded", status);
        }

        public static Response Redirect(string location)
        {
            var response = new Response { Status = 302 };
            response.Headers["Location"] = location;
            return response;
        }

        internal void Write(Stream stream)
        {
            var head = new StringBuilder();
            // Reason phrases come in only three kinds: any 3xx reads Found, and every status but
            // 200 and 3xx reads Error, 201 and 404 included. HTTP gives each code its own phrase,
            // such as Created or Not Found.
            head.Append("HTTP/1.1 " + Status + " " + (Status == 200 ? "OK" : Status / 100 == 3 ? "Found" : "Error") + "\r\n");
            // Every answer carries Connection: close, so the connection is never kept open for a
            // second request, unlike an HTTP/1.1 server's default.
            head.Append("Content-Type: " + ContentType + "\r\nContent-Length: " + Body.Length + "\r\nConnection: close\r\n");
            foreach (var header in Headers) head.Append(header.Key + ": " + header.Value + "\r\n");
            var bytes = Encoding.ASCII.GetBytes(head.Append("\r\n").ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(Body, 0, Body.Length);
            stream.Flush();
        }
    }
}
