/*
 * HTML-encodes text through HttpUtility.HtmlEncode for embedding in markup.
 */
using System.Web;

namespace VALRELIO.Runtime.Common
{
    public class PageModelUtils
    {
        public static string HtmlEncode(string sourceExp)
        {
            return HttpUtility.HtmlEncode(sourceExp);
        }
    }
}
