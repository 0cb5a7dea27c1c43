/*
 * Shortens URLs through the bit.ly v3 shorten endpoint, needing no user sign-in. ShortenUrl builds
 * a GET request, and the JSON reply is decoded into BitLyResponse. Every outcome is reported
 * through CompleteShortenUrl: success with the short URL, or failure with the exception.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using DalsaBex.Social.BaseClasses;

namespace DalsaBex.Social.Implementations
{
    public class BitLy : BaseSocial
    {
        /// <summary>
        /// The first parameter is login, the second apiKey and the third the URL-encoded long URL;
        /// format=json makes the reply readable by BitLyResponse.
        /// </summary>
        private const string ShortenUrlTemplate = "https://api.bit.ly/v3/shorten?login={0}&apiKey={1}&longUrl={2}&format=json";

        public override bool RequiresAuthentication
        {
            get
            {
                return false;
            }
        }

        public override string Network
        {
            get
            {
                return "BitLy";
            }
        }

        public override void ShortenUrl(string originalUrl)
        {
            // ApiSecret fills the login slot, which matches BitLyHelper setting ApiSecret to the
            // login. Encoding the long URL keeps its own '&' and '=' from splitting this query.
            var url = string.Format(ShortenUrlTemplate, this.ApiSecret, this.ApiKey, HttpUtility.UrlEncode(originalUrl));
            HttpHelper.Request(
                uri: new Uri(url),
                method: HttpMethod.GET,
                requestHeaders: null,
                requestContentType: ContentTypes.JSON,
                responseContentType: ContentTypes.JSON,
                state: null,
                callback: this.DecodeBitLyResponse,
                errorCallback: this.ErrorResponse);
        }
        
        private void ErrorResponse(Exception ex, object state)
        {
            this.CompleteShortenUrl(false, null, ex);
        }

        private void DecodeBitLyResponse(Stream stream, object state)
        {
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(BitLyResponse));
                var response = serializer.ReadObject(stream) as BitLyResponse;
                // bit.ly reports failures inside the JSON with a non-200 status_code, so
                // status_txt is raised as the error. A reply that is not a BitLyResponse makes
                // response null, and the resulting NullReferenceException reaches the same catch.
                if (response.status_code != 200)
                    throw new Exception(response.status_txt);

                // data.url is the short link that BitLyHelper passes on when the call succeeds.
                this.CompleteShortenUrl(true, response.data.url, null);
            }
            catch(Exception ex)
            {
                this.CompleteShortenUrl(false, null, ex);
            }
        }

        /// <summary>
        /// Carries no DataContract attributes, so the serializer matches public properties by name;
        /// the lower-case names mirror the JSON fields.
        /// </summary>
        public class BitLyResponse
        {
            public ResponseData data { get; set; }
            public int status_code { get; set; }
            public string status_txt { get; set; }

            public class ResponseData
            {
                public string long_url { get; set; }
                public string url { get; set; }
                public string hash { get; set; }
                public string global_hash { get; set; }
                public string new_hash { get; set; }
            }
        }
    }
}
