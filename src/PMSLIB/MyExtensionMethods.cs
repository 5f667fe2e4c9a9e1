using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PMSLIB;

/// <summary>
/// The safe conversions and the DataTable, DataRow and List mappings of the library. The class
/// stands in the global namespace, so every file reaches it by name and its extension methods
/// without a using directive.
/// </summary>
public static class MyExtensionMethods
{
    public static string ToStringSafe(this object value)
    {
        return value == null || value == DBNull.Value ? string.Empty : value.ToString();
    }

    public static int ToIntSafe(this object value)
    {
        return (int)ToDecimalSafe(value);
    }

    public static short ToShortSafe(this object value)
    {
        return (short)ToDecimalSafe(value);
    }

    public static decimal ToDecimalSafe(this object value)
    {
        if (value is bool)
        {
            return (bool)value ? 1 : 0;
        }
        decimal result;
        decimal.TryParse(value.ToStringSafe().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        return result;
    }

    public static bool ToBooleanSafe(this object value)
    {
        string text = value.ToStringSafe().Trim();
        bool result;
        if (bool.TryParse(text, out result))
        {
            return result;
        }
        return ToDecimalSafe(text) != 0;
    }

    /// <summary>
    /// A date the database's datetime type can hold: a null or unreadable value gives the
    /// earliest one, 1753-01-01.
    /// </summary>
    public static DateTime ToDateTimeSafe(this object value)
    {
        if (value is DateTime)
        {
            return (DateTime)value;
        }
        DateTime result;
        return DateTime.TryParse(value.ToStringSafe(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : SqlDateTime.MinValue.Value;
    }

    public static void Log(this Exception ex, Type type)
    {
        ExceptionLogger.Log(ex, type == null ? string.Empty : type.FullName);
    }

    /// <summary>
    /// Maps every row to a new T, filling the properties whose names match the columns in any
    /// case. Null cells leave the property at its default.
    /// </summary>
    public static List<T> ConvertToList<T>(this DataTable table) where T : new()
    {
        List<T> list = new List<T>();
        if (table != null)
        {
            foreach (DataRow row in table.Rows)
            {
                list.Add(row.ConvertToEntity<T>());
            }
        }
        return list;
    }

    public static T ConvertToEntity<T>(this DataRow row) where T : new()
    {
        T entity = new T();
        foreach (DataColumn column in row.Table.Columns)
        {
            PropertyInfo property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            object value = row[column];
            if (property == null || !property.CanWrite || value == DBNull.Value)
            {
                continue;
            }
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type.IsEnum)
            {
                value = Enum.ToObject(type, value.ToIntSafe());
            }
            else if (type == typeof(bool) && !(value is bool))
            {
                value = value.ToBooleanSafe();
            }
            else if (type == typeof(Guid) && !(value is Guid))
            {
                value = new Guid(value.ToString());
            }
            else if (!type.IsInstanceOfType(value))
            {
                value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            property.SetValue(entity, value, null);
        }
        return entity;
    }

    /// <summary>
    /// One column per property in declaration order, as the table-valued parameters expect.
    /// </summary>
    public static DataTable ConvertToDataTable<T>(this IList<T> list)
    {
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));
        DataTable table = new DataTable(typeof(T).Name);
        foreach (PropertyDescriptor property in properties)
        {
            table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
        }
        foreach (T item in list)
        {
            DataRow row = table.NewRow();
            foreach (PropertyDescriptor property in properties)
            {
                row[property.Name] = property.GetValue(item) ?? DBNull.Value;
            }
            table.Rows.Add(row);
        }
        return table;
    }

    /// <summary>
    /// Every combination that takes one item from each sequence, in the order of the sequences.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> sequences)
    {
        IEnumerable<IEnumerable<T>> product = new[] { Enumerable.Empty<T>() };
        foreach (IEnumerable<T> sequence in sequences)
        {
            IEnumerable<T> items = sequence;
            product = product.SelectMany(combination => items, (combination, item) => combination.Concat(new[] { item }));
        }
        return product;
    }
}
