/*
 * Sends HTTP requests asynchronously and hands results back through caller-supplied delegates, and
 * also builds Basic authorization headers and splits query strings. The full Request overload
 * stores callbacks, body and state in a private HttpWrapper, configures the HttpWebRequest and
 * queues BeginRequest on the thread pool. Non-GET verbs then go through CompleteGetRequestStream,
 * which writes an XElement body, before CompleteGetResponse passes on either the raw response
 * stream or the parsed XML. The caller's state travels as AsyncState, so each callback receives
 * it. The WebRequest overloads follow the same chain using closures and let the caller write the
 * body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Resources;
using System.Windows;
using Microsoft.Phone.Net.NetworkInformation;
using System.Threading;

namespace DalsaBex
{
    public static class HttpHelper
    {
        /// <summary>
        /// Carries one request's settings and callbacks across the asynchronous Begin/End steps; a
        /// new instance is made for each call, so requests share no state.
        /// </summary>
        private class HttpWrapper
        {
            public HttpWebRequest Request { get; set; }
            public object RequestObject { get; set; }
            public object ResponseObject { get; set; }
            /// <summary>
            /// When set, the response stream goes to this delegate and Callback is not used; the
            /// stream is disposed as soon as the delegate returns, so it must be read inside it.
            /// </summary>
            public Action<Stream, object> StreamCallback { get; set; }
            public Action<object, object> Callback { get; set; }
            public Action<Exception, object> ErrorCallback { get; set; }
            /// <summary>
            /// Called last, after either the data callback or ErrorCallback.
            /// </summary>
            public Action<object> CompletedCallback { get; set; }
            public object State { get; set; }
            public HttpMethod Method { get; set; }
            public string ContentType { get; set; }
            public string Accept { get; set; }

            /// <summary>
            /// Called when the request has been opened and is ready for write and read
            /// </summary>
            public void CompleteGetRequestStream(IAsyncResult async)
            {
    
                try
                {

                    // A null RequestObject sends no body: the request stream is closed empty before
                    // BeginGetResponse.
                    if (RequestObject != null)
                    {
                        using (Stream requestStream = Request.EndGetRequestStream(async))
                        {
                            // Only an object whose type name contains XElement is written, and
                            // SaveXElement serializes it as XML with XElement.Save.
                            if (RequestObject.GetType().Name.Contains("XElement"))
                                SaveXElement(requestStream, RequestObject);

                            // Leaving the using block closes the request stream, so the body is
                            // complete before the response is requested below.
                            requestStream.Flush();
                        }
                    }
                    else
                        Request.EndGetRequestStream(async).Close();
                    // State is passed again as AsyncState so CompleteGetResponse hands the same
                    // caller state to its callbacks.
                    Request.BeginGetResponse(CompleteGetResponse, State);
                }
                catch (Exception exc)
                {
                    // A failure here ends the chain because no response is requested, so both the
                    // error and the completion callbacks are raised here instead of in
                    // CompleteGetResponse.
                    if (ErrorCallback != null)
                        ErrorCallback(exc, async.AsyncState);
                    if (CompletedCallback != null)
                        CompletedCallback(async.AsyncState);
                }

            }

            private void SaveXElement(Stream strm, object requestObject)
            {
                XElement el = requestObject as XElement;
                if (el != null)
                    el.Save(strm);
            }

            /// <summary>
            /// Called when the result has been returned by the remote service
            /// </summary>
            public void CompleteGetResponse(IAsyncResult respasync)
            {
                try
                {
                    // EndGetResponse throws for failed connections and for error status codes
                    // (WebException), which the catch below routes to ErrorCallback.
                    WebResponse webResponse = Request.EndGetResponse(respasync);

                    using (Stream responseStream = webResponse.GetResponseStream())
                    {
                        if (StreamCallback != null)
                            StreamCallback(responseStream, respasync.AsyncState);
                        else
                        {
                            // Without a stream callback the whole body is parsed as XML; a body
                            // that is not XML throws and is reported through ErrorCallback.
                            object o = LoadXElement(responseStream);
                            Callback(o, respasync.AsyncState);
                        }
                    }

                }
                catch (Exception exc)
                {
                    if (ErrorCallback != null)
                        ErrorCallback(exc, respasync.AsyncState);
                }


                // Placed outside the try, so it runs after both success and failure.
                if (CompletedCallback != null)
                    CompletedCallback(respasync.AsyncState);
            }

            /// <summary>
            /// Full initialization of the request object and open the request stream.
            /// </summary>
            public void BeginRequest()
            {
                // Only non-GET verbs get a Content-Type and open a request stream; GET goes
                // straight to the response.
                if (Method != HttpMethod.GET)
                {
                    Request.ContentType = ContentType;
                    Request.BeginGetRequestStream(CompleteGetRequestStream, State);
                    return;
                }

                Request.BeginGetResponse(CompleteGetResponse, State);
            }

        }

        /// <summary>
        /// Reads the entire stream as a single XML element; only the object-callback path uses it.
        /// </summary>
        private static object LoadXElement(Stream strm)
        {
            StreamReader sr = new StreamReader(strm);
            return XElement.Load(sr);
        }

        /// <summary>
        /// Append and Http Authentication header to the headers
        /// </summary>
        /// <param name="username">User Name</param>
        /// <param name="password">User Password</param>
        public static IDictionary<string, string> Authenticate(this IDictionary<string, string> headers, string username, string password)
        {
            // Joins the credentials as user:password, then UTF-8 and Base64 encodes them; for
            // example u and p give u:p and the header value Basic dTpw.
            string cred = username + ":" + password;
            var cred64 = Encoding.UTF8.GetBytes(cred);

            cred = Convert.ToBase64String(cred64);
            cred = "Basic " + cred;
            // The indexer replaces any existing AUTHORIZATION entry instead of adding a second
            // one.
            headers["AUTHORIZATION"] = cred;

            // Returns the same dictionary it was given, so calls can be chained.
            return headers;
        }

        /// <summary>
        /// Passes the request object as the request body, returning the contents of the result back into a stream through the callback delegate
        /// </summary>
        /// <param name="host">The host to connect to</param>
        /// <param name="method">HTTP method.</param>
        /// <param name="headers">custom request headers</param>
        /// <param name="contentType">Value for the Content - Type header</param>
        /// <param name="accept">Value for the accepted return content. </param>
        /// <param name="requestObject">Body of the request</param>
        /// <param name="streamCallback">Callback delegate</param>
        /// <param name="errorCallback">Callback for errors</param>
        /// <param name="state">State data</param>
        public static void Request(Uri host,
                                                HttpMethod method,
                                                IDictionary<string, string> headers,
                                                string contentType,
                                                string accept,
                                                object requestObject,
                                                Action<Stream, object> streamCallback,
                                                Action<Exception, object> errorCallback,
                                                Action<object> completedCallback,
                                                object state = null)
        {
            // Stream variant: forwards with a null object callback, so CompleteGetResponse takes
            // the stream path when streamCallback is set.
            Request(host, method, headers, contentType, accept, requestObject, streamCallback, null, errorCallback, completedCallback, state);
        }

        /// <summary>
        /// Passes the XML passed as a XElement[Linq-XML] as the request body, returning the contents of the result as an XElement[Linq-XML] back to 
        /// </summary>
        /// <param name="host">The host to connect to</param>
        /// <param name="method">HTTP method.</param>
        /// <param name="headers">custom request headers</param>
        /// <param name="contentType">Value for the Content - Type header</param>
        /// <param name="accept">Value for the accepted return content. </param>
        /// <param name="requestObject">Body of the request</param>
        /// <param name="callback">Callback delegate</param>
        /// <param name="errorCallback">Callback for errors</param>
        /// <param name="completedCallback">callback for when the result is sent to the server and the response is complete[data or no] </param>
        /// <param name="state">State data</param>
        public static void Request(Uri host,
                                                HttpMethod method,
                                                IDictionary<string, string> headers,
                                                string contentType,
                                                string accept,
                                                object requestObject,
                                                Action<object, object> callback,
                                                Action<Exception, object> errorCallback,
                                                Action<object> completedCallback,
                                                object state = null)
        {
            // XML variant: forwards with a null stream callback, so CompleteGetResponse parses the
            // response with LoadXElement and passes the resulting XElement to callback.
            Request(host, method, headers, contentType, accept, requestObject, null, callback, errorCallback, completedCallback, state);
        }

        /// <summary>
        /// Sends a request without a body, returning the contents of the result back into a stream through the callback delegate
        /// </summary>
        /// <param name="uri">The host to connect to</param>
        /// <param name="method">HTTP method.</param>
        /// <param name="requestHeaders">custom request headers</param>
        /// <param name="requestContentType">Value for the Content - Type header</param>
        /// <param name="responseContentType">Value for the accepted return content. </param>
        /// <param name="state">State data</param>
        /// <param name="callback">Callback delegate</param>
        /// <param name="errorCallback">Callback for errors</param>
        public static void Request(Uri uri,
                                                HttpMethod method,
                                                IDictionary<string, string> requestHeaders,
                                                string requestContentType,
                                                string responseContentType,
                                                object state,
                                                Action<Stream, object> callback,
                                                Action<Exception, object> errorCallback)
        {
            Request(uri, method, requestHeaders, requestContentType, responseContentType, null, callback, null, errorCallback, null, state);
        }

        /// <summary>
        /// Passes the XML passed as a XElement[Linq-XML] as the request body, returning the contents of the result as an XElement[Linq-XML] back to 
        /// </summary>
        /// <param name="host">The host to connect to</param>
        /// <param name="method">HTTP method.</param>
        /// <param name="headers">custom request headers</param>
        /// <param name="contentType">Value for the Content - Type header</param>
        /// <param name="accept">Value for the accepted return content. </param>
        /// <param name="requestObject">Body of the request</param>
        /// <param name="streamCallback"> passes in the data stream to let the receiver load the data.</param>
        /// <param name="callback">Callback delegate</param>
        /// <param name="errorCallback">Callback for errors</param>
        /// <param name="completedCallback">callback for when the result is sent to the server and the response is complete[data or no] </param>
        /// <param name="state">State data</param>
        public static void Request(Uri host,
                                                HttpMethod method,
                                                IDictionary<string, string> headers,
                                                string contentType,
                                                string accept,
                                                object requestObject,
                                                Action<Stream, object> streamCallback,
                                                Action<object, object> callback,
                                                Action<Exception, object> errorCallback,
                                                Action<object> completedCallback,
                                                object state = null)
        {
            // Everything the asynchronous handlers need is copied into the wrapper, since they run
            // later on other threads.
            HttpWrapper wrapper = new HttpWrapper();
            wrapper.Method = method;
            wrapper.StreamCallback = streamCallback;
            wrapper.Callback = callback;
            wrapper.ErrorCallback = errorCallback;
            wrapper.RequestObject = requestObject;
            wrapper.CompletedCallback = completedCallback;
            wrapper.State = state;
            wrapper.ContentType = contentType;
            wrapper.Accept = accept;

            try
            {

                wrapper.Request = HttpWebRequest.Create(host) as HttpWebRequest;
                // The enum name becomes the HTTP verb, so HttpMethod.GET gives GET.
                wrapper.Request.Method = method.ToString();
                // With read buffering on, the response is fully downloaded before its stream is
                // handed to the callbacks.
                wrapper.Request.AllowReadStreamBuffering = true;
                wrapper.Request.Accept = accept;
                // Asks that a cached copy of the response not be returned.
                wrapper.Request.Headers["Pragma"] = "no-cache";
                
                if (headers != null)
                    foreach (var header in headers)
                        wrapper.Request.Headers[header.Key] = header.Value;

                // BeginRequest runs on a thread-pool thread, so the request chain and its
                // callbacks run away from the calling thread; UI work inside them has to be
                // marshalled, for example through a dispatcher.
                ThreadPool.QueueUserWorkItem(o =>
                        wrapper.BeginRequest());
            }
            catch (Exception exc)
            {
                // Errors while creating or configuring the request are reported synchronously on
                // the calling thread, followed by completedCallback.
                if (errorCallback != null)
                    errorCallback(exc, state);
                if (completedCallback != null)
                    completedCallback(state);
            }
        }

        /// <summary>
        /// Splits a query string into URL-decoded name/value pairs, ignoring a leading question
        /// mark.
        /// </summary>
        public static IDictionary<string, string> ParseParams(string paramsString)
        {
            // Null or empty input throws ArgumentNullException rather than returning an empty
            // dictionary.
            if (string.IsNullOrEmpty(paramsString))
                throw new ArgumentNullException("paramsString");

            Dictionary<string, string> parsedValues = new Dictionary<string, string>();

            if (paramsString.StartsWith("?"))
            {
                paramsString = paramsString.Substring(1);
            }

            int n = paramsString.Length;
            int i;
            char ch;
            // Each pass of the outer loop reads one name[=value] segment; the inner loop stops on
            // the ampersand and the outer i++ steps past it. For a=1&b=x=y&c this gives a→1, b→x=y
            // (only the first = splits) and c→null.
            for (i = 0; i < n; i++)
            {
                int s = i;
                // e holds the index of the first = in the segment, or -1 if there is none.
                int e = -1;

                for (; i < n; i++)
                {
                    ch = paramsString[i];
                    if (ch == '=')
                    {
                        if (e < 0)
                        {
                            e = i;
                        }
                    }
                    else if (ch == '&')
                    {
                        break;
                    }
                }

                string name, value;
                if (e >= 0)
                {
                    name = paramsString.Substring(s, e - s);
                    // The value runs from just after the first = up to the ampersand or the end of
                    // the string; for b=x=y with s=4, e=5 and i=9 this is Substring(6, 3), which
                    // is x=y.
                    value = paramsString.Substring(e + 1, i - e - 1);
                }
                else
                {
                    name = paramsString.Substring(s, i - s);
                    // A segment without = yields a null value, which differs from the empty value
                    // produced by name=.
                    value = null;
                }

                // Names and values are decoded before they are stored; Add throws
                // ArgumentException when a decoded name repeats.
                parsedValues.Add(HttpUtility.UrlDecode(name), HttpUtility.UrlDecode(value));
                if (i == n - 1 && paramsString[i] == '&')
                    parsedValues.Add(String.Empty, String.Empty);
            }

            return parsedValues;

        }      

        #region Upcoming Interface [v2]

        /// <summary>
        /// Create a web request and send the return stream back to the response callback
        /// </summary>
        public static void WebRequest(string uri,
                                                        HttpMethod method,
                                                        string accept,
                                                        Action<Stream, object> responseStreamCallback,
                                                        Action<Exception, object> errorCallback,
                                                        Action<object> completedCallback = null,
                                                        object state = null)
        {
            // Response-only form: an empty content type and no body writer, so the request goes
            // straight to BeginGetResponse.
            WebRequest(uri, method, accept, string.Empty, null, responseStreamCallback, errorCallback, completedCallback, state);
        }

        /// <summary>
        /// Create a web requrest and send streaming XML 
        /// </summary>
        public static void WebRequest(string uri,
                                                        HttpMethod method,
                                                        string accept,
                                                        string contentType,
                                                        Action<Stream, object> requestStreamCallback,
                                                        Action<Stream, object> responseStreamCallback,
                                                        Action<Exception, object> errorCallback,
                                                        Action<object> completedCallback = null,
                                                        object state = null)
        {
            var webRequest = System.Net.WebRequest.CreateHttp(uri);

            webRequest.Method = method.ToString();
            // Accept and Content-Type are set only when they are given non-blank values.
            if (!string.IsNullOrWhiteSpace(accept))
                webRequest.Accept = accept;
            if (!string.IsNullOrWhiteSpace(contentType))
                webRequest.ContentType = contentType;

            // Shared by both paths below. The request object arrives as AsyncState, while state is
            // captured from the enclosing method instead of passing through AsyncState.
            AsyncCallback responseHandler = (result) =>
            {
                try
                {
                    var req = result.AsyncState as WebRequest;
                    var resp = req.EndGetResponse(result);

                    // The response stream is disposed when responseStreamCallback returns, so the
                    // callback must finish reading it synchronously.
                    using (Stream strm = resp.GetResponseStream())
                        responseStreamCallback(strm, state);
                }
                catch (Exception exc)
                {
                    if (errorCallback != null)
                        errorCallback(exc, state);
                }
                finally
                {
                    // The finally block makes completedCallback follow both success and
                    // errorCallback.
                    if (completedCallback != null)
                        completedCallback(state);
                }
            };

            // With a body writer, the request stream is opened first and the writer fills it; the
            // response is requested only after that stream is closed.
            if (requestStreamCallback != null)
            {
                webRequest.BeginGetRequestStream((reqResult) =>
                    {
                        try
                        {
                            var cb = reqResult.AsyncState as WebRequest;

                            using (var reqStream = cb.EndGetRequestStream(reqResult))
                                requestStreamCallback(reqStream, state);

                            // The request is passed as AsyncState because responseHandler casts it
                            // back to WebRequest.
                            cb.BeginGetResponse(responseHandler, cb);
                        }
                        catch (Exception exc)
                        {
                            // A failure while writing the body skips the response entirely, so
                            // completion is reported here as well.
                            if (errorCallback != null)
                                errorCallback(exc, state);
                            if (completedCallback != null)
                                completedCallback(state);
                        }

                    }, webRequest);

            }
            else
                webRequest.BeginGetResponse(responseHandler, webRequest);
        }

        #endregion
    }
}
