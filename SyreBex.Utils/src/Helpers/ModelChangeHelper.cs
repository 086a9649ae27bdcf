/*
 * Maps between objects of type T and name-keyed data by reflection: dictionaries in both
 * directions, and DataTable rows into lists of T. Properties are matched by name against
 * dictionary keys or column names. Values are converted to the property type with
 * Convert.ChangeType, after unwrapping Nullable<>. TableToList collects rows and hands them to
 * DataRowToList, which calls DataRowToModel for each row. T must have a public parameterless
 * constructor, because Activator.CreateInstance builds every instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace SyreBex.Utils.Helpers
{
    public class ModelChangeHelper<T>
    {
        public static T DicToModel(Dictionary<string, object> dic)
        {
            T model = default(T);
            model = Activator.CreateInstance<T>();
            var propertyinfos = model.GetType().GetProperties();
            // An empty dictionary, or a type with no public properties, yields the new instance
            // with default values.
            if (propertyinfos.Length > 0 && dic.Count() > 0)
            {
                for (int i = 0; i < propertyinfos.Length; i++)
                {
                    if (dic.ContainsKey(propertyinfos[i].Name))
                    {
                        // A null entry stays null. Any other value is converted to the underlying
                        // type, so a long 5 stored for an int? property becomes int 5. Keys with
                        // no matching property are ignored.
                        var p = dic[propertyinfos[i].Name] == null ? null : Convert.ChangeType(dic[propertyinfos[i].Name], Nullable.GetUnderlyingType(propertyinfos[i].PropertyType) ?? propertyinfos[i].PropertyType);
                        propertyinfos[i].SetValue(model, p, null);
                    }
                }
            }
            return model;
        }

        public static Dictionary<string, object> ModelToDic(T tt)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (var pp in tt.GetType().GetProperties())
            {
                // ICommand-typed properties are left out, so command members do not appear among
                // the data values.
                if (!typeof(ICommand).IsAssignableFrom(pp.PropertyType))
                {
                    dic.Add(pp.Name, pp.GetValue(tt, null));
                }
            }
            return dic;
        }
        /// <summary>
        /// Same filtering as ModelToDic, but it returns the PropertyInfo objects themselves, keyed
        /// by property name.
        /// </summary>
        public static Dictionary<string, PropertyInfo> GetModelDic(T tt)
        {
            Dictionary<string, PropertyInfo> dic = new Dictionary<string, PropertyInfo>();
            foreach (var pp in tt.GetType().GetProperties())
            {
                if (!typeof(ICommand).IsAssignableFrom(pp.PropertyType))
                {
                    dic.Add(pp.Name, pp);
                }
            }
            return dic;
        }

        public static IList<T> TableToList(DataTable table)
        {
            // A null table gives null, while a table with no rows gives an empty list.
            if (table == null)
            {
                return null;
            }
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }
            return DataRowToList(rows);
        }

        public static IList<T> DataRowToList(IList<DataRow> rows)
        {
            // A null row list gives null, and an empty one gives an empty list.
            IList<T> list = null;
            if (rows != null)
            {
                list = new List<T>();
                foreach (DataRow row in rows)
                {
                    T item = DataRowToModel(row);
                    list.Add(item);
                }
            }

            return list;
        }

        public static T DataRowToModel(DataRow row)
        {
            T item = default(T);
            // A null row produces default(T) instead of a new instance.
            if (row != null)
            {
                item = Activator.CreateInstance<T>();
                foreach (DataColumn column in row.Table.Columns)
                {
                    // The lookup is by exact column name on the runtime type. Columns with no
                    // matching property are skipped.
                    PropertyInfo pro = item.GetType().GetProperty(column.ColumnName);
                    if (pro != null)
                    {
                        try
                        {
                            var t = Nullable.GetUnderlyingType(pro.PropertyType) ?? pro.PropertyType;
                            // Enum properties are parsed from the cell's text, so either "Red" or
                            // "1" works. Other types go through Convert.ChangeType. A DBNull cell
                            // becomes null.
                            var m = typeof(Enum).IsAssignableFrom(t) ? (row.IsNull(column) ? null : Enum.Parse(t, row[column.ColumnName].ToString())) : (row.IsNull(column) ? null : Convert.ChangeType(row[column.ColumnName], t));
                            pro.SetValue(item, m, null);
                        }
                        catch (Exception ex)
                        {
                            // A failed conversion, such as the text "abc" going into an int
                            // property, surfaces to the caller from here.
                            throw ex;
                        }
                    }
                }
            }
            return item;
        }

    }
}
