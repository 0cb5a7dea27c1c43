using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 hashes of text, as lower-case hexadecimal (the form Flickr's api_sig takes).
/// </summary>
internal static class MD5Core
{
    public static string GetHashString(string input)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
    }
}
