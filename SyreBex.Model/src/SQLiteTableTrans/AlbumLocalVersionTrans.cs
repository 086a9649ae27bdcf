using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using static SyreBex.Model.SQLiteTableTrans.GalleryFileTrans;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// 相册本地版本转换层SQL。The table holds a single row, written with INSERT OR REPLACE by
    /// callers and read with SELECT *.
    /// </summary>
    public class AlbumLocalVersionTrans : ITransObject<AlbumLocalVersion>
    {
        #region Sql语句
        /// <summary>
        /// 获取所有数据
        /// </summary>
        public const string SelectALL = @"SELECT * FROM AlbumLocalVersion";
        #endregion

        /// <summary>
        /// The columns in table order; TransToObject reads the same ordinals.
        /// </summary>
        private static readonly (string Name, DbType Type)[] Columns =
        {
            ("AlbumVersion", DbType.String), ("AlbumListVersion", DbType.String), ("LatestVersion", DbType.Int64),
            ("ClearVersion", DbType.String), ("UpdateTime", DbType.Int64), ("HasDownAll", DbType.Int32),
            ("TempVersion", DbType.Int64), ("Cursor", DbType.String), ("RecyCursor", DbType.String),
            ("BriefingTime", DbType.Int64), ("SyncToken", DbType.String)
        };

        public SQLiteParameter[] GetParamaters()
        {
            return Columns.Select(c => new SQLiteParameter("@" + c.Name, c.Type)).ToArray();
        }

        public SQLiteParameter[] TransToParameter(AlbumLocalVersion version)
        {
            object[] values =
            {
                version.AlbumVersion, version.AlbumListVersion, version.LatestVersion, version.ClearVersion, version.UpdateTime,
                version.HasDownAll, version.TempVersion, version.Cursor, version.RecyCursor, version.BriefingTime, version.SyncToken
            };
            return Columns.Select((c, i) => Param("@" + c.Name, c.Type, values[i])).ToArray();
        }

        /// <summary>
        /// Reads a row in table order (SELECT *). NULL gives null for text and 0 for numbers.
        /// </summary>
        public AlbumLocalVersion TransToObject(SQLiteDataReader reader)
        {
            return new AlbumLocalVersion
            {
                AlbumVersion = Text(reader, 0),
                AlbumListVersion = Text(reader, 1),
                LatestVersion = Number(reader, 2),
                ClearVersion = Text(reader, 3),
                UpdateTime = Number(reader, 4),
                HasDownAll = (int)Number(reader, 5),
                TempVersion = Number(reader, 6),
                Cursor = Text(reader, 7),
                RecyCursor = Text(reader, 8),
                BriefingTime = Number(reader, 9),
                SyncToken = Text(reader, 10)
            };
        }

        /// <summary>
        /// 更新唯一一行全部列的参数化语句；与TransToParameter(version)一起执行。
        /// </summary>
        public string TransToUpdateSQL(AlbumLocalVersion version)
        {
            return "UPDATE AlbumLocalVersion SET " + string.Join(", ", Columns.Select(c => c.Name + " = @" + c.Name)) + ";";
        }

        /// <summary>
        /// @TempVersion, @Cursor, @RecyCursor: where a paged download stopped.
        /// </summary>
        public SQLiteParameter[] UpdateTempVersionParameter(long tempVersion, string cursor, string recyCursor)
        {
            return new[] { Param("@TempVersion", DbType.Int64, tempVersion), Param("@Cursor", DbType.String, cursor), Param("@RecyCursor", DbType.String, recyCursor) };
        }
    }
}
