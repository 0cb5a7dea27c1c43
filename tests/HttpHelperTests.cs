/*
 * Tests HttpHelper's query parsing, its Basic authentication extension and its two asynchronous
 * request methods against a local TestServer whose Echo handler reflects each request back. Each
 * request reports through plain delegates: a result or stream callback on success, an error
 * callback on failure, and then a completed callback when one is given. Calls logs these in order
 * and releases Wait when completion arrives, and the state object passed with each request comes
 * back to every callback to tell the log entries apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace DalsaBex.Tests
{
    public class HttpHelperTests
    {
        [Fact]
        public void ParseParamsSplitsOnTheFirstEqualsAndDecodes()
        {
            // The leading ? is skipped, each pair splits at its first =, a key without = maps to
            // null, and keys and values are URL-decoded with + read as a space.
            var parsed = HttpHelper.ParseParams("?a=1&b=x=y&c&n%20m=v+w%26");
            Assert.Equal("1", parsed["a"]);
            Assert.Equal("x=y", parsed["b"]);
            Assert.Null(parsed["c"]);
            Assert.Equal("v w&", parsed["n m"]);
            Assert.Equal(4, parsed.Count);
            // A trailing & adds no entry.
            Assert.Equal("1", HttpHelper.ParseParams("a=1&")["a"]);
            Assert.Throws<ArgumentNullException>(() => HttpHelper.ParseParams(""));
        }

        [Fact]
        public void AuthenticateSetsOneBasicHeader()
        {
            var headers = new Dictionary<string, string> { { "AUTHORIZATION", "old" } };
            // Authenticate returns the same dictionary so calls can be chained, and it replaces
            // the existing AUTHORIZATION entry instead of adding a second one; the value is the
            // Basic scheme followed by the encoded credentials.
            Assert.Same(headers, headers.Authenticate("u", "p"));
            Assert.Equal("Basic dTpw", headers["AUTHORIZATION"]);
            Assert.Single(headers);
        }

        /// <summary>Echoes what it received as XML, or answers /text as plain text and /missing with 404.</summary>
        static void Echo(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            if (path == "/missing") { TestServer.Answer(context, 404, "gone"); return; }
            var body = TestServer.Body(context);
            if (path == "/text") { TestServer.Answer(context, 200, "plain " + context.Request.HttpMethod + " " + body); return; }
            // The XML echo carries the method, Accept, Authorization and Content-Type that the
            // server saw, so the POST check can tell which header each argument of Request fills;
            // an empty body adds no child element.
            var echo = new XElement("echo",
                new XAttribute("method", context.Request.HttpMethod),
                new XAttribute("accept", context.Request.Headers["Accept"] ?? ""),
                new XAttribute("auth", context.Request.Headers["Authorization"] ?? ""),
                new XAttribute("type", context.Request.ContentType ?? ""),
                body.Length > 0 ? XElement.Parse(body) : null);
            TestServer.Answer(context, 200, echo.ToString());
        }

        /// <summary>Records the callbacks of one request, in order, and waits for completion.</summary>
        class Calls
        {
            public readonly List<string> Log = new List<string>();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public object Result;

            /// <summary>
            /// Done is set only in Completed, so Wait suits requests that pass a completed
            /// callback; the s2 request passes none and is polled on Log instead.
            /// </summary>
            public void Callback(object result, object state) { Result = result; Log.Add("callback " + state); }
            public void Stream(Stream stream, object state) { Result = new StreamReader(stream).ReadToEnd(); Log.Add("stream " + state); }
            public void Error(Exception error, object state) { Result = error; Log.Add("error " + state); }
            public void Completed(object state) { Log.Add("completed " + state); Done.Set(); }
            public void Wait() { Assert.True(Done.Wait(10000)); }
        }

        [Fact]
        public void RequestSendsVerbHeadersAndBodyAndAnswersTheCallbacks()
        {
            using (var server = new TestServer(Echo))
            {
                var post = new Calls();
                var headers = new Dictionary<string, string>().Authenticate("u", "p");
                // requestContentType is sent as Content-Type and responseContentType as Accept;
                // the XElement is sent as the body, and the reply reaches the callback parsed as
                // an XElement.
                HttpHelper.Request(new Uri(server.Url + "echo"), HttpMethod.POST, headers, ContentTypes.UTF8, ContentTypes.XML,
                    new XElement("item", "x"), post.Callback, post.Error, post.Completed, "s1");
                post.Wait();
                Assert.Equal(new[] { "callback s1", "completed s1" }, post.Log);
                var echo = (XElement)post.Result;
                Assert.Equal("POST", (string)echo.Attribute("method"));
                Assert.Equal(ContentTypes.XML, (string)echo.Attribute("accept"));
                Assert.Equal("Basic dTpw", (string)echo.Attribute("auth"));
                Assert.Equal(ContentTypes.UTF8, (string)echo.Attribute("type"));
                Assert.Equal("x", (string)echo.Element("item"));

                var get = new Calls();
                // No completed callback is passed, so only the stream callback is logged; a stream
                // callback receives the raw response body.
                HttpHelper.Request(uri: new Uri(server.Url + "text"), method: HttpMethod.GET, requestHeaders: null,
                    requestContentType: ContentTypes.JSON, responseContentType: ContentTypes.JSON, state: "s2",
                    callback: get.Stream, errorCallback: get.Error);
                Assert.True(SpinWait.SpinUntil(() => get.Log.Count > 0, 10000));
                // The GET carries no body, which leaves the trailing space.
                Assert.Equal("plain GET ", get.Result);
                Assert.Equal(new[] { "stream s2" }, get.Log);

                var notXml = new Calls();
                HttpHelper.Request(new Uri(server.Url + "text"), HttpMethod.GET, null, null, null, null, notXml.Callback, notXml.Error, notXml.Completed, "s3");
                notXml.Wait();
                // Plain text given to an XML result callback fails to parse; the XmlException goes
                // to the error callback, completed still follows, and the result callback never
                // runs.
                Assert.IsType<XmlException>(notXml.Result);
                Assert.Equal(new[] { "error s3", "completed s3" }, notXml.Log);

                var missing = new Calls();
                HttpHelper.Request(new Uri(server.Url + "missing"), HttpMethod.DELETE, null, null, null, new XElement("x"), missing.Callback, missing.Error, missing.Completed, "s4");
                missing.Wait();
                // A 404 arrives as a WebException whose Response keeps the status code.
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)((WebException)missing.Result).Response).StatusCode);
                Assert.Equal(new[] { "error s4", "completed s4" }, missing.Log);
            }
        }

        [Fact]
        public void WebRequestWritesAndReadsThroughItsStreamCallbacks()
        {
            using (var server = new TestServer(Echo))
            {
                var post = new Calls();
                // The writer callback receives the request stream; AutoFlush pushes the bytes into
                // it without disposing the stream.
                HttpHelper.WebRequest(server.Url + "text", HttpMethod.PUT, "text/plain", ContentTypes.FormUrlEncoded,
                    (stream, state) => new StreamWriter(stream) { AutoFlush = true }.Write("a=1"),
                    post.Stream, post.Error, post.Completed, "s5");
                post.Wait();
                Assert.Equal("plain PUT a=1", post.Result);
                Assert.Equal(new[] { "stream s5", "completed s5" }, post.Log);

                var missing = new Calls();
                // This overload takes no writer callback, so nothing is written for the GET.
                HttpHelper.WebRequest(server.Url + "missing", HttpMethod.GET, null, missing.Stream, missing.Error, missing.Completed, "s6");
                missing.Wait();
                Assert.IsType<WebException>(missing.Result);
                Assert.Equal(new[] { "error s6", "completed s6" }, missing.Log);

                var failing = new Calls();
                // An exception thrown while writing the body is caught and passed to the error
                // callback, followed by completed, and the stream callback is not called.
                HttpHelper.WebRequest(server.Url + "text", HttpMethod.POST, null, null,
                    (stream, state) => { throw new InvalidOperationException("no body"); },
                    failing.Stream, failing.Error, failing.Completed, "s7");
                failing.Wait();
                Assert.IsType<InvalidOperationException>(failing.Result);
                Assert.Equal(new[] { "error s7", "completed s7" }, failing.Log);
            }
        }
    }
}
