/*
 * Bundles general helpers behind one static class that holds no state of its own: reflection
 * access to properties, searches of the WPF visual and logical trees, string, hex, bit and CRC
 * helpers, INI storage of database settings through a reversible character cipher, DES hex
 * encryption, local network queries, zip packing and JSON conversion. The JSON helpers use two
 * markers that must stay in step: a leading "#" marks a table that had no rows, and a doubled
 * outer brace pair wraps dictionaries. The remote data methods build those JSON forms, send them
 * to a SOAP web service or a WCF IDbService, and read the reply by fixed row or list positions. A
 * non-empty error slot in a reply is thrown as an Exception. Many members only hand their
 * arguments to helper classes such as WebSvcCaller, HttpHelper, WinServiceHelper or LogHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4net.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace OPHelper
{
    /// <summary>
    /// :Description: 工具库
    /// </summary>
    public static class Operation
    {

        #region "INI"
        /// <summary>
        /// Win32 profile API from kernel32; a file path given without a directory part is looked up
        /// in the Windows directory rather than the working directory.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string cSection, string cKey, string cValue, string cFilePath);

        /// <summary>
        /// GetPrivateProfileString copies at most nSize - 1 characters plus a terminator into
        /// retVal, and falls back to cDef when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string cSection, string cKey, string cDef, StringBuilder retVal, int nSize, string cFilePath);
        #endregion

        #region "导入DDL"
        /// <summary>
        /// Pushes a nested dispatcher frame and queues a Background-priority callback that ends it,
        /// so PushFrame keeps running the queued work of higher priority, such as layout and
        /// rendering, before it returns. Called inside a long loop on the UI thread, this lets the
        /// window repaint between steps. It works on the calling thread's own dispatcher, so on a
        /// worker thread it pumps that thread's queue and not the window's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RefreshUI()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate(object parameter)
                {
                    ((DispatcherFrame)parameter).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Returns the PropertyInfo itself, not its value, found by a public instance lookup that
        /// ignores case, so "name" finds a property called Name. Gives null when obj is null or
        /// nothing matches, and throws AmbiguousMatchException when two public properties differ
        /// only in case. GetPropertyValue, CheckProperty and SetPropertyValue find properties
        /// through this method, so they share its case rule.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetProperty(object obj, string propertyName)
        {
            object ret = null;
            if (obj != null)
            {
                PropertyInfo property = obj.GetType()
                    .GetProperty(propertyName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance);
                ret = property;
            }
            return ret;
        }
        /// <summary>
        /// Returns null for a null object, for an unknown name and for a property that holds null,
        /// so a caller cannot tell these three cases apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetPropertyValue(object obj, string propertyName)
        {
            object ret = null;
            var property = GetProperty(obj, propertyName) as PropertyInfo;
            if (property != null)
            {
                ret = property.GetValue(obj, null);
            }
            return ret;
        }
        /// <summary>
        /// True when a public instance property of that name exists in any letter case, whether or
        /// not it can be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckProperty(object obj, string propertyName)
        {
            return GetProperty(obj, propertyName) != null;
        }

        /// <summary>
        /// Writes a property found without regard to case; a missing or read-only property is
        /// skipped without error. When value's runtime type differs, only DateTime, string, Int32,
        /// Int64, double, decimal and bool targets get a Convert call, so "42" into an int property
        /// becomes 42. Other mismatches, such as a string into an int? property, reach SetValue
        /// unchanged, and SetValue throws ArgumentException if the types don't fit. A null value is
        /// passed straight through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPropertyValue(object obj, string propertyName, object value)
        {
            var property = GetProperty(obj, propertyName) as PropertyInfo;
            if (property != null && property.CanWrite)
            {
                if (value != null && value.GetType() != property.PropertyType)
                {
                    if (property.PropertyType == typeof(DateTime))
                        value = Convert.ToDateTime(value);
                    if (property.PropertyType == typeof(string))
                        value = Convert.ToString(value);
                    if (property.PropertyType == typeof(Int32))
                        value = Convert.ToInt32(value);
                    if (property.PropertyType == typeof(Int64))
                        value = Convert.ToInt64(value);
                    if (property.PropertyType == typeof(double))
                        value = Convert.ToDouble(value);
                    if (property.PropertyType == typeof(decimal))
                        value = Convert.ToDecimal(value);
                    if (property.PropertyType == typeof(bool))
                        value = Convert.ToBoolean(value);
                }
                property.SetValue(obj, value, null);
            }
        }
        /// <summary>
        /// Counts public properties declared on the runtime type itself, which leaves out inherited
        /// ones, and skips any named PROPLEN in any case. A class with Id, Name and PropLen that
        /// derives from a class with Code gives 2. obj must not be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPropertyLength(object obj)
        {
            int ret = 0;
            Type type = obj.GetType();
            PropertyInfo[] propertys = type.GetProperties();
            foreach (PropertyInfo item in propertys)
            {
                if (item.DeclaringType == type && !item.Name.ToUpper().Equals("PROPLEN"))
                    ret++;
            }
            return ret;
        }
        /// <summary>
        /// Counts the matching properties first to size the array, then fills it in a second pass
        /// with the same filter. GetPropertyValues(object) walks the same GetProperties list with
        /// the same filter, so names[i] and values[i] are built to describe the same property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] GetPropertyNames(object obj)
        {
            Type type = obj.GetType();
            PropertyInfo[] propertys = type.GetProperties();
        
            int len = propertys.Count(t => t.DeclaringType == type && !t.Name.ToUpper().Equals("PROPLEN"));
            string[] names = new string[len];
            len = 0;
            for (int i = 0; i < propertys.Length; i++)
            {
                if (propertys[i].DeclaringType == type && !propertys[i].Name.ToUpper().Equals("PROPLEN"))
                {
                    GetPropertyValue(obj, propertys[i].Name);
                    names[len] = propertys[i].Name;
                    len++;
                }
            }
            return names;
        }
        /// <summary>
        /// Uses the filter of GetPropertyLength, then reads each value back by name through
        /// GetPropertyValue, so the case-insensitive lookup applies to every read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object[] GetPropertyValues(object obj)
        {
            Type type = obj.GetType();
            PropertyInfo[] propertys = type.GetProperties();

            int len = propertys.Count(t => t.DeclaringType == type && !t.Name.ToUpper().Equals("PROPLEN"));
            object[] values = new object[len];
            len = 0;
            for (int i = 0; i < propertys.Length; i++)
            {
                if (propertys[i].DeclaringType == type && !propertys[i].Name.ToUpper().Equals("PROPLEN"))
                {
                    values[len] = GetPropertyValue(obj, propertys[i].Name);
                    len++;
                }
            }
            return values;
        }
        /// <summary>
        /// Returns one slot per requested name in the given order; an unknown name leaves null in
        /// its slot, so the result length always equals fieldNames.Length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object[] GetPropertyValues(object obj, string[] fieldNames)
        {
            object[] values = new object[fieldNames.Length];
            for (int i = 0; i < fieldNames.Length; i++)
            {
                values[i] = GetPropertyValue(obj, fieldNames[i]);
            }
            return values;
        }
        /// <summary>
        /// Loads the assembly from the path with LoadFrom, looks up the type by the full name
        /// Namespace + "." + className, and builds a new instance through its public parameterless
        /// constructor. A type that isn't found raises an exception here instead of returning null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object DynamicLoadDLL(string DLLFile, string Namespace, string className)
        {
            object obj = null;
            try
            {
                Assembly assembly = Assembly.LoadFrom(DLLFile);
                Type type = assembly.GetType(Namespace + "." + className);
                if (type != null)
                {
                    obj = Activator.CreateInstance(type);
                }
                else
                {
                    throw new Exception("动态加载的类型错误！");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return obj;
        }
        /// <summary>
        /// Creates a new instance on every call and then invokes the named method on it. GetMethod
        /// finds only public methods and throws AmbiguousMatchException when the name is
        /// overloaded. param must match the method's parameters in count and type; null fits only a
        /// parameterless method. The result is whatever the method returns, and null for a void
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object DynamicLoadDLLMothod(string DLLFile, string Namespace, string className, string methodName, object[] param)
        {
            object ret = null;
            object obj = DynamicLoadDLL(DLLFile, Namespace, className);
            if (obj != null)
            {
                MethodInfo methodInfo = obj.GetType().GetMethod(methodName);
                if (methodInfo != null)
                {
                    ret = methodInfo.Invoke(obj, param);
                }
                else
                {
                    throw new Exception("动态加载的方向名称类型错误！");
                }
            }
            return ret;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object DynamicDLLMothod(string DLLFile, string Namespace, string className, string methodName, object[] param)
        {
            return DynamicLoadDLLMothod(DLLFile, Namespace, className, methodName, param);
        }
        /// <summary>
        /// Shorthand for calling a parameterless method: passes null as the argument array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object DynamicDLLMothod(string DLLFile, string Namespace, string className, string methodName)
        {
            return DynamicLoadDLLMothod(DLLFile, Namespace, className, methodName, null);
        }
        /// <summary>
        /// Walks the visual tree below obj depth first, listing each match before its own
        /// descendants. Elements with an empty Name are left out unless containNullName is true.
        /// The visual tree holds elements only once templates have been applied, so a call made
        /// before the control is loaded can find fewer items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<T> GetChildObjects<T>(DependencyObject obj, bool containNullName = false) where T : FrameworkElement
        {
            DependencyObject child = null;
            var lst = new List<T>();
            // "<= count - 1" visits the same indices as "< count"; a leaf gives count 0 and the
            // loop body never runs.
            for (var i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && (containNullName || !string.IsNullOrEmpty(((T) child).Name)))
                {
                    lst.Add((T) child);
                }
                lst.AddRange(GetChildObjects<T>(child, containNullName));
            }
            return lst;
        }

        /// <summary>
        /// Returns the first T, depth first, whose Name equals name, or the first T of any name
        /// when name is null or empty. A T whose name differs is still searched inside, through the
        /// else branch. Returns null when nothing matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            var grandChild = default(T);
            for (var i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && (((T) child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T) child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }
        /// <summary>
        /// Walks up the logical tree through FrameworkElement.Parent and compares each ancestor's
        /// short type name, without namespace, to parentClass, so "Grid" matches a
        /// System.Windows.Controls.Grid. Returns the nearest match, or null at the root. self and
        /// every ancestor visited must be a FrameworkElement, or the cast throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UIElement GetObjParent(object self, string parentClass)
        {
            UIElement ret = null;
            object parent = ((FrameworkElement)self).Parent;
            while (parent != null)
            {
                if(parent.GetType().Name == parentClass)
                {
                    ret = parent as UIElement;
                    break;
                }
                parent = ((FrameworkElement)parent).Parent;
            }
            return ret;
        }
        /// <summary>
        /// Finds the control with GetChildObject and reads the property by reflection; null when
        /// the control or the property is missing. An empty ctrlName picks the first
        /// FrameworkElement found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetCtrlPropValue(DependencyObject obj, string ctrlName, string propName)
        {
            object ret = null;
            FrameworkElement ctrl = GetChildObject<FrameworkElement>(obj, ctrlName);
            if (ctrl != null)
            {
                ret = GetPropertyValue(ctrl, propName);
            }
            return ret;
        }
        /// <summary>
        /// Same lookup as GetCtrlPropValue, then writes through SetPropertyValue with its type
        /// conversions; nothing happens when the control or a writable property is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCtrlPropValue(DependencyObject obj, string ctrlName, string propName, object value)
        {
            FrameworkElement ctrl = GetChildObject<FrameworkElement>(obj, ctrlName);
            if (ctrl != null)
            {
                SetPropertyValue(ctrl, propName, value);
            }
        }
        /// <summary>
        /// Wraps obj's text in single quotes for a SQL literal: AddQuot(5) gives '5'. With
        /// containPercent, AddQuot("ab", true) gives N'%ab%', a Unicode LIKE pattern that matches
        /// ab anywhere. A null obj gives ''. The text goes in as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AddQuot(object obj, bool containPercent = false)
        {
            string strRet = "";
            if (!containPercent)
                strRet = "'" + obj + "'";
            else
                strRet = "N'%" + obj + "%'";
            return strRet;
        }
        /// <summary>
        /// Counts the characters for which char.IsDigit is true, so "a1b22" gives 3. IsDigit also
        /// accepts other Unicode decimal digits, such as full-width ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int NumCount(string value)
        {
            var ret = 0;
            for (var i = 0; i < value.Length; i++)
            {
                if (char.IsDigit(value[i]))
                {
                    ret++;
                }
            }
            return ret;
        }
        /// <summary>
        /// Keeps only digit characters, in their order: "v1.2-3" gives "123". DelLog4NetLog uses it
        /// to read dates out of log file names and to check that a setting holds only digits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNumStr(string value)
        {
            string strRet = "";
            for (var i = 0; i < value.Length; i++)
            {
                if (char.IsDigit(value[i]))
                {
                    strRet = strRet + value[i];
                }
            }
            return strRet;
        }
        /// <summary>
        /// Reverses UTF-16 code units one by one: "abc" gives "cba", and an empty string gives an
        /// empty string. Encrypt, Decrypt and GetRegistCode depend on this exact reversal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReverseString(string value)
        {
            int len = value.Length;
            char[] charArray = new char[len];
            for (int i = 0; i < len; i++)
            {
                charArray[i] = value[len - i - 1];
            }
            return new string(charArray);
        }
        /// <summary>
        /// split is a regular expression, not a literal, so "." splits at every character; pass
        /// Regex.Escape(sep) for a literal separator. SplitToList("a,b,c", ",") gives three items.
        /// Null or empty input gives an empty list, not a list holding one empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> SplitToList(string value, string split, bool ignoreCase=true)
        {
            List<string> ret = new List<string>();
            if (!string.IsNullOrEmpty(value))
                ret = new List<string>(Regex.Split(value, split, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
            return ret;
        }
        /// <summary>
        /// First replaces occurrences that match in exact case. If ignoreCase is set and a match in
        /// another case remains, it takes that text in its actual casing as the next oldValue and
        /// recurses until none is left. Trace: Replace("aBc abc", "abc", "x") gives "aBc x"; the
        /// match at 0 yields "aBc", giving "x x"; no match remains, so "x x" is returned. With
        /// ignoreCase false only exact-case matches are replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Replace(string source, string oldValue, string newValue, bool ignoreCase = true)
        {
            string strRet = source.Replace(oldValue, newValue);
            int pos = strRet.IndexOf(oldValue, StringComparison.OrdinalIgnoreCase);
            if (pos >= 0 && ignoreCase)
            {
                // A newValue that holds oldValue in any case would be found again in strRet without end.
                if (newValue.IndexOf(oldValue, StringComparison.OrdinalIgnoreCase) >= 0)
                    return Regex.Replace(source, Regex.Escape(oldValue), newValue.Replace("$", "$$"), RegexOptions.IgnoreCase);
                // Each recursion replaces every copy of one spelling, so the number of distinct
                // casings left in the text drops with each call.
                oldValue = strRet.Substring(pos, oldValue.Length);
                return Replace(strRet, oldValue, newValue, ignoreCase);
            }
            else
                return strRet;
        }
        /// <summary>
        /// Lower-cases both strings with the current culture, then does an ordinal substring test;
        /// an empty value is always found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(string source, string value)
        {
            source = source.ToLower();
            value = value.ToLower();
            return source.Contains(value);
        }
        /// <summary>
        /// Convert.ToString turns a null object into an empty string, so a null source returns
        /// false unless value is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(object source, string value)
        {
            string str = Convert.ToString(source);
            return Contains(str, value);
        }
        /// <summary>
        /// True as soon as one value is found, with the rest not tested; an empty array gives
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(object source, string[] values)
        {
            bool ret = false;
            foreach (string item in values)
            {
                ret = Contains(source, item);
                if (ret)
                {
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Builds one T per row and sets only properties declared on T itself whose name is a
        /// column of dt. String properties get the cell's text: DateTime cells are formatted as
        /// "yyyy/MM/dd HH:mm:ss", and DBNull gives "". Other properties get the raw cell converted
        /// by Convert.ChangeType to the property's type, or to the type inside Nullable&lt;&gt;,
        /// with DBNull giving null. For example, an Int64 cell holding 30 goes into an int?
        /// property as 30.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<T> ReadDataToList<T>(DataTable dt) where T : new()
        {
            var datas = new List<T>();
            Type type = typeof(T);
            PropertyInfo[] propertys = type.GetProperties();
            foreach (DataRow dr in dt.Rows)
            {
                T o = new T();
                foreach (PropertyInfo propertyinfo in propertys)
                {
                    string text = "";
                    int index = -1;
                    // Inherited properties skip the column lookup, so their index stays -1 and the
                    // write below is skipped.
                    if (propertyinfo.DeclaringType == type)
                    {
                        string columnName = propertyinfo.Name;
                        index = dt.Columns.IndexOf(columnName);
                        if (index != -1)
                        {
                            if (dr[columnName] != DBNull.Value && dr[columnName] is DateTime)
                            {
                                text = ((DateTime)dr[columnName]).ToString("yyyy/MM/dd HH:mm:ss");
                            }
                            else
                            {
                                text = dr[columnName].ToString();
                            }
                        }
                    }
                    if (Convert.IsDBNull(text))
                        text = null;
                    if (propertyinfo.CanWrite && index != -1)
                    {
                        // ChangeType cannot target Nullable<T> directly, so int? is unwrapped to
                        // int; for a non-nullable type GetUnderlyingType returns null and ?? keeps
                        // the declared type.
                        Type propType = Nullable.GetUnderlyingType(propertyinfo.PropertyType) ?? propertyinfo.PropertyType;
                        object value = text;
                        if (propType != typeof(string))
                            value = Convert.IsDBNull(dr[index]) ? null : Convert.ChangeType(dr[index], propType);
                        propertyinfo.SetValue(o, value, null);
                    }
                }
                datas.Add(o);
            }
            return datas;
        }
        //名注：ini文件操作
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void IniWriteValue(string cSection, string cKey, string cValue, string cFilePath)
        {
            // Writes cValue under [cSection] cKey, creating the file, section or key as needed. A
            // null cValue deletes the key and a null cKey deletes the whole section, as the Win32
            // call defines. Its result is not checked, so a failed write goes unnoticed.
            WritePrivateProfileString(cSection, cKey, cValue, cFilePath);
        }
        /// <summary>
        /// Reads into a 255-character buffer, so longer values come back cut to 254 characters. A
        /// missing file, section or key gives "" through the empty default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string IniReadValue(string cSection, string cKey, string cFilePath)
        {
            var temp = new StringBuilder(255);
            GetPrivateProfileString(cSection, cKey, "", temp, 255, cFilePath);
            return temp.ToString();
        }
        /// <summary>
        /// exeName is the process name without ".exe", for example "notepad", and every process
        /// with that name is killed. Returns true when at least one was found; Kill is
        /// asynchronous, so a process may still be exiting on return. A failing Kill, such as
        /// access denied, throws out of the method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool KillExeProcess(string exeName)
        {
            bool ret = false;
            Process[] proc = Process.GetProcessesByName(exeName);
            if (proc.Length > 0)
            {
                foreach (Process pro in proc)
                {
                    pro.Kill();
                }
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Reads four keys from one INI section and runs each through Decrypt with key 1001, the
        /// key SetSetupInfo uses with Encrypt, so the two methods form a matched pair. Missing keys
        /// read as "" and still give true. Only an exception gives false, and the out values then
        /// hold whatever was reached before it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetSetupInfo(string iniSetup, out string server, out string user, out string passw, out string dbName)
        {
            bool ret = false;
            server = "";
            user = "";
            passw = "";
            dbName = "";
            try
            {
                server = IniReadValue("JalriRexDB", "ServerIP", iniSetup);
                user = IniReadValue("JalriRexDB", "User", iniSetup);
                passw = IniReadValue("JalriRexDB", "Password", iniSetup);
                dbName = IniReadValue("JalriRexDB", "DataBase", iniSetup);
                server = Decrypt(server, 1001);
                dbName = Decrypt(dbName, 1001);
                user = Decrypt(user, 1001);
                passw = Decrypt(passw, 1001);
                ret = true;
            }
            catch (Exception)
            {
 
            }
            return ret;
        }
        /// <summary>
        /// Encrypts the four values with key 1001 and writes them to the section and keys that
        /// GetSetupInfo reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetSetupInfo(string iniSetup, string server, string user, string passw, string dbName)
        {
            server = Encrypt(server, 1001);
            user = Encrypt(user, 1001);
            passw = Encrypt(passw, 1001);
            dbName = Encrypt(dbName, 1001);
            IniWriteValue("JalriRexDB", "ServerIP", server, iniSetup);
            IniWriteValue("JalriRexDB", "User", user, iniSetup);
            IniWriteValue("JalriRexDB", "Password", passw, iniSetup);
            IniWriteValue("JalriRexDB", "DataBase", dbName, iniSetup);
        }
        /// <summary>
        /// Reverses the text, then XORs each character with the top four bits of a 16-bit rolling
        /// key, so only the low four bits of each character change. The key then advances from the
        /// character just written: key = (c + key) * 1708 + 5209, kept to 16 bits. Trace with key
        /// 1001 on "ab": reversed "ba"; 1001 &gt;&gt; 12 = 0, so 'b' is unchanged; the key becomes
        /// (98 + 1001) * 1708 + 5209 = 1882301, which is 47293 mod 65536; 47293 &gt;&gt; 12 = 11,
        /// and 'a' (97) ^ 11 = 106 'j'. The result is "bj". Characters above 255 make
        /// Convert.ToByte throw OverflowException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt(string cS, ushort nKey)
        {
            //数据加密
            cS = ReverseString(cS);
            ushort c1 = 1708;
            ushort c2 = 5209;
            ushort i;
            string ret = "";
            for (i = 0; i < cS.Length; i++)
            {
                ushort nk = Convert.ToByte(cS[i]);
                ushort nk2 = (ushort)(nKey >> 12);
                byte nk3 = (byte)(nk ^ nk2);
                string ss = Convert.ToChar(nk3).ToString();
                ret += ss;
                // The key is advanced from the output character, not the input, because Decrypt
                // sees only output characters and must rebuild the same key sequence from them.
                nKey = (ushort)((Convert.ToByte(ret[i]) + nKey) * c1 + c2);
            }
            return ret;
        }
        /// <summary>
        /// Runs the steps of Encrypt backwards: XOR with the top four bits of the key, advance the
        /// key from the encrypted input character, then reverse at the end. Decrypt("bj", 1001)
        /// first gives "ba" and returns "ab".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string cS, ushort nKey)
        {
            ushort c1 = 1708;
            ushort c2 = 5209;
            ushort i;
            string ret = "";
            for (i = 0; i < cS.Length; i++)
            {
                ushort nk = (ushort)(nKey >> 12);
                byte nk2 = Convert.ToByte(cS[i]);
                ushort nk3 = (ushort)(nk2 ^ nk);
                string ss = Convert.ToChar(nk3).ToString();
                ret += ss;
                nKey = (ushort)((Convert.ToByte(cS[i]) + nKey) * c1 + c2);
            }
            ret = ReverseString(ret);
            return ret;
        }
        /// <summary>
        /// Encodes the text as UTF-8 and encrypts it with DES in its default CBC mode with PKCS7
        /// padding, using the same fixed eight ASCII bytes as key and IV, then writes the result as
        /// uppercase hex. Padding always adds 1 to 8 bytes, so the hex length is 16 * (bytes / 8 +
        /// 1): 5 bytes give 16 characters, 8 bytes give 32 and an empty string gives 16. Because
        /// the IV is fixed, the same input always yields the same output, which GetRegistCode
        /// depends on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DesEncrypt(string source)
        {
            StringBuilder encrypt = new StringBuilder();
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.ASCII.GetBytes("!qazxsw2");
            byte[] iv = System.Text.Encoding.ASCII.GetBytes("!qazxsw2");
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(source);
            des.Key = key;
            des.IV = iv;
            string ret = "";
            using (var stream = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(stream, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock writes the padded last block; reading the stream before this
                    // call would miss it.
                    cs.FlushFinalBlock();

                    foreach (byte number in stream.ToArray())
                    {
                        encrypt.AppendFormat("{0:X2}", number);
                    }

                    ret = encrypt.ToString();
                }
            }
            return ret;
        }
        /// <summary>
        /// Undoes DesEncrypt: parses hex pairs in either letter case, decrypts them with the same
        /// key and IV, and decodes the bytes as UTF-8. An odd trailing hex digit is dropped by the
        /// integer division. Bad hex throws FormatException, and data that doesn't decrypt to valid
        /// padding throws CryptographicException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DesDecrypt(string encrypt)
        {
            byte[] Inputbyteary = new byte[encrypt.Length / 2];
            for (int x = 0; x < encrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(encrypt.Substring(x * 2, 2), 16));
                Inputbyteary[x] = (byte)i;
            }

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] key = System.Text.Encoding.ASCII.GetBytes("!qazxsw2");
            byte[] iv = System.Text.Encoding.ASCII.GetBytes("!qazxsw2");
            des.Key = key;
            des.IV = iv;
            using (MemoryStream stream = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(stream, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(Inputbyteary, 0, Inputbyteary.Length);
                    cs.FlushFinalBlock();

                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Md5Str(string convertString, bool lowercase = false, bool twoDigit = true)
        {
            return MD5.Md5Enc(convertString, lowercase, twoDigit);
        }
        /// <summary>
        /// Joins with commas the MAC addresses of adapters whose names, in any case, contain none
        /// of the listed words; returns "" when no adapter is left. CreateRegistCode searches this
        /// joined string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLocalMac()
        {
            string strMac = "";
            NetworkAdapterInformation[] listInfo = NetworkAdapter.GetNetworkAdapterInformation(false);//获取所有网络信息
            foreach (NetworkAdapterInformation info in listInfo)
            {
                if (!info.Name.ToLower().Contains("vmware") && 
                    !info.Name.ToLower().Contains("vpn") && 
                    !info.Name.ToLower().Contains("virtual") && 
                    !info.Name.ToLower().Contains("python") && 
                    !info.Name.ToLower().Contains("hyper-v") && 
                    !info.Name.ToLower().Contains("loopback"))
                {
                    if (strMac != "") strMac += ",";
                    strMac += info.MacAddress;
                }
            }
            return strMac;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetLocalIPList()
        {
            List<string> ret = new List<string>();
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                string fName = mo["Description"] as string;
                if (!(bool)mo["IPEnabled"])
                {
                    mo.Dispose();
                    continue;
                }
                if (fName.ToLower().Contains("vmware") ||
                    fName.ToLower().Contains("vpn") ||
                    fName.ToLower().Contains("virtual") ||
                    fName.ToLower().Contains("python") ||
                    fName.ToLower().Contains("hyper-v") ||
                    fName.ToLower().Contains("loopback"))
                {
                    mo.Dispose();
                    continue;
                }
                string[] ips = mo["IPAddress"] as string[];
                if (ips != null)
                {
                    foreach (string i in ips)
                    {
                        if (i != "0.0.0.0" && !i.Contains("::"))
                        {
                            ret.Add(i);
                        }
                    }
                }
                mo.Dispose();
            }
            moc.Dispose();
            mc.Dispose();
            return ret;
        }
        /// <summary>
        /// Returns the first address in WMI order, or "" when there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLocalIP()
        {
            string sIP = "";
            List<string> lst = GetLocalIPList();
            if (lst.Count > 0) sIP = lst[0];
            return sIP;
        }
        /// <summary>
        /// Resolves the name first, so an unknown host throws inside the try and gives false
        /// without sending anything. timeout is in seconds and becomes milliseconds, so the default
        /// 2 waits 2000 ms. Returns true only for IPStatus.Success, and any exception gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Ping(string ip, int timeout=2)
        {
            bool ret = false;
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(ip);
                if (addresses != null)
                {
                    Ping ping = new Ping();                                 //创建Ping对象

                    PingOptions pingOptions = new PingOptions();            //用来设置IP选项【可选】
                    pingOptions.DontFragment = true;

                    byte[] data = Encoding.ASCII.GetBytes("Wanderfull");    //使用的ping文本数据
                    //接受返回对象
                    PingReply reply = ping.Send(ip, timeout * 1000, data, pingOptions);
                    if (reply != null)
                    {
                        if (reply.Status == IPStatus.Success)
                            ret = true;
                    }
                }
            }
            catch
            {
            }
            return ret;
        }
        #endregion

        #region "数据转换"
        /// <summary>
        /// Two uppercase hex digits per byte: {0x0A, 0xFF} gives "0AFF"; null gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ByteToHexStr(byte[] byteValue)
        {
            string s = "";
            if (byteValue != null)
            {
                for (int i = 0; i < byteValue.Length; i++)
                {
                    s = s + byteValue[i].ToString("X2");
                }
            }
            return s;
        }
        /// <summary>
        /// Converts only the first valueLen bytes; a count past the array's end throws
        /// IndexOutOfRangeException, and zero or a negative count gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ByteToHexStr(byte[] byteValue, int valueLen)
        {
            string s = "";
            if (byteValue != null)
            {
                for (int i = 0; i < valueLen; i++)
                {
                    s = s + byteValue[i].ToString("X2");
                }
            }
            return s;
        }
        /// <summary>
        /// Strips spaces first, so "0A ff" gives {0x0A, 0xFF}, accepting either letter case. An odd
        /// count gets a trailing space so the length halves evenly. A non-hex pair throws
        /// FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] HexStrToByte(string strValue)
        {
            strValue = strValue.Replace(" ", "");
            if ((strValue.Length % 2) != 0)
                strValue += " ";
            byte[] returnBytes = new byte[strValue.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(strValue.Substring(i * 2, 2), 16);
            return returnBytes;
        }
        /// <summary>
        /// UTF-8 bytes as hex: "A" gives "41" and "é" gives "C3A9".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StrToHexStr(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            return ByteToHexStr(bytes);
        }
        /// <summary>
        /// mask is a 1-based bit position, not a bit mask: GetBit(10, 2) shifts by 1 and returns 1,
        /// and GetBit(10, 1) returns 0. A mask of 0 shifts by -1, which C# reduces to 31, so bit 31
        /// is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetBit(int resource, int mask)
        {
            mask--;
            return (resource >> mask) & 0x0001;
        }
        /// <summary>
        /// True when the bit at that 1-based position is set, as read by GetBit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckBit(int resource, int mask)
        {
            int ret = GetBit(resource, mask);
            return ret == 1;
        }
        /// <summary>
        /// Same 1-based position as GetBit: SetBit(10, 1, true) gives 11 and SetBit(10, 2, false)
        /// gives 8. The new value is returned; the caller's variable is not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int SetBit(int resource, int mask, bool flag)
        {
            mask--;
            if (flag)
            {
                resource = (resource) | (0x0001 << mask);
            }
            else
            {
                resource = (resource) & (~(0x0001 << mask));
            }
            return resource;
        }
        /// <summary>
        /// Returns a new array holding first and then second; a null array throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] MergerByte(byte[] first, byte[] second)
        {
            var bytRet = new byte[first.Length + second.Length];
            first.CopyTo(bytRet, 0);
            second.CopyTo(bytRet, first.Length);
            return bytRet;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] Crc16Byte(byte[] buf)
        {
            return Crc16.DataCrc(buf);
        }
        /// <summary>
        /// Turns the CRC bytes from Crc16.DataCrc into uppercase hex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Crc16Str(byte[] buf)
        {
            byte[] c = Crc16.DataCrc(buf);
            return ByteToHexStr(c);
        }
        /// <summary>
        /// Parses val as hex with the rules of HexStrToByte before computing the CRC.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Crc16Str(string val)
        {
            byte[] buf = HexStrToByte(val);
            return Crc16Str(buf);
        }
        /// <summary>
        /// Appends the CRC hex to val exactly as given, keeping spaces and letter case: "01 03"
        /// gives "01 03" plus the CRC. AddCrc16All instead re-encodes the input, so "01 03" gives
        /// "0103" plus the CRC, all uppercase. Both compute the CRC over the same bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AddCrc16(string val)
        {
            string crc = Crc16Str(val);
            return val + crc;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string AddCrc16All(string val)
        {
            byte[] bt = HexStrToByte(val);
            return ByteToHexStr(MergerByte(bt, Crc16.DataCrc(bt)));
        }
        /// <summary>
        /// Builds a code only when the lower-cased host name equals one fixed name or the local MAC
        /// list contains one fixed address; on any other machine it returns "" without raising an
        /// error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateRegistCode(string companyName)
        {
            string ret = "";
            bool blexp = (Dns.GetHostName().ToLower() == "evnotec");
            if (!blexp) {
                string strMac = GetLocalMac();
                blexp = strMac.Contains("6c-0b-84-bb-27-3f");
            }
            if (blexp)
            {
                ret = GetRegistCode(companyName);
            }
            return ret;
        }

        /// <summary>
        /// Turns a company name into a 49-character code: five groups of five characters joined by
        /// "-BMFS-". The name's characters are interleaved, the result is DES-encrypted, a
        /// 32-character hex window is chosen and reversed, and then fixed slices are rearranged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetRegistCode(string companyName)
        {
            string str, str1, str2, str3, str4, str5, str6, str7, str8, str9;
            string cndbstr = "";
            // Takes the first character, drops it, reverses the rest and repeats, so characters
            // come alternately from the front and the back: "ABCDE" gives "AEBDC". An empty name
            // gives "".
            for (; companyName.Length > 0;
                   companyName = companyName.Substring(1, companyName.Length - 1),
                   companyName = ReverseString(companyName))
                cndbstr += companyName.Substring(0, 1);
            string md5str3 = DesEncrypt(cndbstr);

            // DesEncrypt output is a multiple of 16 hex characters, so a short name's 16
            // characters get whole padding blocks from a fixed word until there are at least 32.
            while (md5str3.Length < 32)
                md5str3 += DesEncrypt("torrania");

            // All lengths here are multiples of 16: 32 keeps itself, 48 drops 8 from each end, 64
            // drops 16, 80 drops 24, and 96 or more keeps the last 32.
            if (md5str3.Length < 48)
                md5str3 = md5str3.Substring(0, 32);
            else if (md5str3.Length == 48)
            {
                md5str3 = md5str3.Substring(8, md5str3.Length - 16);
            }
            else if (md5str3.Length == 64)
            {
                md5str3 = md5str3.Substring(16, md5str3.Length - 32);
            }
            else if (md5str3.Length == 80)
            {
                md5str3 = md5str3.Substring(24, md5str3.Length - 48);
            }
            else
                md5str3 = md5str3.Substring(md5str3.Length - 32);
            md5str3 = md5str3.Replace("-", "");
            while (md5str3.Length < 32)
            {
                md5str3 += DesEncrypt("torrania");
                md5str3 = md5str3.Replace("-", "");
            }
            // From here on the string is exactly 32 characters long, which the fixed slicing below
            // relies on.
            md5str3 = md5str3.Substring(0, 32);
            md5str3 = ReverseString(md5str3);
            // With the reversed 32 characters numbered 0 to 31: str takes 0-2 and str1 30-31, str2
            // 5-6 and str3 25-27, str4 8-10 and str5 22-23, str6 11-12 and str7 19-21, str8 13-15
            // and str9 17-18. Positions 3, 4, 7, 16, 24, 28 and 29 are never used.
            str = md5str3.Substring(0, 3);
            str1 = md5str3.Substring(md5str3.Length - 2);
            md5str3 = md5str3.Substring(3, md5str3.Length - 5);
            md5str3 = md5str3.Substring(2, md5str3.Length - 4);
            str2 = md5str3.Substring(0, 2);
            str3 = md5str3.Substring(md5str3.Length - 3);
            md5str3 = md5str3.Substring(2, md5str3.Length - 5);
            md5str3 = md5str3.Substring(1, md5str3.Length - 2);
            str4 = md5str3.Substring(0, 3);
            str5 = md5str3.Substring(md5str3.Length - 2);
            md5str3 = md5str3.Substring(3, md5str3.Length - 5);
            str6 = md5str3.Substring(0, 2);
            str7 = md5str3.Substring(md5str3.Length - 3);
            md5str3 = md5str3.Substring(2, md5str3.Length - 5);
            str8 = md5str3.Substring(0, 3);
            str9 = md5str3.Substring(md5str3.Length - 2);
            // Each group is a 2-character slice next to a reversed 3-character slice, or the other
            // way round, so every group is 5 characters and the whole code is 25 + 4 * 6 = 49
            // characters.
            string s = str9 + ReverseString(str4) + "-BMFS-" + ReverseString(str8) + str5 + "-BMFS-" + ReverseString(str) + str6 + "-BMFS-" + str1 + ReverseString(str7) + "-BMFS-" + ReverseString(str3) + str2;
            return s;
        }
        #endregion

        #region "压缩解压"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToPinYin(string hanZi)
        {
            return ChineseToPinYin.ToPY(hanZi);
        }
        /// <summary>
        /// Writes the archive beside the source under the same base name, so dir\report.txt gives
        /// dir\report.zip, and replaces any existing file there. The archive holds one entry named
        /// after the file, stamped with the current time, at compression level 9 and with an
        /// optional password. Returns false only when the source is missing; other errors are
        /// rethrown. Two sources that differ only in extension map to the same zip.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ZipFile(string sourceFile, string password=null)
        {
            bool ret = false;
            if (File.Exists(sourceFile))
            {
                try
                {
                    string strDir = Path.GetDirectoryName(sourceFile);
                    string strFile = Path.GetFileNameWithoutExtension(sourceFile);
                    strDir = strDir + @"\" + strFile + ".zip";
                    using (ZipOutputStream s = new ZipOutputStream(File.Create(strDir)))
                    {
                        s.SetLevel(9); // 压缩质量和压缩速度的平衡点：m_Level='0'：不压缩，直接存储; m_Level 1-9 压缩级别，9：最慢压缩
                        if (!string.IsNullOrEmpty(password))
                            s.Password = password;
                        byte[] buffer = new byte[4096];
                        //压缩文件中的文件名
                        ZipEntry entry = new ZipEntry(Path.GetFileName(sourceFile));
                        entry.DateTime = DateTime.Now;
                        s.PutNextEntry(entry);
                        using (FileStream fs = File.OpenRead(sourceFile))
                        {
                            int sourceBytes;
                            // Copies in 4096-byte chunks; the last pass reads 0 bytes and writes
                            // nothing.
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                        s.Finish();
                        s.Close();
                    }
                    ret = true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return ret;
        }
        /// <summary>
        /// Packs only the files directly inside the folder, without subfolders, as flat entries.
        /// The archive path is sourcePath + ".zip", so dir\logs gives dir\logs.zip beside the
        /// folder, while a path ending in a backslash would put a file named ".zip" inside the
        /// folder. The file list is read before the archive is created, so the archive never
        /// includes itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ZipPath(string sourcePath, string password=null)
        {
            bool ret = false;
            if (Directory.Exists(sourcePath))
            {
                try
                {
                    string[] filenames = Directory.GetFiles(sourcePath);
                    string zipfile = sourcePath + ".zip";
                    using (ZipOutputStream s = new ZipOutputStream(File.Create(zipfile)))
                    {
                        s.SetLevel(9); // 压缩质量和压缩速度的平衡点：m_Level='0'：不压缩，直接存储; m_Level 1-9 压缩级别，9：最慢压缩
                        if (!string.IsNullOrEmpty(password))
                            s.Password = password;
                        byte[] buffer = new byte[4096];
                        foreach (string file in filenames)
                        {
                            ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                            entry.DateTime = DateTime.Now;
                            s.PutNextEntry(entry);
                            using (FileStream fs = File.OpenRead(file))
                            {
                                int sourceBytes;
                                do
                                {
                                    sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                    s.Write(buffer, 0, sourceBytes);
                                } while (sourceBytes > 0);
                            }      
                        }
                        s.Finish();
                        s.Close();
                    }
                    ret = true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return ret;
        }
        /// <summary>
        /// Extracts into unZipDir, or by default into a folder beside the zip named after it, so
        /// dir\a.zip goes to dir\a; the folder is created if needed. Every entry is written by its
        /// file name alone, which flattens folders in the archive, and a later entry with the same
        /// name overwrites an earlier one. Directory entries give an empty name and are skipped.
        /// Returns false only when the zip is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UnZipFile(string zipFile, string unZipDir = "", string password=null)
        {
            bool ret = false;
            if (File.Exists(zipFile))
            {
                try
                {
                    string fileName = Path.GetFileNameWithoutExtension(zipFile);
                    string strDir = Path.GetDirectoryName(zipFile);
                    string DefaultDir = strDir + @"\" + fileName;
                    if (!string.IsNullOrEmpty(unZipDir))
                        DefaultDir = unZipDir;
                    if (DefaultDir.Length > 0)
                    {
                        Directory.CreateDirectory(DefaultDir);
                    }
                    using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFile)))
                    {
                        if (!string.IsNullOrEmpty(password))
                            s.Password = password;
                        ZipEntry theEntry;
                        while ((theEntry = s.GetNextEntry()) != null)
                        {
                            String strFileName = Path.GetFileName(theEntry.Name);
                            if (strFileName != String.Empty)
                            {
                                strFileName = DefaultDir + @"\" + strFileName;
                                //将读出来的压缩文件写向创建的临时文件
                                byte[] data = new byte[2048];
                                // ZipInputStream.Read stops at the end of the current entry, so
                                // this loop copies exactly one entry into the new file.
                                int size = s.Read(data, 0, data.Length);
                                using (FileStream fsw = File.Create(strFileName))
                                {
                                    while (size > 0)
                                    {
                                        fsw.Write(data, 0, size);
                                        size = s.Read(data, 0, data.Length);
                                    }
                                }
                            }
                        }
                        s.Close();
                    }
                    ret = true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return ret;
        }
        #endregion

        #region "Json解析"
        /// <summary>
        /// Hands the check to JsonSplit; the second overload also returns the position where
        /// parsing failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsJson(string json)
        {
            return JsonSplit.IsJson(json);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsJson(string json, out int errIndex)
        {
            return JsonSplit.IsJson(json, out errIndex);
        }
        /// <summary>
        /// A table with rows becomes indented JSON, an array of row objects. An empty table gets a
        /// "#" prefix and is written with one placeholder row holding a value per column type,
        /// because a bare "[]" would carry no columns back. The placeholder row is then removed;
        /// JsonToDataTable drops the "#" and clears that row. The caller's table is changed while
        /// the call runs. null gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DataTableToJson(DataTable dt)
        {
            string jstr = "";
            if (dt != null)
            {
                bool isEmpty = dt.Rows.Count == 0;
                if (isEmpty)
                {
                    jstr = "#";
                    dt.Rows.Add();
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        string colName = dt.Columns[i].ColumnName;
                        Type colType = dt.Columns[i].DataType;
                        // Placeholder values per column type, such as long.MinValue for Int64,
                        // DateTime.MinValue for DateTime and false for bool; any other type gets
                        // DBNull.
                        if (colType == typeof(Int16)) dt.Rows[0][colName] = 0;
                        else if (colType == typeof(Int32)) dt.Rows[0][colName] = 1;
                        else if (colType == typeof(Int64)) dt.Rows[0][colName] = long.MinValue;
                        else if (colType == typeof(byte)) dt.Rows[0][colName] = 0;
                        else if (colType == typeof(double)) dt.Rows[0][colName] = double.MinValue;
                        else if (colType == typeof(decimal)) dt.Rows[0][colName] = decimal.MinValue;
                        else if (colType == typeof(DateTime)) dt.Rows[0][colName] = DateTime.MinValue;
                        else if (colType == typeof(bool)) dt.Rows[0][colName] = false;
                        else dt.Rows[0][colName] = DBNull.Value;
                    }
                }
                jstr += JsonConvert.SerializeObject(dt, Newtonsoft.Json.Formatting.Indented);
                // Takes the placeholder row out again, so the caller gets its table back with no
                // rows.
                if(isEmpty) dt.Rows.Clear();
            }
            return jstr;
        }
        /// <summary>
        /// Drops a leading "#", deserializes the table, sets TableName (default ""), and clears the
        /// placeholder row of a table that was empty. Column types are those Newtonsoft infers from
        /// the values, so an Int32 column comes back as Int64. A null json throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable JsonToDataTable(string json, string tableName="")
        {
            bool isEmpty = false;
            if(json.StartsWith("#"))
            {
                isEmpty = true;
                json = json.Substring("#".Length);
            }
            DataTable ret = (DataTable)JsonConvert.DeserializeObject(json, typeof(DataTable));
            if (ret != null)
            {
                ret.TableName = tableName;
                if(isEmpty) ret.Rows.Clear();
            }
            return ret;
        }
        /// <summary>
        /// Surrounds the serialized object with one more pair of braces, so the text begins with
        /// "{{" and ends with "}}". JsonToDictionary and GetKeyValue strip that pair again through
        /// TrimDictionaryBraces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DictionaryToJson(Dictionary<string, object> dic)
        {
            string jstr = JsonConvert.SerializeObject(dic, Newtonsoft.Json.Formatting.Indented);//序列化的结果就是一个Json的字符串
            jstr = '{' + jstr + '}';
            return jstr;
        }
        /// <summary>
        /// Accepts JSON with or without the doubled braces. Nested objects come back as JObject,
        /// arrays as JArray and whole numbers as Int64.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> JsonToDictionary(string json)
        {
            json = TrimDictionaryBraces(json);
            Dictionary<string, object> ret = (Dictionary<string, object>)JsonConvert.DeserializeObject(json, typeof(Dictionary<string, object>));
            return ret;
        }
        /// <summary>
        /// Takes off the outer pair of braces that DictionaryToJson puts around its JSON.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string TrimDictionaryBraces(string json)
        {
            // "{{...}}" becomes "{...}"; any other text is returned unchanged.
            return json.StartsWith("{{") ? json.Substring(1, json.Length - 2) : json;
        }
        /// <summary>
        /// Pairs names and values by index. Empty arrays or arrays of different lengths give an
        /// empty dictionary without an error. A repeated name makes Add throw ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> ArrayToDictionary(string[] nameArray, Object[] valueArray)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            if (nameArray.Length > 0 && nameArray.Length == valueArray.Length)
            {
                for (int i = 0; i < nameArray.Length; i++)
                {
                    ret.Add(nameArray[i], valueArray[i]);
                }
            }
            return ret;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DbParameterToJson(DbParameter[] parameters)
        {
            Dictionary<string, object[]> param = new Dictionary<string, object[]>();
            if (parameters != null)
            {
                //将数组转成字典，进行序列化成包含数组信息的字符 
                foreach (DbParameter d in parameters)
                {
                    param.Add(d.ParameterName, new object[] { d.Value, d.Size, d.Direction });
                }
            }
            //序列化的结果就是一个Json的字符串
            string jsonStr = JsonConvert.SerializeObject(param);
            return jsonStr;
        }
        /// <summary>
        /// Rebuilds SqlParameters in JSON order from the [Value, Size, Direction] arrays of
        /// DbParameterToJson. Values come back as JSON types, so whole numbers are Int64 and text
        /// is string. A direction number outside the three cases becomes Input. null or empty input
        /// gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbParameter[] JsonToDbParameter(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            //反序列化json
            Dictionary<string, object[]> param = (Dictionary<string, object[]>)JsonConvert.DeserializeObject(json, typeof(Dictionary<string, object[]>));
            DbParameter[] parameters = new DbParameter[param.Count];
            int index = 0;
            foreach (KeyValuePair<string, object[]> kv in param)
            {
                DbParameter tmp = new SqlParameter();
                tmp.ParameterName = kv.Key;
                tmp.Value = kv.Value[0];
                tmp.Size = Convert.ToInt32(kv.Value[1]);
                switch (Convert.ToInt32(kv.Value[2]))
                {
                    case (int)ParameterDirection.Output:
                        tmp.Direction = ParameterDirection.Output;
                        break;
                    case (int)ParameterDirection.InputOutput:
                        tmp.Direction = ParameterDirection.InputOutput;
                        break;
                    case (int)ParameterDirection.ReturnValue:
                        tmp.Direction = ParameterDirection.ReturnValue;
                        break;
                    default:
                        tmp.Direction = ParameterDirection.Input;
                        break;
                }
                parameters[index] = tmp;
                index++;
            }
            return parameters;
        }

        /// <summary>
        /// Strings and chars come back as they are, without quotes: ToJson("x") gives "x".
        /// DataTable, Dictionary&lt;string, object&gt; and DbParameter[] use their special forms
        /// described above. Anything else is indented JSON, and null gives "null".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToJson(object obj)
        {
            string ret;
            if (obj is string || obj is char)
            {
                ret = obj.ToString();
            }
            else if (obj is DataTable)
            {
                ret = Operation.DataTableToJson(obj as DataTable);
            }
            else if (obj is Dictionary<string, object>)
            {
                ret = Operation.DictionaryToJson(obj as Dictionary<string, object>);
            }
            else if (obj is DbParameter[])
            {
                ret = Operation.DbParameterToJson((DbParameter[])obj);
            }
            else
                ret = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented);
            return ret;
        }
        /// <summary>
        /// Chooses the special reader by exact type, so a subclass of DataTable or of the
        /// dictionary type goes to plain deserialization.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T JsonToT<T>(string json)
        {
            T ret = default(T);
            if (typeof(T) == typeof(DataTable))
            {
                ret = (T)(object)Operation.JsonToDataTable(json);
            }
            else if (typeof(T) == typeof(Dictionary<string, object>))
            {
                ret = (T)(object)Operation.JsonToDictionary(json);
            }
            else if (typeof(T) == typeof(DbParameter[]))
            {
                ret = (T)(object)Operation.JsonToDbParameter(json);
            }
            else
                ret = (T)JsonConvert.DeserializeObject(json, typeof(T));
            return ret;
        }
        /// <summary>
        /// Searches the dictionary form of source for keyName, recursing into each value through
        /// GetKeyValue. When source doesn't parse as a dictionary, it searches the first element of
        /// source read as an array; a second failure leaves "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetKeyValueold(string source, string keyName)
        {
            string ret = "";
            try
            {
                Dictionary<string, object> dic = JsonToDictionary(source);
                foreach (KeyValuePair<string, object> kv in dic)
                {
                    string v = Convert.ToString(kv.Value);
                    if (kv.Key == keyName)
                    {
                        ret = v;
                        break;
                    }
                    ret = GetKeyValue(v, keyName);
                    if (ret != "")
                    {
                        break;
                    }
                }
            }
            catch
            {
                try
                {
                    JArray jArray = (JArray)JsonConvert.DeserializeObject(source);
                    if (jArray.Count > 0)
                    {
                        string jStr = Convert.ToString(jArray[0]);
                        ret = GetKeyValue(jStr, keyName);
                    }
                }
                catch
                {
                }
            }
            return ret;
        }
        /// <summary>
        /// Depth-first search for the first key equal to keyName, case-sensitive, returning its
        /// value as text, with objects as indented JSON. For {"a":{"b":5},"b":7} and key "b", key
        /// "a" doesn't match, so its value is searched first and "5" is returned before the outer
        /// "b" is reached. Returns "" when nothing is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetKeyValue(string source, string keyName)
        {
            string ret = "";
            try
            {
                source = TrimDictionaryBraces(source);
                var json = (JContainer)JsonConvert.DeserializeObject(source);
                // Only the first element of an array is searched; an empty array throws and the
                // catch returns "".
                if(json is JArray)
                {
                    string jStr = Convert.ToString(((JArray)json)[0]);
                    ret = GetKeyValue(jStr, keyName);
                }
                else if(json is JObject)
                {
                    Dictionary<string, object> dic = JsonToDictionary(source);
                    foreach (KeyValuePair<string, object> kv in dic)
                    {
                        string v = Convert.ToString(kv.Value);
                        if (kv.Key == keyName)
                        {
                            ret = v;
                            break;
                        }
                        ret = GetKeyValue(v, keyName);
                        // An empty result from the inner search counts as not found, so the loop
                        // moves on to the next key.
                        if (ret != "")
                        {
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            return ret;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetValueFromJson(string json, string key)
        {
            return GetKeyValue(json, key);
        }
        /// <summary>
        /// The top level must be a JSON array, or the cast throws InvalidCastException; the items
        /// stay as JToken objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Object> ArrayJsonToList(string json)
        {
            JArray jArray = (JArray)JsonConvert.DeserializeObject(json);
            var datas = new List<Object>();
            for (int i = 0; i < jArray.Count; i++)
            {
                datas.Add(jArray[i]);
            }
            return datas;
        }
        #endregion

        #region "WebService方式"
        /// <summary>
        /// Both values arrive DES-hex encrypted and are decrypted before being compared with
        /// WebSvcCaller.SoapUserName and SoapPassword. An empty or null value gives false;
        /// malformed hex throws out of the method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ValiSoapHeader(string userName, string password)
        {
            bool ret = false;
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
            {
                userName = Operation.DesDecrypt(userName);
                password = Operation.DesDecrypt(password);
                if (userName == WebSvcCaller.SoapUserName && password == WebSvcCaller.SoapPassword)
                {
                    ret = true;
                }
            }
            return ret;

        }
        /// <summary>
        /// The three Query methods hand the call to WebSvcCaller by HTTP POST, HTTP GET or SOAP and
        /// return the XML reply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XmlDocument QueryPostWebService(string URL, string methodName, Hashtable pars)
        {
            return WebSvcCaller.QueryPostWebService(URL, methodName, pars);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XmlDocument QueryGetWebService(string URL, string methodName, Hashtable pars)
        {
            return WebSvcCaller.QueryGetWebService(URL, methodName, pars);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XmlDocument QuerySoapWebService(string URL, string methodName, Hashtable pars)
        {
            return WebSvcCaller.QuerySoapWebService(URL, methodName, pars);
        }
        /// <summary>
        /// Pairs parsN with parsV by index into a Hashtable, so parsV must be at least as long as
        /// parsN and a repeated name throws. The reply's first table must have exactly three rows:
        /// row 0 holds the table name, row 1 the JSON and row 2 the error text. An empty error
        /// gives the table, any other error text is thrown, and any other row count gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DataTable GetDataTableFromWebService(string URL, string methodName, string[] parsN, Object[] parsV)
        {
            DataTable ret = null;
            Hashtable pars = new Hashtable();
            if (parsN != null && parsV != null)
            {
                for (int i = 0; i < parsN.Length; i++)
                {
                    pars.Add(parsN[i], parsV[i]);
                }
            }
            XmlDocument xmlDoc = Operation.QuerySoapWebService(URL, methodName, pars);
            DataSet ds = Operation.ConvertXMLDocToDataSet(xmlDoc);
            if (ds != null)
            {
                var table = ds.Tables[0];
                if (table.Rows.Count == 3)
                {
                    string tableName = table.Rows[0][0].ToString();
                    string json = table.Rows[1][0].ToString();
                    string fail = table.Rows[2][0].ToString();
                    if (string.IsNullOrEmpty(fail))
                    {
                        ret = JsonToDataTable(json, tableName);
                    }
                    else
                    {
                        throw new Exception(fail);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Calls the service's GetDataFromTable; where, orderBy and returnFields go as text to the
        /// service.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable GetDataTableFromWebService(string URL, string tbName, string where="", string orderBy="", string returnFields="*")
        {
            string[] names = new string[] { "_TableName", "_Where", "_OrderBy", "_ReturnFields" };
            Object[] values = new Object[] { tbName, where, orderBy, returnFields };
            return GetDataTableFromWebService(URL, "GetDataFromTable", names, values);
        }
        /// <summary>
        /// Calls GetDataFromProc with the parameters as DbParameterToJson text; null parameters are
        /// sent as "{}".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable GetDataTableProcFromWebService(string URL, string procName, DbParameter[] param = null)
        {
            string parameters = DbParameterToJson(param);
            string[] names = new string[] { "_ProcName", "_Param" };
            Object[] values = new Object[] { procName, parameters };
            return GetDataTableFromWebService(URL, "GetDataFromProc", names, values);
        }
        /// <summary>
        /// fieldName goes as the list of fields to return, and the first column of the first row is
        /// the result, so "a,b" yields the value of a. Gives null when there are no rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetValueFromWebService(string URL, string tbName, string fieldName, string where="", string orderBy="")
        {
            DataTable dt = GetDataTableFromWebService(URL, tbName, where,orderBy,fieldName);
            object ret = null;
            if (dt != null && dt.Rows.Count>0)
            {
                DataRow dr = dt.Rows[0];
                ret = dr[0];
            }
            return ret;
        }
        /// <summary>
        /// Each name from the comma split is used as it is, without trimming, so "a, b" looks for a
        /// column named " b", and DataRow throws ArgumentException when a column is absent. Gives
        /// an empty dictionary when there are no rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> GetValuesFromWebService(string URL, string tbName, string fieldNames, string where = "", string orderBy = "")
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            DataTable dt = GetDataTableFromWebService(URL, tbName, where, orderBy, fieldNames);
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                string[] fields = fieldNames.Split(',');
                foreach (string key in fields)
                {
                    ret.Add(key, dr[key]);
                }
            }
            return ret;
        }
        /// <summary>
        /// Resolves to the public ExecProcFromWebService overload and returns its payload text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetValueProcFromWebService(string URL, string procName, DbParameter[] param, string outName)
        {
            return ExecProcFromWebService(URL, procName, param, outName);
        }
        /// <summary>
        /// Expects a two-row reply: row 0 holds the affected count as text and row 1 the error
        /// text. Returns true only when the count is exactly "1", so 0 or 2 affected rows give
        /// false. Error text is thrown, and any other row count gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IUDFromWebService(string URL, string methodName, string[] parsN, Object[] parsV)
        {
            bool ret = false;
            Hashtable pars = new Hashtable();
            if (parsN != null && parsV != null)
            {
                for (int i = 0; i < parsN.Length; i++)
                {
                    pars.Add(parsN[i], parsV[i]);
                }
            }
            XmlDocument xmlDoc = Operation.QuerySoapWebService(URL, methodName, pars);
            DataSet ds = Operation.ConvertXMLDocToDataSet(xmlDoc);
            if (ds != null)
            {
                var table = ds.Tables[0];
                if (table.Rows.Count == 2)
                {
                    string len = table.Rows[0][0].ToString();
                    string fail = table.Rows[1][0].ToString();
                    if (string.IsNullOrEmpty(fail))
                    {
                        ret = (len == "1");
                    }
                    else
                    {
                        throw new Exception(fail);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Sends the row as DictionaryToJson text, with its doubled braces, to the service's
        /// InsertDB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool InsertFromWebService(string URL, string tbName, Dictionary<string, object> dic)
        {
            string json = DictionaryToJson(dic);
            string[] names = new string[] { "_TableName", "_Data" };
            Object[] values = new Object[] { tbName, json };
            return IUDFromWebService(URL, "InsertDB", names, values);
        }
        /// <summary>
        /// Mismatched or empty arrays turn into an empty dictionary through ArrayToDictionary,
        /// which is then sent anyway.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool InsertFromWebService(string URL, string tbName, string[] fieldNames, object[] fieldValues)
        {
            Dictionary<string, object> dic = ArrayToDictionary(fieldNames, fieldValues);
            return InsertFromWebService(URL, tbName, dic);
        }
        /// <summary>
        /// Sends the new values as doubled-brace JSON together with the where text to UpdateDB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateFromWebService(string URL, string tbName, Dictionary<string, object> dic, string where)
        {
            string json = DictionaryToJson(dic);
            string[] names = new string[] { "_TableName", "_Data", "_Where" };
            Object[] values = new Object[] { tbName, json, where };
            return IUDFromWebService(URL, "UpdateDB", names, values);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateFromWebService(string URL, string tbName, string[] fieldNames, object[] fieldValues, string where)
        {
            Dictionary<string, object> dic = ArrayToDictionary(fieldNames, fieldValues);
            return UpdateFromWebService(URL, tbName, dic, where);
        }
        /// <summary>
        /// Sends the table name and where text to DeleteDB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteFromWebService(string URL, string tbName, string where)
        {
            string[] names = new string[] { "_TableName", "_Where" };
            Object[] values = new Object[] { tbName, where };
            return IUDFromWebService(URL, "DeleteDB", names, values);
        }
        /// <summary>
        /// Also expects two rows, but in another layout from IUDFromWebService: row 0 is a status
        /// and row 1 the payload. Status "1" returns the payload text; any other status throws the
        /// payload as the message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ExecProcFromWebService(string URL, string methodName, string[] parsN, Object[] parsV)
        {
            object ret = null;
            Hashtable pars = new Hashtable();
            if (parsN != null && parsV != null)
            {
                for (int i = 0; i < parsN.Length; i++)
                {
                    pars.Add(parsN[i], parsV[i]);
                }
            }
            XmlDocument xmlDoc = Operation.QuerySoapWebService(URL, methodName, pars);
            DataSet ds = Operation.ConvertXMLDocToDataSet(xmlDoc);
            if (ds != null)
            {
                var table = ds.Tables[0];
                if (table.Rows.Count == 2)
                {
                    string fail = table.Rows[0][0].ToString();
                    string json = table.Rows[1][0].ToString();
                    if (fail == "1")
                    {
                        ret = json;
                    }
                    else
                    {
                        throw new Exception(json);
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Calls ExecProc with _ProcName, the parameters as JSON and the name of the output
        /// parameter to report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object ExecProcFromWebService(string URL, string procName, DbParameter[] param = null, string outName="")
        {
            string parameters = DbParameterToJson(param);
            string[] names = new string[] { "_ProcName", "_Param", "_OutName" };
            Object[] values = new Object[] { procName, parameters, outName };
            return ExecProcFromWebService(URL, "ExecProc", names, values);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ConvertXMLDocToDataSet(XmlDocument xmlDoc)
        {
            return WebSvcCaller.ConvertXMLDocToDataSet(xmlDoc);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ConvertXMLStrToDataSet(string xmlStr)
        {
            return WebSvcCaller.ConvertXMLStrToDataSet(xmlStr);
        }
        /// <summary>
        /// Wraps the DataSet in an XmlDataDocument and rewrites every DateTime column of the first
        /// table as "yyyy/MM/dd HH:mm:ss" text, in the row elements named like the root's first
        /// child. Needs at least one table and one row element under the root. EnforceConstraints
        /// is set to false because an XmlDataDocument bound to a DataSet throws
        /// InvalidOperationException on node edits otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XmlDataDocument ConvertDataSetToXMLDoc(DataSet dataset)
        {
            XmlDataDocument xmlDataDoc = new XmlDataDocument(dataset);
            for (int j = 0; j < dataset.Tables[0].Columns.Count; j++)
            {
                if (dataset.Tables[0].Columns[j].DataType == typeof(DateTime))
                {
                    string coName = dataset.Tables[0].Columns[j].ColumnName;
                    XmlElement root = xmlDataDoc.DocumentElement;
                    XmlNodeList nodeList = root.SelectNodes(root.FirstChild.Name);
                    foreach (XmlNode xmlNode in nodeList)
                    {
                        XmlNodeList coNode = xmlNode.SelectNodes(coName);
                        dataset.EnforceConstraints = false;
                        foreach (XmlNode coTemp in coNode)
                        {
                            coTemp.InnerText = Convert.ToDateTime(coTemp.InnerText).ToString("yyyy/MM/dd HH:mm:ss");
                        }
                    }
                }
            }
            return xmlDataDoc;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XmlDataDocument BuildXml(DataSet ds)
        {
            return ConvertDataSetToXMLDoc(ds);
        }
        /// <summary>
        /// Writes the table as UTF-16 XML into memory, reads the bytes back and decodes them with
        /// the same encoding. DataTable.WriteXml requires TableName to be set. A null table gives
        /// "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertDataTableToXmlStr(DataTable dt)
        {
            if (dt != null)
            {
                MemoryStream ms = null;
                XmlTextWriter xmlWriter = null;
                try
                {
                    ms = new MemoryStream();
                    xmlWriter = new XmlTextWriter(ms, Encoding.Unicode);
                    dt.WriteXml(xmlWriter);
                    int count = (int)ms.Length;
                    byte[] temp = new byte[count];
                    ms.Seek(0, SeekOrigin.Begin);
                    ms.Read(temp, 0, count);

                    //返回Unicode编码的文本
                    return Encoding.Unicode.GetString(temp).Trim();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (xmlWriter != null)
                    {
                        xmlWriter.Close();
                        ms.Close();
                        ms.Dispose();
                    }
                }
            }
            return "";
        }
        #endregion

        #region "图片操作"
        /// <summary>
        /// Hands loading of the file into the WPF Image to ImageDecoder.SetSource.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadImage(Image image, string fileFullPath)
        {
            ImageDecoder.SetSource(image, fileFullPath);
        }
        #endregion

        #region "HTTP访问操作"
        /// <summary>
        /// HttpPost, HttpGet and HttpPostAsync hand the call to HttpHelper; only HttpPost passes an
        /// optional cookie container.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HttpPost(string url, string postDataStr, System.Net.CookieContainer cookie = null)
        {
            return HttpHelper.HttpPost(url, postDataStr, cookie);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HttpGet(string url, string getDataStr)
        {
            return HttpHelper.HttpGet(url, getDataStr);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HttpPostAsync(string url, string postDataStr)
        {
            return HttpHelper.HttpPostAsync(url, postDataStr);
        }
        #endregion

        #region "汉字转Unicode字符串"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string StringToUnicode(string str)
        {
            char[] arrChar = str.ToCharArray();

            StringBuilder strUnicode = new StringBuilder();

            for (int i = 0; i < arrChar.Length; i++)
            {
                //将每一个字符转换为字节数组
                byte[] bts = Encoding.Unicode.GetBytes(arrChar[i].ToString());

                //每2个字节合并，然后再转换为16进制数值
                strUnicode.Append(String.Format("\\u{0:X2}{1:X2}", bts[1], bts[0]));
            }
            return strUnicode.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UnicodeToString(string str)
        {
            string val = "";
            Regex re = new Regex("\\\\u([0-9A-F]{2,})");
            val = re.Replace(str, delegate(Match m1)
            {
                return ((char)Convert.ToInt32(m1.Groups[1].Value, 16)).ToString();
            });
            return val;
        }
        #endregion

        #region "应用配置操作"
        /// <summary>
        /// Reads the key through ConfigHelper.GetAppConfig.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAppSetting(string key)
        {
            return ConfigHelper.GetAppConfig(key);
        }
        #endregion

        #region "Windows服务"
        /// <summary>
        /// 判断服务是否存在
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceIsExist(string serviceName)
        {
            return WinServiceHelper.ServiceIsExist(serviceName);
        }
        /// <summary>
        /// Installs the service and then starts it; returns true only when both steps succeed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceInstall(string serviceName, string displayName, string binaryFilePath, string description)
        {
            bool ret = WinServiceHelper.ServiceInstall(serviceName, displayName, binaryFilePath, description);
            if(ret)
            {
                ret = ServiceStart(serviceName);
            }
            return ret;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceUninstall(string serviceName)
        {
            return WinServiceHelper.UninstallService(serviceName);
        }
        /// <summary>
        /// 判断服务是否正在运行
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceIsRuning(string serviceName)
        {
            return WinServiceHelper.ServiceIsRuning(serviceName);
        }
        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceStart(string serviceName)
        {
            return WinServiceHelper.ServiceStart(serviceName);
        }
        /// <summary>
        /// 停止服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceStop(string serviceName)
        {
            return WinServiceHelper.ServiceStop(serviceName);
        }
        /// <summary>
        /// 重启服务
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceRestart(string serviceName)
        {
            return WinServiceHelper.ServiceRestart(serviceName);
        }
        #endregion

        #region "操作系统"
        /// <summary>
        /// 获取操作系统版本
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOsVersion()
        {
            return OsHelper.GetOsVersion();
        }
        /// <summary>
        /// 获取操作系统位数；0-未知，32-32位操作系统，64-64位操作系统
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetOsBit()
        {
            return OsHelper.GetOsBit();
        }
        /// <summary>
        /// 获取操作系统主版本号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetOsVerMajor()
        {
            return OsHelper.GetOsVerMajor();
        }
        #endregion

        #region "WCF访问方式"
        /// <summary>
        /// Builds a proxy of T for url through WcfInvokeFactory; bing is the binding name passed on
        /// to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T CreateWcfInvokeFactory<T>(string url, TransferMode mode, string bing = "basicHttpBinding")
        {
            return WcfInvokeFactory.CreateServiceByUrl<T>(url, mode, bing);
        }
        /// <summary>
        /// Uses TransferMode.Buffered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T CreateWcfInvokeFactory<T>(string url, string bing= "basicHttpBinding")
        {
            return CreateWcfInvokeFactory<T>(url, TransferMode.Buffered, bing);
        }
        /// <summary>
        /// Each call builds a new proxy. The reply list holds the table name at [0], the JSON at
        /// [1] and the error text at [2]. An empty error gives the table; otherwise the error is
        /// thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable GetDataTableFromWcf(string url, string tbName, string where = "", string orderBy = "", string returnFields = "*")
        {
            DataTable ret = null;
            IDbService service = CreateWcfInvokeFactory<IDbService>(url, "BasicHttpBinding_IDbService");
            List<string> lst = service._GetData(tbName, where, orderBy, returnFields);
            if (lst[2] == "")
            {
                ret = JsonToDataTable(lst[1], lst[0]);
            }
            else
            {
                throw new Exception(lst[2]);
            }
            return ret;
        }
        /// <summary>
        /// The reply list holds the table name at [0], the JSON at [1], output-parameter JSON at
        /// [2] and the error at [3]. Null parameters are sent as "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable GetDataTableProcFromWcf(string url, string procName, DbParameter[] param)
        {
            DataTable ret = null;
            IDbService service = CreateWcfInvokeFactory<IDbService>(url, "BasicHttpBinding_IDbService");
            string parameters = "";
            if (param != null)
                parameters = Operation.ToJson(param);
            List<string> lst = service._GetDataProc(procName, parameters);
            if (lst[3] == "")
            {
                ret = JsonToDataTable(lst[1], lst[0]);
            }
            else
            {
                throw new Exception(lst[3]);
            }
            return ret;
        }
        /// <summary>
        /// Always serializes param, so null is sent as "null". outParamValue becomes a dictionary
        /// when slot [2] is non-empty and stays null otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable GetDataTableProcFromWcf(string url, string procName, DbParameter[] param, out object outParamValue)
        {
            DataTable ret = null;
            outParamValue = null;
            IDbService service = CreateWcfInvokeFactory<IDbService>(url, "BasicHttpBinding_IDbService");
            string parameters = Operation.ToJson(param);
            List<string> lst = service._GetDataProc(procName, parameters);
            if (lst[3] == "")
            {
                ret = JsonToDataTable(lst[1], lst[0]);
                if(lst[2] != "")
                    outParamValue = JsonToDictionary(lst[2]);
            }
            else
            {
                throw new Exception(lst[3]);
            }
            return ret;
        }
        /// <summary>
        /// Sends no ordering and uses fieldName as the field list; the result is the first column
        /// of the first row, or null when there are no rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetValueFromWcf(string url, string tbName, string fieldName, string where = "")
        {
            DataTable dt = GetDataTableFromWcf(url, tbName, where, "", fieldName);
            object ret = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                ret = dr[0];
            }
            return ret;
        }
        /// <summary>
        /// Keys are the column names of the result, not the requested names, unlike
        /// GetValuesFromWebService.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> GetValuesFromWcf(string url, string tbName, string fieldNames, string where = "")
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            DataTable dt = GetDataTableFromWcf(url, tbName, where, "", fieldNames);
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                for (int i = 0; i < dt.Columns.Count; i++)
                    ret.Add(dt.Columns[i].ColumnName, dr[i]);
            }
            return ret;
        }
        /// <summary>
        /// Uses the name of the first Output or InputOutput parameter and throws when there is
        /// none; ReturnValue parameters don't count, and a null array throws. The value is looked
        /// up in the procedure's result dictionary, which throws KeyNotFoundException when absent.
        /// A result that is a number instead of a dictionary gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetValueProcFromWcf(string url, string procName, DbParameter[] param)
        {
            string outName = "";
            foreach (DbParameter d in param)
            {
                if (d.Direction == ParameterDirection.InputOutput || d.Direction == ParameterDirection.Output)
                {
                    outName = d.ParameterName;
                    break;
                }
            }
            if (outName == "")
            {
                throw new Exception("没有设置输出参数！");
            }
            object obj = ExecProcFromWcf(url, procName, param);
            object ret;
            if(obj is Dictionary<string, object>)
            {
                Dictionary<string, object> dic = (Dictionary<string, object>)obj;
                ret = dic[outName];
            }
            else
                ret = null;
            return ret;
        }
        /// <summary>
        /// Returns the result dictionary of ExecProcFromWcf, or an empty one when the result is a
        /// number or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, object> GetValuesProcFromWcf(string url, string procName, DbParameter[] param)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            object obj = ExecProcFromWcf(url, procName, param);
            if (obj is Dictionary<string, object>)
            {
                ret = (Dictionary<string, object>)obj;
            }
            return ret;
        }
        /// <summary>
        /// Sends the row as doubled-brace JSON through ToJson. The reply holds the count at [0] and
        /// the error at [1]; returns true only when the count is exactly "1".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool InsertFromWcf(string url, string tbName, Dictionary<string, object> dic)
        {
            IDbService service = CreateWcfInvokeFactory<IDbService>(url, "BasicHttpBinding_IDbService");
            string json = ToJson(dic);
            List<string> lst = service._InsertData(tbName, json);
            if (lst[1] != "")
                throw new Exception(lst[1]);
            return lst[0] == "1";
        }
        /// <summary>
        /// Same reply layout and "1" rule as InsertFromWcf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UpdateFromWcf(string url, string tbName, Dictionary<string, object> dic, string where)
        {
            IDbService service = CreateWcfInvokeFactory<IDbService>(url, "BasicHttpBinding_IDbService");
            string json = ToJson(dic);
            List<string> lst = service._UpdateData(tbName, json, where);
            if (lst[1] != "")
                throw new Exception(lst[1]);
            return lst[0] == "1";
        }
        /// <summary>
        /// Same reply layout and "1" rule as InsertFromWcf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteFromWcf(string url, string tbName, string where)
        {
            IDbService service = CreateWcfInvokeFactory<IDbService>(url, "BasicHttpBinding_IDbService");
            List<string> lst = service._DeleteData(tbName, where);
            if (lst[1] != "")
                throw new Exception(lst[1]);
            return lst[0] == "1";
        }
        /// <summary>
        /// The reply holds the result at [1] and the error at [2]; slot [0] is not read. Result
        /// text that is JSON becomes a dictionary, other text goes through Convert.ToInt32 and
        /// throws FormatException when not numeric, and empty text gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object ExecProcFromWcf(string url, string procName, DbParameter[] param)
        {
            object ret = null;
            IDbService service = CreateWcfInvokeFactory<IDbService>(url, "BasicHttpBinding_IDbService");
            string pms = "";
            if (param != null)
                pms = ToJson(param);
            List<string> lst = service._ExecProc(procName, pms);
            if (lst[2] == "")
            {
                if(lst[1] != "")
                {
                    ret = IsJson(lst[1]) ? JsonToDictionary(lst[1]) : (object)Convert.ToInt32(lst[1]);
                }
            }
            else
            {
                throw new Exception(lst[2]);
            }
            return ret;
        }
        #endregion

        #region "日志记录"
        /// <summary>
        /// The logging methods hand messages to LogHelper: errors and plain text through WriteLog,
        /// debug text through WriteDebug.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLog(Exception e)
        {
            LogHelper.WriteLog(e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLog(string mess)
        {
            LogHelper.WriteLog(mess);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteDebugLog(string mess)
        {
            LogHelper.WriteDebug(mess);
        }
        /// <summary>
        /// Deletes files with the given extension whose name holds an eight-digit date older than
        /// the kept period. A logDir not found as given is retried under the application base
        /// folder. The KeepLogDays app setting overrides keepDays when it holds only digits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DelLog4NetLog(string logDir="Logs", int keepDays=7, string logExt="log")
        {
            DateTime today = DateTime.Now;
            if (!Directory.Exists(logDir))
                logDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + logDir;
            if (Directory.Exists(logDir))
            {
                string tmpDay = Operation.GetAppSetting("KeepLogDays");
                if (!string.IsNullOrEmpty(tmpDay))
                {
                    if(tmpDay == GetNumStr(tmpDay))
                        keepDays = Convert.ToInt32(tmpDay);
                }
                // The cutoff is the date keepDays back as a yyyyMMdd number. With 7, a file dated
                // eight days back is deleted and one dated seven days back is kept.
                int day = Convert.ToInt32(today.AddDays(-keepDays).ToString("yyyyMMdd"));
                String[] filenames = Directory.GetFiles(logDir, @"*." + logExt);
                foreach (string file in filenames)
                {
                    // Digits are taken from the whole file name. Names with no digits, or with
                    // more or fewer than eight, such as a name that adds a counter to the date,
                    // are never deleted.
                    string fileName = Operation.GetNumStr(Path.GetFileName(file));
                    if (fileName.Length == 8 && Convert.ToInt32(fileName) < day)
                    {
                        File.Delete(file);
                    }
                }
            }
        }
        #endregion
        
        #region "文件及编码操作"
        /// <summary>
        /// 获取文件的编码
        /// </summary>
        /// <param name="file">文件路径名</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Encoding GetEncoding(string file)
        {
            return EncodingType.GetEncoding(file);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Encoding GetEncoding(FileStream fileStream)
        {
            return EncodingType.GetEncoding(fileStream);
        }
        #endregion
        #region "时间计算"
        /// <summary>
        /// 返回1970年1月1日到现在的时间差
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetTimeSpan()
        {
            // The epoch is moved to local time so it can be subtracted from the local
            // DateTime.Now. Convert.ToInt64 rounds the fractional seconds to the nearest whole
            // number instead of truncating them.
            return Convert.ToInt64((DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds);
        }
        #endregion

        #region "Delay延时等待"
        /// <summary>
        /// Spins without sleeping until more than second seconds have passed, keeping the calling
        /// thread busy. On the UI thread the window stops responding for that time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Delay(int second = 5)
        {
            DateTime now = DateTime.Now;
            while (true)
            {
                if ((DateTime.Now - now).TotalSeconds > second)
                    break;
            }
        }
        #endregion
    }

}
