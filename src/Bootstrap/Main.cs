/*
 * Declares an empty static initialization hook and a WCF service contract whose six operations
 * take table or procedure names, filter text and JSON payloads as plain strings, each returning a
 * list of strings.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows;
using System.Runtime.Serialization.Json;
using System.Xml.Schema;
using System.Timers;

using Microsoft.Win32;

using log4net;
using log4net.Core;
using log4net.Appender;

using System.Data.SqlClient;

using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceProcess;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Net.Http;//4.0中添加System.Net.Http
using System.Net.Http.Headers;



namespace Bootstrap
{
    internal class Initializer
    {
        internal static void Initialize()
        {
        }
    }
}

namespace OPHelper
{
    /// <summary>
    /// ServiceContract exposes this interface through WCF, and only members marked
    /// OperationContract become callable operations.
    /// </summary>
    [ServiceContract]
    interface IDbService
    {
        /// <summary>
        /// Filtering, ordering and field selection arrive as free-form strings rather than typed
        /// parameters.
        /// </summary>
        [OperationContract]
        List<String> _GetData(String tbName, String where, String orderBy,String returnFields);

        [OperationContract]
        List<String> _GetDataProc(String procName, String paramJson);

        /// <summary>
        /// Row data travels as JSON text, so callers serialize values before calling.
        /// </summary>
        [OperationContract]
        List<String> _InsertData(String tbName, String dataJson);

        [OperationContract]
        List<String> _UpdateData(String tbName, String dataJson, String where);

        [OperationContract]
        List<String> _DeleteData(String tbName, String where);

        /// <summary>
        /// Shares its exact signature with _GetDataProc, with procedure arguments passed as JSON
        /// text.
        /// </summary>
        [OperationContract]
        List<String> _ExecProc(String procName, String paramJson);
       
    }
}
