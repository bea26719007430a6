/*
 * A short example of a program using OPHelper: on the text given on its command line it prints the
 * pinyin initials, the MD5 and a JSON round trip; given also the URL of a running stubs/DbServer,
 * it prints the rows of its table items, read over WCF.
 *   mono Example.exe TEXT [WCF-URL]
 */
using System;
using System.Collections.Generic;
using System.Data;
using OPHelper;

namespace Example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string text = args[0];
            Console.WriteLine("PinYin: " + Operation.ToPinYin(text));
            Console.WriteLine("MD5:    " + Operation.Md5Str(text));
            string json = Operation.ToJson(new Dictionary<string, object> { { "text", text } });
            Console.WriteLine("JSON:   " + Operation.GetValueFromJson(json, "text"));
            if (args.Length > 1)
            {
                foreach (DataRow row in Operation.GetDataTableFromWcf(args[1], "items", "", "id").Rows)
                {
                    Console.WriteLine(string.Join(" | ", row.ItemArray));
                }
            }
        }
    }
}
