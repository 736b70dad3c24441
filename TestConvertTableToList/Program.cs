/*
 * Main only runs the exception demo. GetTable fills a DataTable with every row of the payDTTax
 * table from SQL Server. The ConvertEntity extension turns each DataTable row into a new object of
 * a chosen type by copying cells into public properties whose names match the column names,
 * ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace TestConvertTableToList
{
    class Program
    {
        static void Main()
        {
            TestException.Method();
        }

        /// <summary>
        /// The adapter fills DT inside the using block, and the connection is disposed when the
        /// method returns.
        /// </summary>
        private static DataTable GetTable()
        {
            DataTable DT = new DataTable();
            string tempConStr = "Initial Catalog=TabletV2_Develop;Data Source=203.0.113.10\\SQLEXPRESS;User id=sa;Password=<password>;";
            using (SqlConnection con = new SqlConnection(tempConStr))
            {
                con.Open();
                SqlCommand com = con.CreateCommand();
                com.CommandText = "SELECT * FROM payDTTax";

                SqlDataAdapter reader = new SqlDataAdapter(com);
                reader.Fill(DT);

                return DT;

            }
        }

    }

    public static class DataTableExtensions
    {
        /// <summary>
        /// The new() constraint lets each row get a fresh T. Columns without a matching property
        /// are skipped, and unmatched properties keep their defaults. An empty table gives an empty
        /// list.
        /// </summary>
        public static List<T> ConvertEntity<T>(this DataTable table) where T : new()
        {
            List<T> list = new List<T>();

            for (int i = 0; i < table.Rows.Count; i ++)
            {
                T entity = new T();
                var type = typeof(T);
                var properties = type.GetProperties();

                for (int j = 0; j < table.Columns.Count; j ++)
                {
                    foreach (var property in properties)
                    {
                        // Both names are upper-cased before comparing, so a column named "promid"
                        // fills PromID because both become "PROMID".
                        if (property.Name.ToUpper() == table.Columns[j].ColumnName.ToUpper())
                        {
                            // The cell object is assigned as is, with no conversion, so its
                            // runtime type must be assignable to the property's type.
                            property.SetValue(entity, table.Rows[i][j], null);
                        }
                    }
                }

                list.Add(entity);
            }

            return list;
        }
    }

}
