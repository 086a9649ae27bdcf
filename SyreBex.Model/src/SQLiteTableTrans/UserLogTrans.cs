/*
 * Maps UserLog objects to and from rows of the SQLite UserLog table, and holds the SQL that works
 * on that table. The static constructor runs once and builds InsertSQL from UserLog's public
 * properties, skipping Id, as named @Property parameters. GetParamaters and TransToParameter
 * supply a matching 24-entry parameter array filled from a UserLog, so property names, parameter
 * names and column names must agree. Rows are read back by TransToObject, which matches result
 * column names to properties by passing them through JSON. Updates are built as literal SQL text
 * by TransToUpdateSQL instead, with the Id written straight into the WHERE clause.
 */
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// Instances hold no state of their own; InsertSQL and UpdateSQL are static and shared by every
    /// instance. Id is AUTOINCREMENT and is never part of InsertSQL or the parameter array, so
    /// SQLite assigns it. The {0} in DeleteSQL, SelectSQL, SelectMaintenance and SelectBiLogs is
    /// filled by string.Format, so the number is written into the text. The last two take the
    /// lowest Ids first (order by Id Asc), so for N = 100 they return the 100 earliest-inserted
    /// rows of that kind. SelectSQL does not list Time.
    /// </summary>
    public class UserLogTrans : ITransObject<UserLog>
    {
        #region Sql语句
        /// <summary>
        /// 创建用户日志数据表
        /// </summary>
        public const string CrteateSQL = @"CREATE TABLE IF NOT EXISTS UserLog (
                                                Time             VARCHAR,
                                                [Action]         VARCHAR,
                                                UserId           VARCHAR,
                                                DevId            VARCHAR,
                                                Code             VARCHAR,
                                                Info             VARCHAR,
                                                Extend           VARCHAR,
                                                TraceId          VARCHAR,
                                                UseTime          DOUBLE,
                                                StartTime        DOUBLE,
                                                Model            VARCHAR,
                                                Romversion       VARCHAR,
                                                Appversion       VARCHAR,
                                                Reqsize          VARCHAR,
                                                Rspsize          VARCHAR,
                                                Logversion       INTEGER,
                                                TraceEndFlag     INTEGER,
                                                CurModule        VARCHAR,
                                                Actiontype       VARCHAR,
                                                NextModule       VARCHAR,
                                                CountryCode      VARCHAR,
                                                ResidenceTime    DOUBLE,
                                                OprType          VARCHAR,
                                                IsMaintenanceLog INTEGER NOT NULL,
                                                Id               INTEGER NOT NULL
                                                                         PRIMARY KEY AUTOINCREMENT
                                            );";


        /// <summary>
        /// 插入日志
        /// </summary>
        public static string InsertSQL;
        /// <summary>
        /// 删除指定ID数据
        /// </summary>
        public const string DeleteSQL = "DELETE FROM UserLog WHERE Id = {0}";
        /// <summary>
        /// 查询指定ID数据
        /// </summary>
        public const string SelectSQL = @"SELECT  [Action],
                                               UserId,
                                               DevId,
                                               Code,
                                               Info,
                                               Extend,
                                               TraceId,
                                               UseTime,
                                               StartTime,
                                               Model,
                                               Romversion,
                                               Appversion,
                                               Reqsize,
                                               Rspsize,
                                               Logversion,
                                               TraceEndFlag,
                                               CurModule,
                                               Actiontype,
                                               NextModule,
                                               CountryCode,
                                               ResidenceTime,
                                               OprType,
                                               Id,
                                               IsMaintenanceLog
                                           FROM UserLog
                                           WHERE Id = {0};";
        /// <summary>
        /// 修改指定ID数据
        /// </summary>
        public static string UpdateSQL;
        /// <summary>
        /// 查询
        /// </summary>
        public const string SelectALL = "SELECT * FROM UserLog";
        /// <summary>
        /// 删除全部
        /// </summary>
        public const string DeleteAll = "DELETE FROM UserLog";


        /// <summary>
        /// 查询最近N条运维日志
        /// </summary>
        public const string SelectMaintenance = "SELECT * FROM UserLog where IsMaintenanceLog = 1 order by Id Asc limit 0, {0}";

        /// <summary>
        /// 最近N条BI日志
        /// </summary>
        public const string SelectBiLogs = @"SELECT Time,
                                           [Action],
                                           UserId,
                                           DevId,
                                           Code,
                                           Info,
                                           Extend,
                                           TraceId,
                                           UseTime,
                                           StartTime,
                                           Model,
                                           Romversion,
                                           Appversion,
                                           Reqsize,
                                           Rspsize,
                                           Logversion,
                                           TraceEndFlag,
                                           Id
                                      FROM UserLog where IsMaintenanceLog = 0 order by Id Asc limit {0};";

        #endregion

        public SQLiteParameter[] GetParamaters()
        {
            return new SQLiteParameter[]{
            new SQLiteParameter("@Time" ,DbType.String),
            new SQLiteParameter("@Action" ,DbType.String),
            new SQLiteParameter("@UserId" ,DbType.String),
            new SQLiteParameter("@DevId" ,DbType.String),
            new SQLiteParameter("@Code" ,DbType.String),
            new SQLiteParameter("@Info" ,DbType.String),
            new SQLiteParameter("@Extend" ,DbType.String),
            new SQLiteParameter("@TraceId" ,DbType.String),
            new SQLiteParameter("@UseTime" ,DbType.Double),
            new SQLiteParameter("@StartTime" ,DbType.Double),
            new SQLiteParameter("@Model" ,DbType.String),
            new SQLiteParameter("@Romversion" ,DbType.String),
            new SQLiteParameter("@Appversion" ,DbType.String),
            new SQLiteParameter("@Reqsize" ,DbType.String),
            new SQLiteParameter("@Rspsize" ,DbType.String),
            new SQLiteParameter("@Logversion" ,DbType.Int32),
            new SQLiteParameter("@TraceEndFlag" ,DbType.Int32),
            new SQLiteParameter("@CurModule" ,DbType.String),
            new SQLiteParameter("@Actiontype" ,DbType.String),
            new SQLiteParameter("@NextModule" ,DbType.String),
            new SQLiteParameter("@CountryCode" ,DbType.String),
            new SQLiteParameter("@ResidenceTime" ,DbType.Double),
            new SQLiteParameter("@OprType" ,DbType.String),
            new SQLiteParameter("@IsMaintenanceLog" ,DbType.Int32),
            };
        }

        /// <summary>
        /// Reads the row the reader is currently on, so Read must already have returned true. Each
        /// column is copied into a name-to-value dictionary, serialized to JSON and deserialized
        /// into UserLog. Newtonsoft matches keys to properties by name, ignoring case, so any
        /// SELECT works. A column missing from the query, such as Time with SelectSQL, leaves its
        /// property at the default.
        /// </summary>
        public UserLog TransToObject(SQLiteDataReader reader)
        {
            Dictionary<string, object> tmpResult = new Dictionary<string, object>();


            for (int i = 0; i < reader.FieldCount; i++)
            {
                var key = reader.GetName(i);
                var val = reader.GetValue(i);
                // Uses indexer assignment rather than Add, so a repeated column name keeps the
                // last value instead of throwing.
                tmpResult[key] = val;
            }

            return JsonConvert.DeserializeObject<UserLog>(JsonConvert.SerializeObject(tmpResult));
        }

        /// <summary>
        /// Fills the array from GetParamaters by position. The index used here must match the order
        /// there, otherwise a value is bound under another column's parameter name.
        /// </summary>
        public SQLiteParameter[] TransToParameter(UserLog version)
        {
            SQLiteParameter[] parameter = GetParamaters();

            parameter[0].Value = version.Time;
            parameter[1].Value = version.Action;
            parameter[2].Value = version.UserId;
            parameter[3].Value = version.DevId;
            parameter[4].Value = version.Code;
            parameter[5].Value = version.Info;
            parameter[6].Value = version.Extend;
            parameter[7].Value = version.TraceId;
            parameter[8].Value = version.UseTime;
            parameter[9].Value = version.StartTime;
            parameter[10].Value = version.Model;
            parameter[11].Value = version.Romversion;
            parameter[12].Value = version.Appversion;
            parameter[13].Value = version.Reqsize;
            parameter[14].Value = version.Rspsize;
            parameter[15].Value = version.Logversion;
            parameter[16].Value = version.TraceEndFlag;
            parameter[17].Value = version.CurModule;
            parameter[18].Value = version.Actiontype;
            parameter[19].Value = version.NextModule;
            parameter[20].Value = version.CountryCode;
            parameter[21].Value = version.ResidenceTime;
            parameter[22].Value = version.OprType;
            parameter[23].Value = version.IsMaintenanceLog;

            return parameter;
        }

        /// <summary>
        /// Builds a literal UPDATE for the row whose Id is version.Id. Every public string or Int32
        /// property except Id goes into the SET clause; properties of other types are left out and
        /// keep their stored values. The result is also written to the static UpdateSQL, which the
        /// next call overwrites.
        /// </summary>
        public string TransToUpdateSQL(UserLog version)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in typeof(UserLog).GetProperties())
            {
                if (item.Name.Equals("Id"))
                {
                    continue;
                }

                // A nullable int property has the type name Nullable`1, so it is skipped here like
                // any other type that is not String or Int32.
                if (!item.PropertyType.Name.Equals(typeof(System.String).Name) && !item.PropertyType.Name.Equals(typeof(System.Int32).Name))
                {
                    continue;
                }

                // The separator goes before every item but the first, so there is no trailing
                // comma; the newline from AppendLine is only whitespace to SQL.
                if (sb.Length > 0)
                {
                    sb.AppendLine(",");
                }

                if (item.PropertyType.Name.Equals(typeof(System.String).Name))
                {
                    // The value is escaped and then quoted, so a value of it's becomes [Info] =
                    // 'it''s'. A null string formats as empty, giving '' rather than NULL.
                    sb.AppendFormat("[{0}] = '{1}'", item.Name, EscapeSqlText(item.GetValue(version) as string));
                }
                else if (item.PropertyType.Name.Equals(typeof(System.Int32).Name))
                {
                    // An Int32 value is written without quotes; a property set to 5 gives [Name] =
                    // 5.
                    sb.AppendFormat("[{0}] = {1}", item.Name, item.GetValue(version));
                }
            }

            // The Id is written as a number; with Id 7 the text ends in Where Id = 7;.
            return UpdateSQL = string.Format("UPDATE UserLog Set {0}  Where Id = {1};", sb.ToString(), version.Id);
        }

        /// <summary>
        /// Doubles each single quote, which is how SQL writes a quote inside a '...' literal. Null
        /// passes through unchanged.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }


        static UserLogTrans()
        {
            InsertSQL = "";
            UpdateSQL = "";
            var pros = typeof(UserLog).GetProperties();
            StringBuilder parames = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (var item in pros)
            {
                if (item.Name.Equals("Id"))
                {
                    continue;
                }

                if (parames.Length > 0)
                {
                    parames.AppendLine(",");
                    values.AppendLine(",");
                }
                // Action is bracketed as in CrteateSQL, because ACTION is an SQLite keyword.
                if (item.Name.Equals("Action"))
                {
                    parames.AppendFormat("[{0}]", item.Name);
                }
                else
                {
                    parames.AppendFormat("{0}", item.Name);
                }
                values.AppendFormat(" @{0}", item.Name);


            }
            InsertSQL = "INSERT INTO UserLog ( " + parames.ToString() + " ) VALUES ( " + values.ToString() + ");";
        }
    }
}
