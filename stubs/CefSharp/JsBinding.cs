// Stand-in for CefSharp (Chromium), which cannot run here: calls bound objects from javascript: links.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace CefSharp
{
    /// <summary>
    /// Runs a link of the form javascript:Name.Method(literal, ...) against the object registered as
    /// Name. There is no script engine: anything else is ignored.
    /// </summary>
    internal static class JsBinding
    {
        private static readonly Regex Call = new Regex(@"^\s*([A-Za-z_$][\w$]*)\s*\.\s*([A-Za-z_$][\w$]*)\s*\((.*)\)[\s;]*$", RegexOptions.Singleline);

        public static void Run(string script, IDictionary<string, object> boundObjects)
        {
            Match match = Call.Match(script);
            object target;
            List<object> args;
            if (!match.Success || !boundObjects.TryGetValue(match.Groups[1].Value, out target) || !TryParseArguments(match.Groups[3].Value, out args))
            {
                return;
            }
            // CefSharp camel-cases bound names by default and pages use either form.
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m =>
                string.Equals(m.Name, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase)
                && m.GetParameters().Length >= args.Count
                && m.GetParameters().Skip(args.Count).All(p => p.IsOptional));
            if (method == null)
            {
                return;
            }
            object[] values;
            try
            {
                values = method.GetParameters().Select((p, i) => i < args.Count ? ConvertTo(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return;
            }
            // CefSharp calls bound methods on a thread of its own.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    method.Invoke(target, values);
                }
                catch (TargetInvocationException ex)
                {
                    // A failing bound method is only traced here, while in CefSharp the exception
                    // is reported back to the calling script.
                    Trace.TraceError("Bound method " + method.Name + " failed: " + ex.InnerException);
                }
            });
        }

        private static object ConvertTo(object value, Type type)
        {
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return type.IsValueType && plain == type ? Activator.CreateInstance(type) : null;
            }
            if (plain.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is bool && plain == typeof(string))
            {
                return (bool)value ? "true" : "false";
            }
            return Convert.ChangeType(value, plain, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads comma-separated JS literals: numbers, 'single' or "double" quoted strings,
        /// true, false, null and undefined.
        /// </summary>
        private static bool TryParseArguments(string text, out List<object> args)
        {
            args = new List<object>();
            int i = 0;
            SkipSpaces(text, ref i);
            while (i < text.Length)
            {
                object value;
                if (!TryParseLiteral(text, ref i, out value))
                {
                    return false;
                }
                args.Add(value);
                SkipSpaces(text, ref i);
                if (i < text.Length && text[i++] != ',')
                {
                    return false;
                }
                SkipSpaces(text, ref i);
            }
            return true;
        }

        private static bool TryParseLiteral(string text, ref int i, out object value)
        {
            value = null;
            char quote = text[i];
            if (quote == '\'' || quote == '"')
            {
                var s = new StringBuilder();
                for (i++; i < text.Length && text[i] != quote; i++)
                {
                    char c = text[i];
                    if (c == '\\' && i + 1 < text.Length)
                    {
                        c = text[++i];
                        c = c == 'n' ? '\n' : c == 't' ? '\t' : c == 'r' ? '\r' : c;
                    }
                    s.Append(c);
                }
                i++;
                value = s.ToString();
                return i <= text.Length;
            }
            int start = i;
            while (i < text.Length && text[i] != ',' && !char.IsWhiteSpace(text[i]))
            {
                i++;
            }
            string token = text.Substring(start, i - start);
            double number;
            if (token == "true" || token == "false")
            {
                value = token == "true";
                return true;
            }
            if (token == "null" || token == "undefined")
            {
                return true;
            }
            // Only decimal forms parse, so a hex literal such as 0x10, which JavaScript reads as
            // 16, fails here and the whole call is dropped.
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                value = number;
                return true;
            }
            return false;
        }

        private static void SkipSpaces(string text, ref int i)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i]))
            {
                i++;
            }
        }
    }
}
