/*
 * Stores finished cloud transfer tasks as rows of a SQLite table named TransferCompleteCloudTask
 * and reads them back as objects. The string constants hold the table definition and the
 * statements for insert, select, update, delete and count. GetParamaters builds named, typed
 * parameters in the same order as the InsertSQL columns. TransToParameter fills those parameters
 * from an object, TransToObject rebuilds an object from a result row by column position, and
 * TransToUpdateSQL writes the values straight into UpdateSQL text. Id is never bound on insert,
 * because AUTOINCREMENT assigns it; it is read back as the last column and used as the update key.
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
    /// Holds no fields, so one instance can serve any number of calls. Each method returns a new
    /// array, object or string.
    /// </summary>
    public class TransferCompleteCloudTaskTrans : ITransObject<TransferCompleteCloudTask>
    {
        /// <summary>
        /// 创建表语句
        /// </summary>
        public const string CrteateSQL = @"CREATE TABLE IF NOT EXISTS TransferCompleteCloudTask (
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
        public const string InsertSQL = @"INSERT INTO TransferCompleteCloudTask (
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
        public const string DeleteSQL = "DELETE FROM TransferCompleteCloudTask WHERE Id = {0}";

        /// <summary>
        /// 查找语句
        /// </summary>
        public const string SelectSQL = @"SELECT    FileName,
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
                                            FROM TransferCompleteCloudTask
                                            WHERE Id = {0};";

        /// <summary>
        /// 更新语句
        /// </summary>
        public const string UpdateSQL = @"UPDATE TransferCompleteCloudTask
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
        /// 查找所有
        /// </summary>
        public const string SelectALL = "SELECT * FROM TransferCompleteCloudTask";

        /// <summary>
        /// 删除所有
        /// </summary>
        public const string DeleteAll = "DELETE FROM TransferCompleteCloudTask";

        /// <summary>
        /// 查询条数
        /// </summary>
        public const string SelectCount = "SELECT count(*) FROM TransferCompleteCloudTask";

        /// <summary>   
        /// 获取参数
        /// </summary>
        public SQLiteParameter[] GetParamaters()
        {
            // There are nineteen parameters, one for each InsertSQL column except Id, and they are
            // listed in InsertSQL's order. TransToParameter fills them by index, so a new column
            // must go in at the same position in InsertSQL, here and there. Each name must match
            // its @ placeholder, or the provider cannot bind it.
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
            // A fresh array is built on each call, so values set for one command never carry over
            // to another.
            return SQLiteParameters;

        }
        /// <summary>   
        /// 对象转换
        /// </summary>
        public TransferCompleteCloudTask TransToObject(SQLiteDataReader reader)
        {
            // The reader must already be on a row, meaning its Read has returned true. One new
            // object is built for each row.
            TransferCompleteCloudTask version = new TransferCompleteCloudTask();
            GetParamaters();
            // Columns are read by ordinal, from FileName at 0 to Id at 19, so the query must list
            // them in SelectSQL's order. SelectALL's "*" gives the same order because the CREATE
            // statement lists Id last. A NULL text column comes back as DBNull, whose ToString is
            // empty, so the property gets "" and not null.
            version.FileName = reader.GetValue(0).ToString();
            version.RelativePath = reader.GetValue(1).ToString();
            version.AlbumId = reader.GetValue(2).ToString();
            version.FileId = reader.GetValue(3).ToString();
            version.UniqueId = reader.GetValue(4).ToString();
            // Convert.ToInt64 accepts whichever integer type the provider returns. A NULL here
            // arrives as DBNull, which Convert rejects with InvalidCastException, so this row
            // cannot be loaded. The same holds for the other numeric, date and bool columns below.
            version.TotalLength = Convert.ToInt64(reader.GetValue(5));
            version.Speed = Convert.ToInt64(reader.GetValue(6));
            version.OldPosition = Convert.ToInt64(reader.GetValue(7));
            version.Position = Convert.ToInt64(reader.GetValue(8));
            version.LocalPath = reader.GetValue(9).ToString();
            version.OriginalFileLocalPath = reader.GetValue(10).ToString();
            // A cast from int to an enum does no range check. A stored 7 gives (TaskStatus)7 even
            // when no member has that value.
            version.TaskStatus = (TaskStatus)Convert.ToInt32(reader.GetValue(11));
            version.TaskType = (TaskType)Convert.ToInt32(reader.GetValue(12));
            // A NULL StartTime or EndTime throws here, as described for the numeric columns above.
            version.StartTime = Convert.ToDateTime(reader.GetValue(13));
            version.EndTime = Convert.ToDateTime(reader.GetValue(14));
            // RealTime comes from a FLOAT column and keeps its fraction, for example 2.5 stays
            // 2.5.
            version.RealTime = Convert.ToDouble(reader.GetValue(15));
            version.IsFastUpload = Convert.ToInt32(reader.GetValue(16));
            version.TransferId = reader.GetValue(17).ToString();
            // Convert.ToBoolean treats any nonzero number as true. A stored 1 gives true and 0
            // gives false, which matches the 1 or 0 that TransToUpdateSQL writes.
            version.IsLocalFileDownload = Convert.ToBoolean(reader.GetValue(18));
            // Id comes last, as in SelectSQL. Convert.ToInt32 throws OverflowException if the
            // stored row id is above Int32.MaxValue.
            version.Id = Convert.ToInt32(reader.GetValue(19));
            return version;
        }

        /// <summary>
        /// 对象转换参数
        /// </summary>
        public SQLiteParameter[] TransToParameter(TransferCompleteCloudTask version)
        {
            // Values are placed by index into the array from GetParamaters, so index i here must
            // be the same column as index i there. For example, 9 is LocalPath in both.
            SQLiteParameter[] SQLiteParameters = GetParamaters();
            SQLiteParameters[0].Value = version.FileName;
            SQLiteParameters[1].Value = version.RelativePath;
            SQLiteParameters[2].Value = version.AlbumId;
            SQLiteParameters[3].Value = version.FileId;
            SQLiteParameters[4].Value = version.UniqueId;
            // The four size and position values are long and go into Int64 parameters, so large
            // file lengths are not narrowed.
            SQLiteParameters[5].Value = version.TotalLength;
            SQLiteParameters[6].Value = version.Speed;
            SQLiteParameters[7].Value = version.OldPosition;
            SQLiteParameters[8].Value = version.Position;
            SQLiteParameters[9].Value = version.LocalPath;
            SQLiteParameters[10].Value = version.OriginalFileLocalPath;
            // The enum values are assigned as they are, to parameters declared as DbType.Int32.
            SQLiteParameters[11].Value = version.TaskStatus;
            SQLiteParameters[12].Value = version.TaskType;
            SQLiteParameters[13].Value = version.StartTime;
            SQLiteParameters[14].Value = version.EndTime;
            SQLiteParameters[15].Value = version.RealTime;
            SQLiteParameters[16].Value = version.IsFastUpload;
            SQLiteParameters[17].Value = version.TransferId;
            // The bool goes into an Int32 parameter. TransToObject reads it back with
            // Convert.ToBoolean, which takes any nonzero value as true.
            SQLiteParameters[18].Value = version.IsLocalFileDownload;
            // version.Id is not bound. An insert ignores it, and SQLite assigns the next key.
            return SQLiteParameters;
        }

        /// <summary>
        /// Builds one complete UPDATE statement as text. It overwrites all nineteen data columns of
        /// the row whose Id equals version.Id. For example, Id 5 ends the text with "WHERE Id =
        /// 5;". If no row has that Id, running the statement changes nothing. The result is a plain
        /// string, and the caller executes it without parameters.
        /// </summary>
        public string TransToUpdateSQL(TransferCompleteCloudTask version)
        {
            // Text values are wrapped in quotes by UpdateSQL after EscapeSqlText doubles any quote
            // inside them. A null string is formatted by String.Format as empty, so the column
            // becomes '' rather than NULL. Dates are written as text with four fractional digits,
            // so finer ticks are dropped. The enums are cast to int, and the bool becomes 1 or 0
            // through Convert.ToInt32. Numbers are formatted with the invariant culture.
            return String.Format(CultureInfo.InvariantCulture, UpdateSQL, EscapeSqlText(version.FileName), EscapeSqlText(version.RelativePath), EscapeSqlText(version.AlbumId), EscapeSqlText(version.FileId), EscapeSqlText(version.UniqueId), version.TotalLength, version.Speed, version.OldPosition, version.Position, EscapeSqlText(version.LocalPath), EscapeSqlText(version.OriginalFileLocalPath), (int)version.TaskStatus, (int)version.TaskType, version.StartTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), version.EndTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), version.RealTime, version.IsFastUpload, EscapeSqlText(version.TransferId), Convert.ToInt32(version.IsLocalFileDownload), version.Id);
        }

        /// <summary>
        /// Doubles every single quote, so a text value stays inside the quoted literal in
        /// UpdateSQL. For example, it's becomes it''s, which SQLite stores as it's. Only single
        /// quotes are changed.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Replace returns a new string, so the object's property keeps its unescaped value.
            // Escaping is done afresh on every call, and escaped text never goes back into the
            // object.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
