/*
 * Checks the structure of a JSON text without parsing its values: it must open with '{' or '['
 * after white space, strings must close (a backslash escapes the next character), brackets must
 * nest and close in order, and only white space may follow the outermost close. The doubled
 * braces that DictionaryToJson writes pass, a bare number does not.
 */
using System.Collections.Generic;

namespace OPHelper
{
    internal class JsonSplit
    {
        public static bool IsJson(string json)
        {
            int errIndex;
            return IsJson(json, out errIndex);
        }

        /// <summary>
        /// errIndex is the index of the first character that breaks the structure, the text's
        /// length when it ends too soon, and -1 when the text holds.
        /// </summary>
        public static bool IsJson(string json, out int errIndex)
        {
            string text = json ?? "";
            var closers = new Stack<char>();
            bool started = false;
            bool inString = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inString)
                {
                    if (c == '\\')
                    {
                        i++;
                    }
                    else if (c == '"')
                    {
                        inString = false;
                    }
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    continue;
                }
                // Outside every bracket only the first opening one may stand.
                if (closers.Count == 0 && (started || (c != '{' && c != '[')))
                {
                    errIndex = i;
                    return false;
                }
                started = true;
                if (c == '"')
                {
                    inString = true;
                }
                else if (c == '{' || c == '[')
                {
                    closers.Push(c == '{' ? '}' : ']');
                }
                else if ((c == '}' || c == ']') && closers.Pop() != c)
                {
                    errIndex = i;
                    return false;
                }
            }
            errIndex = (!started || inString || closers.Count > 0) ? text.Length : -1;
            return errIndex == -1;
        }
    }
}
