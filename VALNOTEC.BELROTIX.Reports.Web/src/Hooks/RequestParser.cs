/*
 * Splits a request string shaped like name?key=value&key=value into the name before the first '?'
 * and a dictionary of the pairs after it, with no URL decoding.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public sealed class RequestParser
    {
        public string GetReportName(string request)
        {
            var end = request;
            var paramStartsIndex = request.IndexOf('?');
            // A '?' at index 0 is not treated as a separator, so "?a=1" is returned whole and
            // yields no settings.
            if ( paramStartsIndex > 0) {
                end = request.Substring(0, paramStartsIndex);
            }

            return end;
        }

        public Dictionary<string, string> GetContextSettings(string request)
        {
            var paramStartsIndex = request.IndexOf('?');
            var ds = new Dictionary<string, string>();
            if (paramStartsIndex > 0 && request.Length >= paramStartsIndex + 1) {
                string ending = request.Substring(paramStartsIndex + 1, request.Length - paramStartsIndex - 1);
                var scrollIndex = 0;
                do {
                    var newEquals = ending.IndexOf('=', scrollIndex);
                    if (newEquals < 0)
                    {
                        break;
                    }
                    var left = ending.Substring(scrollIndex, newEquals - scrollIndex);
                    // Parsing stops at the first pair with an empty key or empty value, dropping
                    // the rest: "a=1&=2&b=3" gives {a: "1"}.
                    if (left.Length == 0) {
                        break;
                    }

                    // The value runs from the first '=' to the next '&', so "a=x=y" keeps "x=y"; a
                    // repeated key keeps its last value.
                    var newScroll = ending.IndexOf('&', newEquals);
                    if ( newScroll < 0) {
                        newScroll = ending.Length;
                    }

                    string right = ending.Substring(newEquals + 1, newScroll - newEquals - 1);
                    if (right.Length == 0) {
                        break;
                    }

                    ds[left] = right;
                    scrollIndex = newScroll + 1;
                } while (scrollIndex < ending.Length);
            }

            return ds;
        }
    }
}
