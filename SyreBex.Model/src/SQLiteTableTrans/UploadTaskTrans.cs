/*
 * Stores upload tasks as rows of a SQLite table named UploadTask, with the same nineteen data
 * columns and Id key as the completed-task table. The string constants hold the table definition,
 * statements for insert, select, update and delete, a path update keyed by TransferId, and
 * aggregate queries for row count, unfinished count and byte totals. GetParamaters and
 * TransToParameter bind an object's values by position for InsertSQL. TransToObject rebuilds an
 * object from a row by column ordinal. TransToUpdateSQL writes values directly into UpdateSQL text
 * after EscapeSqlText. Deletion is parameterized on TaskType and TransferId through
 * DeleteSQLParameter, rather than on Id.
 */
using System;
using System.Globalization;
using SyreBex.Common.Enum;
using SyreBex.Utils;
using System.Data;
using System.Data.SQLite;
using SyreBex.Model.SqlTable.Main;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// Keeps no state, and every call builds its own result. In SQLite, the sum queries return NULL
    /// rather than 0 on an empty table, so a caller reading GetUpLoadSizeInfo or
    /// GetUpLoadTotalSizeInfo then receives DBNull.
    /// </summary>
    public class UploadTaskTrans : ITransObject<UploadTask>
    {
        /// <summary>
        /// 创建表语句
        /// </summary>
        public const string CrteateSQL = @"CREATE TABLE IF NOT EXISTS UploadTask (
                                            FileName              VARCHAR,
                                            RelativePath          VARCHAR,
                                            AlbumId               VARCHAR,
                                            FileId                VARCHAR,
                                            UniqueId              VARCHAR,
                                            TotalLength           INTEGER,
                                            Speed                 INTEGER,
                                            OldPosition           INTEGER,
                                            Position              INTEGER,
                                            LocalPath             VARCHAR,
                                            OriginalFileLocalPath VARCHAR,
                                            TaskStatus            INTEGER,
                                            TaskType              INTEGER,
                                            StartTime             DATETIME,
                                            EndTime               DATETIME,
                                            RealTime              FLOAT,
                                            IsFastUpload          INTEGER,
                                            TransferId            VARCHAR,
                                            IsLocalFileDownload   INTEGER,
                                            Id                    INTEGER  PRIMARY KEY AUTOINCREMENT
                                                                           NOT NULL
                                        );";

        /// <summary>
        /// 添加语句
        /// </summary>
        public const string InsertSQL = @"INSERT INTO UploadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                               @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );";

        /// <summary>
        /// 删除语句
        /// </summary>
        public const string DeleteSQL = "DELETE FROM UploadTask WHERE TaskType = @TaskType AND TransferId = @TransferId";

        /// <summary>
        /// 查找语句
        /// </summary>
        public const string SelectSQL = @"SELECT  FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload,
                                            Id
                                            FROM UploadTask
                                            WHERE Id = {0};";

        /// <summary>
        /// 更新语句
        /// </summary>
        public const string UpdateSQL = @"UPDATE UploadTask
                                                   SET FileName = '{0}',
                                                   RelativePath = '{1}',
                                                   AlbumId = '{2}',
                                                   FileId = '{3}',
                                                   UniqueId = '{4}',
                                                   TotalLength = {5},
                                                   Speed = {6},
                                                   OldPosition = {7},
                                                   Position = {8},
                                                   LocalPath = '{9}',
                                                   OriginalFileLocalPath = '{10}',
                                                   TaskStatus = {11},
                                                   TaskType = {12},
                                                   StartTime = '{13}',
                                                   EndTime = '{14}',
                                                   RealTime = {15},
                                                   IsFastUpload = {16},
                                                   TransferId = '{17}',
                                                   IsLocalFileDownload = {18}
                                             WHERE Id = {19};";

        /// <summary>
        /// 更新文件路径
        /// </summary>
        public const string UpdateBreakpointInfo = "UPDATE UploadTask SET OriginalFileLocalPath = '{0}' WHERE TransferId = '{1}'";

        /// <summary>
        /// 查找所有
        /// </summary>
        public const string SelectALL = "SELECT * FROM UploadTask";

        /// <summary>
        /// 查询条数
        /// </summary>
        public const string SelectAllCount = "SELECT Count(*) FROM UploadTask";

        /// <summary>
        /// 删除所有
        /// </summary>
        public const string DeleteAll = "DELETE FROM UploadTask";

        /// <summary>
        /// 获取已上传大小
        /// </summary>
        public const string GetUpLoadSizeInfo = "select sum(OldPosition) value from UploadTask;";

        /// <summary>
        /// 获取总上传大小
        /// </summary>
        public const string GetUpLoadTotalSizeInfo = "select sum(TotalLength) value from UploadTask;";

        /// <summary>
        /// 获取上传未完成任务
        /// </summary>
        public const string SelectUnDone = "select Count(*)  from UploadTask where TaskStatus !=3";

        /// <summary>   
        /// 获取参数
        /// </summary>
        public SQLiteParameter[] GetParamaters()
        {
            // Builds one parameter for each InsertSQL column, in InsertSQL's order, without Id.
            // TransToParameter relies on these positions, and the provider matches each name to
            // its @ placeholder. Adding a column means inserting it at the same index here, in
            // InsertSQL and in TransToParameter.
            SQLiteParameter[] SQLiteParameters =
            {
                new SQLiteParameter("@FileName", DbType.String),
                new SQLiteParameter("@RelativePath", DbType.String),
                new SQLiteParameter("@AlbumId", DbType.String),
                new SQLiteParameter("@FileId", DbType.String),
                new SQLiteParameter("@UniqueId", DbType.String),
                new SQLiteParameter("@TotalLength", DbType.Int64),
                new SQLiteParameter("@Speed", DbType.Int64),
                new SQLiteParameter("@OldPosition", DbType.Int64),
                new SQLiteParameter("@Position", DbType.Int64),
                new SQLiteParameter("@LocalPath", DbType.String),
                new SQLiteParameter("@OriginalFileLocalPath", DbType.String),
                new SQLiteParameter("@TaskStatus", DbType.Int32),
                new SQLiteParameter("@TaskType", DbType.Int32),
                new SQLiteParameter("@StartTime", DbType.DateTime),
                new SQLiteParameter("@EndTime", DbType.DateTime),
                new SQLiteParameter("@RealTime", DbType.Double),
                new SQLiteParameter("@IsFastUpload", DbType.Int32),
                new SQLiteParameter("@TransferId", DbType.String),
                new SQLiteParameter("@IsLocalFileDownload", DbType.Int32),
            };
            // Each call returns a new array, so filling it for one insert leaves no values behind
            // for the next.
            return SQLiteParameters;

        }
        /// <summary>   
        /// 对象转换
        /// </summary>
        public UploadTask TransToObject(SQLiteDataReader reader)
        {
            // Needs a reader that is already on a row. A new UploadTask is created for each row.
            UploadTask version = new UploadTask();
            GetParamaters();
            // Values are fetched by ordinal, with FileName at 0 and Id at 19, so the query must
            // list columns in SelectSQL's order. SelectALL works too, because the CREATE statement
            // puts Id after the other columns. A NULL text value comes back as DBNull, and its
            // ToString gives "".
            version.FileName = reader.GetValue(0).ToString();
            version.RelativePath = reader.GetValue(1).ToString();
            version.AlbumId = reader.GetValue(2).ToString();
            version.FileId = reader.GetValue(3).ToString();
            version.UniqueId = reader.GetValue(4).ToString();
            // Convert.ToInt64 takes the provider's integer value whatever its width. A NULL
            // arrives as DBNull, and Convert throws InvalidCastException on it. The same happens
            // for every numeric, date and bool column below.
            version.TotalLength = Convert.ToInt64(reader.GetValue(5));
            version.Speed = Convert.ToInt64(reader.GetValue(6));
            version.OldPosition = Convert.ToInt64(reader.GetValue(7));
            version.Position = Convert.ToInt64(reader.GetValue(8));
            version.LocalPath = reader.GetValue(9).ToString();
            version.OriginalFileLocalPath = reader.GetValue(10).ToString();
            // Any stored integer becomes an enum value without a check, so 9 gives (TaskStatus)9
            // whether or not such a member exists.
            version.TaskStatus = (TaskStatus)Convert.ToInt32(reader.GetValue(11));
            version.TaskType = (TaskType)Convert.ToInt32(reader.GetValue(12));
            // A NULL date throws here, as the numeric columns do.
            version.StartTime = Convert.ToDateTime(reader.GetValue(13));
            version.EndTime = Convert.ToDateTime(reader.GetValue(14));
            // RealTime is read from a FLOAT column as a double, so fractions such as 1.25 are
            // kept.
            version.RealTime = Convert.ToDouble(reader.GetValue(15));
            version.IsFastUpload = Convert.ToInt32(reader.GetValue(16));
            version.TransferId = reader.GetValue(17).ToString();
            // Any nonzero stored value gives true and 0 gives false. This agrees with the 1 or 0
            // that TransToUpdateSQL writes.
            version.IsLocalFileDownload = Convert.ToBoolean(reader.GetValue(18));
            // The row id, converted with Convert.ToInt32, which throws OverflowException for
            // values above Int32.MaxValue.
            version.Id = Convert.ToInt32(reader.GetValue(19));
            return version;
        }

        /// <summary>
        /// 对象转换参数
        /// </summary>
        public SQLiteParameter[] TransToParameter(UploadTask version)
        {
            // Fills the GetParamaters array by position, so each index must name the same column
            // in both methods. For example, 17 is TransferId.
            SQLiteParameter[] SQLiteParameters = GetParamaters();
            SQLiteParameters[0].Value = version.FileName;
            SQLiteParameters[1].Value = version.RelativePath;
            SQLiteParameters[2].Value = version.AlbumId;
            SQLiteParameters[3].Value = version.FileId;
            SQLiteParameters[4].Value = version.UniqueId;
            // Lengths and positions stay long and match the Int64 parameters. No narrowing happens
            // on insert.
            SQLiteParameters[5].Value = version.TotalLength;
            SQLiteParameters[6].Value = version.Speed;
            SQLiteParameters[7].Value = version.OldPosition;
            SQLiteParameters[8].Value = version.Position;
            SQLiteParameters[9].Value = version.LocalPath;
            SQLiteParameters[10].Value = version.OriginalFileLocalPath;
            // The enums are assigned as they are, to parameters declared as Int32.
            SQLiteParameters[11].Value = version.TaskStatus;
            SQLiteParameters[12].Value = version.TaskType;
            SQLiteParameters[13].Value = version.StartTime;
            SQLiteParameters[14].Value = version.EndTime;
            SQLiteParameters[15].Value = version.RealTime;
            SQLiteParameters[16].Value = version.IsFastUpload;
            SQLiteParameters[17].Value = version.TransferId;
            // The bool is placed in an Int32 parameter. TransToObject treats any nonzero stored
            // value as true.
            SQLiteParameters[18].Value = version.IsLocalFileDownload;
            // Id is not among the values. SQLite assigns it on insert, and version.Id is ignored.
            return SQLiteParameters;
        }

        /// <summary>
        /// Returns a full UPDATE statement as text for the row whose Id equals version.Id. It
        /// replaces all nineteen data columns. An Id of 12 ends the text with "WHERE Id = 12;". An
        /// Id that matches no row updates nothing and raises no error.
        /// </summary>
        public string TransToUpdateSQL(UploadTask version)
        {
            // Text is quote-doubled by EscapeSqlText and then wrapped in quotes by UpdateSQL. A
            // null string is formatted as empty, which stores '' rather than NULL. Times keep four
            // fractional digits. Enums go in as int, and the bool as 1 or 0. Numbers are formatted
            // with the invariant culture.
            return String.Format(CultureInfo.InvariantCulture, UpdateSQL, EscapeSqlText(version.FileName), EscapeSqlText(version.RelativePath), EscapeSqlText(version.AlbumId), EscapeSqlText(version.FileId), EscapeSqlText(version.UniqueId), version.TotalLength, version.Speed, version.OldPosition, version.Position, EscapeSqlText(version.LocalPath), EscapeSqlText(version.OriginalFileLocalPath), (int)version.TaskStatus, (int)version.TaskType, version.StartTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), version.EndTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), version.RealTime, version.IsFastUpload, EscapeSqlText(version.TransferId), Convert.ToInt32(version.IsLocalFileDownload), version.Id);
        }

        /// <summary>
        /// Builds the two parameters that DeleteSQL needs. A row is removed only when both its
        /// TaskType and its TransferId match, so every row sharing that pair is deleted together.
        /// If none match, nothing is removed.
        /// </summary>
        public SQLiteParameter[] DeleteSQLParameter(int taskType, string transferId)
        {
            // The names must match DeleteSQL's @TaskType and @TransferId placeholders. Binding is
            // by name, so the array order does not change the result.
            SQLiteParameter[] SQLiteParameters =
            {
                new SQLiteParameter("@TaskType", DbType.Int32),
                new SQLiteParameter("@TransferId", DbType.String),
            };
            // taskType is passed as a plain int. The caller supplies the numeric value of the task
            // type, as stored in the TaskType column.
            SQLiteParameters[0].Value = taskType;
            // transferId is bound as a parameter, so quotes in it need no escaping here, unlike in
            // TransToUpdateSQL.
            SQLiteParameters[1].Value = transferId;
            // A new array is built for each call, so each delete command gets its own parameter
            // objects.
            return SQLiteParameters;
        }

        /// <summary>
        /// Doubles each single quote, so text stays within the quotes that UpdateSQL places around
        /// it. For example, a'b becomes a''b, and SQLite stores it as a'b. Other characters are
        /// left as they are.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Null is returned unchanged, and Replace produces a new string. The task's own
            // property is never altered, so escaping runs fresh each time an update is built.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
