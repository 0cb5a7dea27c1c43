/*
 * Shared MIME content-type strings for requests; MultiPartForm is a format string whose {0}
 * receives the multipart boundary.
 */
namespace DalsaBex
{
    public static class ContentTypes
    {
        public static string JSON = "application/json";
        public static string UTF8 = "text/xml; charset=utf-8";
        public static string XML = "text/xml, application/xml";
        public static string FormUrlEncoded = "application/x-www-form-urlencoded";
        public static string MultiPartForm = "multipart/form-data; boundary={0}";
    }
}
