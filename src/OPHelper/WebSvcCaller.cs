/*
 * Calls an ASMX-style web service: by SOAP 1.1, by a form-encoded POST to URL/method, or by a GET
 * of URL/method with a query string, and reads the XML answers into a DataSet. The service's
 * namespace is read once per URL from the targetNamespace of its WSDL. SoapUserName and
 * SoapPassword, the credentials that ValiSoapHeader checks, come from the application settings of
 * those names.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace OPHelper
{
    /// <summary>
    /// Each query method builds its target (a URL path, a query string or a SOAP envelope), sends
    /// it through HttpHelper and parses the answer with LoadXml, so a reply that is not well-formed
    /// XML ends in an XmlException. The SOAP path first asks GetNamespace, which fills the shared
    /// XmlNamespaces cache on the first call for a URL. That namespace serves both as the
    /// envelope's default namespace and as the prefix of the SOAPAction header. The documents
    /// returned can be passed to ConvertXMLDocToDataSet.
    /// </summary>
    internal class WebSvcCaller
    {
        /// <summary>
        /// Keyed by the URL string exactly as callers pass it, so two spellings of one service
        /// fetch the WSDL twice.
        /// </summary>
        private static readonly Hashtable XmlNamespaces = new Hashtable();

        public static string SoapUserName
        {
            // Read anew on each access; null when the setting is absent.
            get { return ConfigHelper.GetAppConfig("SoapUserName"); }
        }

        public static string SoapPassword
        {
            get { return ConfigHelper.GetAppConfig("SoapPassword"); }
        }

        public static XmlDocument QueryPostWebService(string URL, string methodName, Hashtable pars)
        {
            return LoadXml(HttpHelper.HttpPost(URL + "/" + methodName, ParsToString(pars), null));
        }

        public static XmlDocument QueryGetWebService(string URL, string methodName, Hashtable pars)
        {
            // With an empty pars the query string is "", and HttpGet then adds no "?".
            return LoadXml(HttpHelper.HttpGet(URL + "/" + methodName, ParsToString(pars)));
        }

        /// <summary>
        /// Posts a SOAP 1.1 envelope with each parameter as an element, and returns a document
        /// whose root is the answer's methodName + "Result" element.
        /// </summary>
        public static XmlDocument QuerySoapWebService(string URL, string methodName, Hashtable pars)
        {
            // Fetched first, because the envelope and the SOAPAction header both need it.
            string xmlNs = GetNamespace(URL);
            var body = new StringBuilder();
            body.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            body.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>");
            // Parameter elements written without a prefix inherit this default namespace.
            body.Append("<" + methodName + " xmlns=\"" + SecurityElement.Escape(xmlNs) + "\">");
            foreach (DictionaryEntry par in pars)
            {
                // Convert.ToString turns a null value into "". Keys go in unescaped, and their
                // order is the Hashtable's enumeration order.
                body.Append("<" + par.Key + ">" + SecurityElement.Escape(Convert.ToString(par.Value)) + "</" + par.Key + ">");
            }
            body.Append("</" + methodName + "></soap:Body></soap:Envelope>");

            var request = (HttpWebRequest)WebRequest.Create(URL);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + xmlNs + methodName + "\"");
            byte[] data = Encoding.UTF8.GetBytes(body.ToString());
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            XmlDocument answer = LoadXml(HttpHelper.ReadResponse(request));
            var ret = new XmlDocument();
            // Matches the local name in the service's namespace. The indexer gives null when the
            // answer has no such element.
            XmlNode result = answer.GetElementsByTagName(methodName + "Result", xmlNs)[0];
            ret.AppendChild(ret.ImportNode(result, true));
            return ret;
        }

        public static DataSet ConvertXMLDocToDataSet(XmlDocument xmlDoc)
        {
            var ds = new DataSet();
            using (var reader = new XmlNodeReader(xmlDoc))
            {
                // ReadXml infers the schema, so repeated child elements become the rows of a
                // table.
                ds.ReadXml(reader);
            }
            return ds;
        }

        public static DataSet ConvertXMLStrToDataSet(string xmlStr)
        {
            var ds = new DataSet();
            using (var reader = new StringReader(xmlStr))
            {
                ds.ReadXml(reader);
            }
            return ds;
        }

        private static string GetNamespace(string URL)
        {
            if (!XmlNamespaces.ContainsKey(URL))
            {
                XmlDocument wsdl = LoadXml(HttpHelper.HttpGet(URL + "?WSDL", ""));
                // GetAttribute gives "" when the WSDL root has no targetNamespace, and that "" is
                // cached too.
                XmlNamespaces[URL] = wsdl.DocumentElement.GetAttribute("targetNamespace");
            }
            return (string)XmlNamespaces[URL];
        }

        private static string ParsToString(Hashtable pars)
        {
            var text = new StringBuilder();
            foreach (DictionaryEntry par in pars)
            {
                if (text.Length > 0)
                {
                    text.Append("&");
                }
                // UrlEncode writes a space as "+", so {name="a b"} becomes "name=a+b".
                text.Append(WebUtility.UrlEncode(par.Key.ToString()) + "=" + WebUtility.UrlEncode(Convert.ToString(par.Value)));
            }
            return text.ToString();
        }

        private static XmlDocument LoadXml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }
    }
}
