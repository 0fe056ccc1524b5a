// Stands in for the Welririx framework: query conditions and the base that loads and saves a component's row in SQLite.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using Welririx.Core.Data;
using Welririx.Core.Framework.Exceptions;
using Welririx.Dataset;

namespace Welririx.Dataset
{
    /// <summary>None adds no condition to the query.</summary>
    public enum ComparisonOperator { None, Equal }
}

namespace Welririx.Core.Data
{
    public class IDOperativeByCommonID
    {
        internal readonly string Column;
        internal readonly ComparisonOperator Operator;
        internal readonly object Value;

        /// <summary>p_Column is "Table.Column"; SQLite has no schemas, so p_Schema names nothing.</summary>
        public IDOperativeByCommonID(string p_Schema, string p_Column, ComparisonOperator p_Operator, object p_Value)
        {
            Column = p_Column;
            Operator = p_Operator;
            Value = p_Value;
        }
    }

    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
    }
}

namespace Welririx.Core.Business
{
    /// <summary>
    /// A component whose public read-write properties of simple types are the columns of its table.
    /// </summary>
    public abstract class BusinessComponent
    {
        protected abstract string TableName { get; }
        protected abstract string KeyName { get; }

        /// <summary>Loads the first matching row; none found succeeds with NoDataFound.</summary>
        public virtual Result Load(DBOperativeCollection p_Operatives)
        {
            bool found = false;
            Result Result = Query(TableName, p_Operatives, r =>
            {
                if (!found)
                {
                    Fill(r);
                }
                found = true;
            });
            return found || !Result.IsSuccess ? Result : Result + Result.NoDataFound;
        }

        /// <summary>Loads every matching row into the list; none found succeeds with NoDataFound.</summary>
        public static Result LoadList<T>(DBOperativeCollection p_Operatives, ICollection<T> p_List) where T : BusinessComponent, new()
        {
            Result Result = Query(new T().TableName, p_Operatives, r =>
            {
                T item = new T();
                item.Fill(r);
                p_List.Add(item);
            });
            return p_List.Count > 0 || !Result.IsSuccess ? Result : Result + Result.NoDataFound;
        }

        /// <summary>Inserts the row and takes the key that the database gave it.</summary>
        protected Result Insert()
        {
            PropertyInfo[] columns = Columns().Where(p => p.Name != KeyName).ToArray();
            string sql = "INSERT INTO " + TableName + " (" + string.Join(", ", columns.Select(p => p.Name)) + ") VALUES ("
                + string.Join(", ", columns.Select(p => "@" + p.Name)) + "); SELECT last_insert_rowid();";
            return Execute(sql, columns, c => GetType().GetProperty(KeyName).SetValue(this, Convert.ToInt32(c.ExecuteScalar())));
        }

        public virtual Result Update()
        {
            PropertyInfo[] columns = Columns().ToArray();
            string sql = "UPDATE " + TableName + " SET " + string.Join(", ", columns.Where(p => p.Name != KeyName).Select(p => p.Name + " = @" + p.Name))
                + " WHERE " + KeyName + " = @" + KeyName;
            return Execute(sql, columns, c => c.ExecuteNonQuery());
        }

        private IEnumerable<PropertyInfo> Columns()
        {
            return GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && (p.PropertyType.IsValueType || p.PropertyType == typeof(string)));
        }

        private void Fill(IDataRecord p_Row)
        {
            for (int i = 0; i < p_Row.FieldCount; ++i)
            {
                PropertyInfo property = GetType().GetProperty(p_Row.GetName(i));
                if (property != null && property.CanWrite)
                {
                    property.SetValue(this, Converter.ChangeType(p_Row.GetValue(i), property.PropertyType));
                }
            }
        }

        private static Result Query(string p_Table, DBOperativeCollection p_Operatives, Action<IDataRecord> p_EachRow)
        {
            List<string> conditions = new List<string>();
            return Execute("SELECT * FROM " + p_Table, new SqliteParameter[0], c =>
            {
                foreach (IDOperativeByCommonID operative in p_Operatives.Where(o => o.Operator == ComparisonOperator.Equal))
                {
                    conditions.Add(operative.Column + " = @p" + conditions.Count);
                    c.Parameters.AddWithValue("@p" + (conditions.Count - 1), operative.Value);
                }
                if (conditions.Count > 0)
                {
                    c.CommandText += " WHERE " + string.Join(" AND ", conditions);
                }
                using (IDataReader reader = c.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        p_EachRow(reader);
                    }
                }
            });
        }

        private Result Execute(string p_Sql, IEnumerable<PropertyInfo> p_Columns, Action<SqliteCommand> p_Run)
        {
            return Execute(p_Sql, p_Columns.Select(p => new SqliteParameter("@" + p.Name, Converter.ToText(p.GetValue(this)))), p_Run);
        }

        private static Result Execute(string p_Sql, IEnumerable<SqliteParameter> p_Parameters, Action<SqliteCommand> p_Run)
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["Welririx"].ConnectionString))
                using (SqliteCommand command = new SqliteCommand(p_Sql, connection))
                {
                    connection.Open();
                    command.Parameters.AddRange(p_Parameters.ToArray());
                    p_Run(command);
                }
                return Result.Success;
            }
            catch (Exception e)
            {
                return new Result(null, 0, ResultSeverity.Error, e.Message);
            }
        }
    }
}
