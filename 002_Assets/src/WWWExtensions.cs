/*
 * Reads the status code and content type from a WWW response's header dictionary. It returns null
 * when the request, its headers or the wanted header is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public static class WWWExtensions
{
    public static int? GetStatusCode(this WWW request)
    {
        if ((object)request == null || (object)request.responseHeaders == null || request.responseHeaders.Count == 0)
        {
            return null;
        }
        using (Dictionary<string, string>.Enumerator enumerator = request.responseHeaders.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, string> current = enumerator.Current;
                // Header names are matched ignoring case.
                if (string.Compare(current.Key, "STATUS", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    continue;
                }
                // The STATUS value holds the status line, such as "HTTP/1.1 404 Not Found".
                // Splitting into at most three parts puts the code second, giving 404; a missing
                // or non-numeric code gives null.
                string[] array = current.Value.Split(new char[1] { ' ' }, 3);
                if (array.Length < 2)
                {
                    return null;
                }
                int? result = null;
                try
                {
                    result = int.Parse(array[1]);
                }
                catch (Exception)
                {
                    return null;
                }
                return result;
            }
        }
        return null;
    }
    /// <summary>
    /// Try-style wrappers that return true when the value was found.
    /// </summary>
    public static bool HasStatusCode(this WWW request, out int? statusCode) { statusCode = request.GetStatusCode(); return statusCode.HasValue; }
    public static bool HasContentType(this WWW request, out string contentType) { contentType = request.GetContentType(); return contentType != null; }
    public static string GetContentType(this WWW request)
    {
        if ((object)request == null || (object)request.responseHeaders == null || request.responseHeaders.Count == 0)
        {
            return null;
        }
        foreach (KeyValuePair<string, string> responseHeader in request.responseHeaders)
        {
            if (string.Compare(responseHeader.Key, "CONTENT-TYPE", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The full header value is returned, including any parameters such as charset.
                return responseHeader.Value;
            }
        }
        return null;
    }
}
