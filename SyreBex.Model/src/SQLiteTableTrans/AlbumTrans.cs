/*
 * Maps Album records to and from the SQLite Album table: it holds the table schema and the SQL
 * text, builds typed parameter arrays for the parameterized insert, reads a result row back into
 * an Album by column index, and formats the update statement by string substitution. The parameter
 * order in GetParamaters, the column lists of InsertSQL and SelectSQL, and the indexes used in
 * TransToObject and TransToParameter are all matched by position, so they must stay aligned.
 * Several constants take their values through string.Format placeholders instead of parameters.
 * TransToUpdateSQL doubles single quotes in its string fields before substituting them.
 */
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// 相册转换层SQL
    /// </summary>
    public class AlbumTrans : ITransObject<Album>
    {
        /// <summary>
        /// AlbumId is the only key and must be non-null, while every other column may hold NULL. IF
        /// NOT EXISTS lets this run on every start without failing when the table is already there.
        /// </summary>
        public const String CrteateSQL = @"CREATE TABLE IF NOT EXISTS Album (
                                            AlbumId    VARCHAR PRIMARY KEY
                                                               NOT NULL,
                                            AlbumName  VARCHAR,
                                            CreateTime INTEGER,
                                            Lpath      VARCHAR,
                                            AlbumType  VARCHAR,
                                            Operation  VARCHAR,
                                            IsDelete   INTEGER,
                                            Expand     VARCHAR
                                        );";

        /// <summary>
        /// OR REPLACE makes an insert with an AlbumId that already exists replace that whole row
        /// instead of failing on the primary key, so this statement also serves as an upsert. The
        /// @-names must match those created in GetParamaters.
        /// </summary>
        public const string InsertSQL = @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );";

        /// <summary>
        /// The AlbumId goes in through {0}, which the template already wraps in single quotes.
        /// </summary>
        public const string DeleteSQL = @"DELETE FROM Album WHERE AlbumId = '{0}'";

        /// <summary>
        /// The columns are listed in the same order as indexes 0 to 7 in TransToObject, so a reader
        /// over this query can be handed straight to it.
        /// </summary>
        public const string SelectSQL = @"SELECT    AlbumId,
                                                    AlbumName,
                                                    CreateTime,
                                                    Lpath,
                                                    AlbumType,
                                                    Operation,
                                                    IsDelete,
                                                    Expand
                                                    FROM Album
                                                    WHERE AlbumId = '{0}';
                                                ";

        /// <summary>
        /// Placeholders {0} to {6} fill the SET list in column order and {7} is the key in the
        /// WHERE clause. CreateTime {1} and IsDelete {5} are unquoted numbers. TransToUpdateSQL
        /// supplies its arguments in exactly this order.
        /// </summary>
        public const string UpdateSQL = @"UPDATE Album 
                                     SET   AlbumName = '{0}',
                                           CreateTime = {1},
                                           Lpath = '{2}',
                                           AlbumType = '{3}',
                                           Operation = '{4}',
                                           IsDelete = {5},
                                           Expand = '{6}'
                                     WHERE AlbumId ='{7}';";
        /// <summary>
        /// 返回相册信息并且去重
        /// </summary>
        public const string SelectAlbumSQL = @"SELECT AlbumId, AlbumName, CreateTime, Lpath, AlbumType FROM Album A WHERE A.AlbumId NOT IN(
                                    SELECT B.AlbumId FROM AlbumLocalOperation B) UNION SELECT * FROM(
                                    SELECT AlbumId, AlbumName, CreateTime, Lpath, AlbumType FROM AlbumLocalOperation C WHERE AlbumId
                                    NOT IN (SELECT DISTINCT AlbumId FROM AlbumLocalOperation WHERE Operation = '2')
                                    AND C.rowid = (SELECT MAX(D.rowid) FROM AlbumLocalOperation D WHERE D.AlbumId = C.AlbumId) ORDER BY Operation DESC);";
        /// <summary>
        /// 改变相册的状态
        /// </summary>
        public const string DeleteLocalAlbum = @"UPDATE Album Set IsDelete = 1 WHERE AlbumId = '{0}';";
        /// <summary>
        /// 修改相册的名称
        /// </summary>
        public const string UpdataAlbumName = @"UPDATE Album Set AlbumName = '{0}' WHERE AlbumId = '{1}';";
        /// <summary>
        /// 删除本地不存在的相册 —— （相册只能被云端或者用户删除，随机过程不会删除） 
        /// </summary>
        public const string DeleteAlbum = @"Delete From Album WHERE AlbumId = '{0}';";
        /// <summary>
        /// 修改相册使用得操作状态
        /// </summary>
        public const string UpdateAlbumOperation = @"UPDATE Album Set Operation = '{0}' WHERE AlbumId = '{1}';";
        /// <summary>
        /// 修改相册id
        /// </summary>
        public const string UpdataAlbumId = @"UPDATE Album Set AlbumId = '{0}' WHERE AlbumId = '{1}';";
        /// <summary>   
        /// 获取相册的总数
        /// </summary>
        public const string SelectCount = @"SELECT COUNT(*)  FROM Album";

        /// <summary>
        /// 获取所有数据
        /// </summary>
        public const string SelectALL = @"SELECT * FROM Album";
        /// <summary>
        /// 删除所有数据
        /// </summary>
        public const string DeleteAll = @"DELETE FROM Album";

        /// <summary>
        /// Returns a fresh array on each call, so callers can set values without touching other
        /// calls. The order of the names fixes the indexes that TransToParameter writes to.
        /// </summary>
        public SQLiteParameter[] GetParamaters()
        {
            return new SQLiteParameter[] {
                        new SQLiteParameter ("@AlbumId",DbType.String),
                        new SQLiteParameter ("@AlbumName",DbType.String),
                        new SQLiteParameter ("@CreateTime",DbType.Int64),
                        new SQLiteParameter ("@Lpath",DbType.String),
                        new SQLiteParameter ("@AlbumType",DbType.String),
                        new SQLiteParameter ("@Operation",DbType.String),
                        new SQLiteParameter ("@IsDelete",DbType.Int32),
                        new SQLiteParameter ("@Expand",DbType.String)
            }; 
        }

        /// <summary>
        /// Reads by ordinal, so the reader must come from a query whose columns follow SelectSQL
        /// order. SelectALL also fits, because SELECT * returns columns in the order the table
        /// declares them. NULL text columns become empty strings here, while CreateTime and
        /// IsDelete are read directly as integers.
        /// </summary>
        public Album TransToObject(SQLiteDataReader reader)
        {
            var version = new Album()
            {
                AlbumId = reader.IsDBNull(0) == true ? "" : reader.GetString(0),
                AlbumName = reader.IsDBNull(1) == true ? "" : reader.GetString(1),
                CreateTime = reader.GetInt64(2),
                Lpath = reader.IsDBNull(3) == true ? "" : reader.GetString(3),
                AlbumType = reader.IsDBNull(4) == true ? "" : reader.GetString(4),
                Operation = reader.IsDBNull(5) == true ? "" : reader.GetString(5),
                IsDelete = reader.GetInt32(6),
                Expand = reader.IsDBNull(7) == true ? "" : reader.GetString(7)
            };
            return version;
        }

        public SQLiteParameter[] TransToParameter(Album version)
        {
            // Each slot of the new array is filled by index, so index n here must be the n-th name
            // in GetParamaters. For example, index 2 is @CreateTime, typed Int64.
            var parameters = GetParamaters();
            parameters[0].Value = version.AlbumId;
            parameters[1].Value = version.AlbumName;
            parameters[2].Value = version.CreateTime;
            parameters[3].Value = version.Lpath;
            parameters[4].Value = version.AlbumType;
            parameters[5].Value = version.Operation;
            parameters[6].Value = version.IsDelete;
            parameters[7].Value = version.Expand;
            return parameters;
        }

        public string TransToUpdateSQL(Album version)
        {
            // Arguments follow UpdateSQL's placeholder order, with AlbumId last for the WHERE
            // clause. String fields pass through EscapeSql, so a name like it's is written as
            // 'it''s' inside the quoted literal. The numeric fields are formatted directly.
            return string.Format(UpdateSQL, EscapeSql(version.AlbumName), version.CreateTime, EscapeSql(version.Lpath), EscapeSql(version.AlbumType), EscapeSql(version.Operation), version.IsDelete, EscapeSql(version.Expand), EscapeSql(version.AlbumId));
        }

        private static string EscapeSql(string value)
        {
            // Doubling a single quote is how SQL writes a literal quote inside a quoted string. A
            // null value stays null, and string.Format renders a null argument as empty text, so
            // that column ends up as ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
