// Stands in for the Welririx framework: results, defaults, conversion, local strings, components and users.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Welririx.Core.Framework.Exceptions;

namespace Welririx.Core.Framework.Exceptions
{
    public enum ResultSeverity { Success, Error }
}

namespace Welririx.Core
{
    /// <summary>
    /// Outcome of an operation; adding two keeps the worse one and its message, and NoDataFound from either.
    /// </summary>
    public class Result
    {
        private ResultSeverity m_Severity;
        private bool m_NoDataFound;

        private Result() { }

        public Result(object p_Source, long p_Code, ResultSeverity p_Severity, string p_Message)
        {
            m_Severity = p_Severity;
            Message = p_Message;
        }

        public static Result Success { get { return new Result(); } }
        internal static Result NoDataFound { get { return new Result { m_NoDataFound = true }; } }
        public string Message { get; private set; }
        public bool IsSuccess { get { return m_Severity != ResultSeverity.Error; } }
        public bool IsNoDataFound { get { return m_NoDataFound; } }

        public static Result operator +(Result p_Left, Result p_Right)
        {
            Result worse = p_Right.m_Severity > p_Left.m_Severity ? p_Right : p_Left;
            return new Result { m_Severity = worse.m_Severity, Message = worse.Message, m_NoDataFound = p_Left.m_NoDataFound || p_Right.m_NoDataFound };
        }
    }

    public static class NullDefault
    {
        public const int IntDefault = 0;
        public const string StringDefault = "";
        public static readonly DateTime DateDefault = DateTime.MinValue;
    }

    public static class Converter
    {
        public static int CastToInt(object p_Value)
        {
            int value;
            return int.TryParse(CastToString(p_Value), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : NullDefault.IntDefault;
        }

        public static string CastToString(object p_Value)
        {
            return p_Value == null || p_Value is DBNull ? NullDefault.StringDefault : Convert.ToString(p_Value, CultureInfo.InvariantCulture);
        }

        /// <summary>The text a control or a database column holds for a value; an unset date is empty.</summary>
        internal static string ToText(object p_Value)
        {
            if (p_Value is DateTime)
            {
                return (DateTime)p_Value == NullDefault.DateDefault ? NullDefault.StringDefault : ((DateTime)p_Value).ToString("yyyy-MM-dd");
            }
            return CastToString(p_Value);
        }

        /// <summary>Turns a control's text or a column's value into a property of the given type.</summary>
        internal static object ChangeType(object p_Value, Type p_Type)
        {
            string text = CastToString(p_Value);
            if (p_Type == typeof(string))
            {
                return text;
            }
            if (text.Length == 0)
            {
                return p_Type == typeof(DateTime) ? NullDefault.DateDefault : Activator.CreateInstance(p_Type);
            }
            if (p_Type.IsEnum)
            {
                return Enum.Parse(p_Type, text);
            }
            if (p_Type == typeof(bool))
            {
                return text == "1" || text.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
            }
            return p_Type == typeof(DateTime) ? DateTime.Parse(text, CultureInfo.InvariantCulture) : Convert.ChangeType(text, p_Type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Sign-in is not rebuilt: a user's access right ids are the Web.config setting "User.name".
    /// </summary>
    public class User
    {
        private readonly int[] m_Rights;

        public User(string p_Name)
        {
            m_Rights = (ConfigurationManager.AppSettings["User." + p_Name] ?? NullDefault.StringDefault)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Converter.CastToInt).ToArray();
        }

        public bool HasAccess(int p_RightId)
        {
            return m_Rights.Contains(p_RightId);
        }
    }

    public class CompList
    {
        private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();
        private readonly User m_User;

        public CompList(User p_User)
        {
            m_User = p_User;
        }

        public void Add(string p_Moniker, string p_Id)
        {
            Add(ServerApplication.NewComponent(p_Moniker, null, m_User), p_Id);
        }

        public void Add(object p_Component, string p_Id)
        {
            m_Components[p_Id] = p_Component;
        }

        public object GetByID(string p_Id)
        {
            object component;
            return m_Components.TryGetValue(p_Id, out component) ? component : null;
        }
    }

    /// <summary>Strings by id from the resources of the caller's assembly.</summary>
    public class LocalStrings
    {
        public string LoadLocalString(string p_Id, object p_Caller)
        {
            return LoadLocalString(p_Id, p_Caller, new string[0]);
        }

        public string LoadLocalString(string p_Id, object p_Caller, string[] p_Args)
        {
            Assembly assembly = p_Caller.GetType().Assembly;
            foreach (string name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".resources")))
            {
                string text = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly).GetString(p_Id);
                if (text != null)
                {
                    return string.Format(text, p_Args);
                }
            }
            return null;
        }

        public Result LoadLocalString(ref string p_Text, object p_Caller, string p_Id)
        {
            p_Text = LoadLocalString(p_Id, p_Caller);
            return p_Text != null ? Result.Success : new Result(this, 0, ResultSeverity.Error, "String " + p_Id + " is missing.");
        }
    }

    public static class ServerApplication
    {
        public static readonly LocalStrings Strings = new LocalStrings();

        /// <summary>Creates the application's class that implements T.</summary>
        public static T NewComponent<T>()
        {
            Type type = ApplicationTypes().FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            return type == null ? default(T) : (T)Activator.CreateInstance(type);
        }

        /// <summary>Creates the application's class whose full name is the moniker.</summary>
        public static object NewComponent(string p_Moniker, object p_Context, User p_User)
        {
            Type type = ApplicationTypes().FirstOrDefault(t => t.FullName == p_Moniker);
            return type == null ? null : Activator.CreateInstance(type);
        }

        private static IEnumerable<Type> ApplicationTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.GlobalAssemblyCache && !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            });
        }
    }
}
