/*
 * The ASMX-style SOAP web service of the stand-in DbServer (see Program.cs), on HttpListener:
 * GET URL?WSDL answers a minimal WSDL with its targetNamespace; a SOAP 1.1 POST calls the method
 * named in its body; GET URL/Method?name=value… and a form-encoded POST URL/Method call it too.
 * Each method answers a list of strings, as Operation reads them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Web;
using System.Xml;
using OPHelper;

namespace DbServer
{
    internal class WebService
    {
        private const string Namespace = "http://tempuri.org/";
        private readonly Database database;
        private readonly DbService service;
        private readonly HttpListener listener = new HttpListener();

        public WebService(Database database, string url)
        {
            this.database = database;
            service = new DbService(database);
            listener.Prefixes.Add(url + "/");
            listener.Start();
        }

        public void Run()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    // Any failure, a SOAP call's included, answers status 500 with the bare
                    // message as plain text, whereas ASP.NET ASMX answers a failed SOAP call with
                    // a soap:Fault envelope.
                    context.Response.StatusCode = 500;
                    Write(context.Response, "text/plain", ex.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string method = request.Url.Segments.Last().Trim('/');
            if (request.HttpMethod == "GET" && request.Url.Query.Equals("?WSDL", StringComparison.OrdinalIgnoreCase))
            {
                Write(context.Response, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><wsdl:definitions xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\" targetNamespace=\"" + Namespace + "\" />");
                return;
            }
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            if ((request.ContentType ?? "").StartsWith("text/xml"))
            {
                var envelope = new XmlDocument();
                envelope.LoadXml(body);
                XmlElement call = envelope.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].ChildNodes.OfType<XmlElement>().First();
                var pars = call.ChildNodes.OfType<XmlElement>().ToDictionary(e => e.LocalName, e => e.InnerText);
                Write(context.Response, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    "<" + call.LocalName + "Response xmlns=\"" + Namespace + "\"><" + call.LocalName + "Result>" + Strings(Call(call.LocalName, pars)) +
                    "</" + call.LocalName + "Result></" + call.LocalName + "Response></soap:Body></soap:Envelope>");
                return;
            }
            NameValueCollection query = HttpUtility.ParseQueryString(request.HttpMethod == "POST" ? body : request.Url.Query);
            var values = query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]);
            Write(context.Response, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><ArrayOfString xmlns=\"" + Namespace + "\">" + Strings(Call(method, values)) + "</ArrayOfString>");
        }

        private List<string> Call(string method, Dictionary<string, string> p)
        {
            switch (method)
            {
                case "GetDataFromTable":
                    return service._GetData(p["_TableName"], p["_Where"], p["_OrderBy"], p["_ReturnFields"]);
                case "GetDataFromProc":
                    List<string> proc = service._GetDataProc(p["_ProcName"], p["_Param"]);
                    return new List<string> { proc[0], proc[1], proc[3] };
                case "InsertDB":
                    return service._InsertData(p["_TableName"], p["_Data"]);
                case "UpdateDB":
                    return service._UpdateData(p["_TableName"], p["_Data"], p["_Where"]);
                case "DeleteDB":
                    return service._DeleteData(p["_TableName"], p["_Where"]);
                case "ExecProc":
                    try
                    {
                        Dictionary<string, object> outputs;
                        int changed;
                        database.RunProc(p["_ProcName"], p["_Param"], out outputs, out changed);
                        string outName = p["_OutName"];
                        return new List<string> { "1", outName == "" ? changed.ToString() : Convert.ToString(outputs[outName]) };
                    }
                    catch (Exception ex)
                    {
                        return new List<string> { "0", ex.Message };
                    }
                default:
                    throw new Exception("No web method " + method);
            }
        }

        private static string Strings(List<string> items)
        {
            return string.Concat(items.Select(i => "<string>" + SecurityElement.Escape(i) + "</string>"));
        }

        private static void Write(HttpListenerResponse response, string contentType, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }
    }
}
