/*
 * Maps rows of the SQLite UserProperties key/value table to UserProperties objects, and holds the
 * SQL for that table. Inserts bind @key and @Value through GetParamaters and TransToParameter.
 * Reads go through TransToObject, which takes columns by position. Updates are built as text by
 * TransToUpdateSQL, which escapes quotes before placing both values in UpdateSQL. The Select...
 * constants each look up one Value by a fixed key name.
 */
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using System;
using System.Data;
using System.Data.SQLite;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// key is not declared UNIQUE, so the same key can be inserted twice. UpdateSQL and
    /// UpdateUserProperties then change every row with that key, and the Select... queries may
    /// return several rows. SQLite identifiers ignore case, so Key in some statements and key in
    /// others name the same column. The '{0}' and '{1}' templates place text inside quotes, so any
    /// value put into them needs its quotes doubled, as EscapeSqlText does.
    /// </summary>
    public class UserPropertiesTrans : ITransObject<UserProperties>
    {
        #region Sql语句
        /// <summary>
        /// 创建用户属性数据表
        /// </summary>
        public const string CrteateSQL = @"CREATE TABLE IF NOT EXISTS UserProperties (
                                                key VARCHAR,
                                                Value VARCHAR,
                                                Id    INTEGER PRIMARY KEY AUTOINCREMENT
                                                              NOT NULL
                                            );";

        /// <summary>
        /// 插入用户属性
        /// </summary>
        public const string InsertSQL = @"INSERT INTO UserProperties (
                                            key,
                                            Value
                                            )
                                            VALUES (
                                            @key,
                                            @Value
                                            );";
        /// <summary>
        /// 删除指定ID数据
        /// </summary>
        public const string DeleteSQL = "DELETE FROM UserProperties WHERE Id = {0}";
        /// <summary>
        /// 查询指定ID数据
        /// </summary>
        public const string SelectSQL = @"SELECT    key,
                                                    Value,
                                                    Id
                                                    FROM UserProperties
                                                    WHERE Id = {0};";

        /// <summary>
        /// 修改指定ID数据
        /// </summary>
        public const string UpdateSQL = @"UPDATE UserProperties
                                           SET Value = '{0}'
                                         WHERE key = '{1}';";

        /// <summary>
        /// 更新语句
        /// </summary>
        public const string UpdateUserProperties = @"Update UserProperties Set Value='{0}' where Key='{1}';";

        /// <summary>
        /// 查寻属性SQL
        /// </summary>
        public const string SelectUserProperties = @"Select Value FROM UserProperties WHERE Key='{0}';";

        /// <summary>
        /// 查询
        /// </summary>
        public const string SelectALL = "SELECT * FROM UserProperties";


        /// <summary>
        /// 删除全部
        /// </summary>
        public const string DeleteAll = "DELETE FROM UserProperties";

        /// <summary>
        /// 判断是否是第一次进入云空间
        /// </summary>
        public const string SelectIsFirstEnterCloudView = @"Select Value FROM UserProperties WHERE Key='IsFirstEnterCloudView';";

        /// <summary>
        /// 查询同步开关是否打开
        /// </summary>
        public const string SelectIsSyncSwitchOpen = @"Select Value FROM UserProperties WHERE Key='IsSyncSwitchOpen';";
        /// <summary>
        /// 是否是第一次打开闪传开关
        /// </summary>
        public const string SelectIsSyncSwitchFirstOpen = @"Select Value FROM UserProperties WHERE Key='IsSyncSwitchFirstOpen';";

        /// <summary>
        /// 查询是否时第一次登录成功的用户属性
        /// </summary>
        public const string SelectIsFirstLogin = @"Select Value FROM UserProperties WHERE Key='isFirstLogin';";
       

        #endregion



        public SQLiteParameter[] GetParamaters()
        {
            return new SQLiteParameter[]{
            new SQLiteParameter("@key" ,DbType.String),
            new SQLiteParameter("@Value" ,DbType.String),
            };
        }

        /// <summary>
        /// Reads by position, so the query must return key, Value and Id in that order, as
        /// SelectSQL and SELECT * on CrteateSQL's table do. DBNull.ToString gives an empty string,
        /// so a NULL key or value becomes "" rather than null. Convert.ToInt32 narrows SQLite's
        /// 64-bit integer to int.
        /// </summary>
        public UserProperties TransToObject(SQLiteDataReader reader)
        {
            UserProperties version = new UserProperties();
            var param = GetParamaters();
            version.Key = reader.GetValue(0).ToString();
            version.Value = reader.GetValue(1).ToString();
            version.Id = Convert.ToInt32(reader.GetValue(2));

            return version;
        }

        public SQLiteParameter[] TransToParameter(UserProperties version)
        {
            SQLiteParameter[] parameter = GetParamaters();
            parameter[0].Value = version.Key;
            parameter[1].Value = version.Value;
            return parameter;
        }

        /// <summary>
        /// UpdateSQL takes Value as {0} and Key as {1}, hence the argument order; a Value of a'b is
        /// written as 'a''b'. A null Value or Key formats as an empty string, so a null Key gives
        /// WHERE key = '', which matches only empty keys.
        /// </summary>
        public string TransToUpdateSQL(UserProperties version)
        {
            return string.Format(UpdateSQL, EscapeSqlText(version.Value), EscapeSqlText(version.Key));
        }

        private static string EscapeSqlText(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
    }
}
