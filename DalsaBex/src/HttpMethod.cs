/*
 * Names the four request methods; each member's name matches the HTTP verb.
 */
namespace DalsaBex
{
  /// <summary>
  /// The supported WebRequest methods, see http://en.wikipedia.org/wiki/HTTP_method
  /// </summary>
  public enum HttpMethod
  {
    GET,
    POST,
    PUT,
    DELETE
  }
}
