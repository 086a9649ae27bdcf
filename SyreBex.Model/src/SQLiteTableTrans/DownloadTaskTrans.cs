/*
 * Maps DownloadTask records to and from the SQLite DownloadTask table, where the database assigns
 * the integer Id on insert. Inserts use named parameters: GetParamaters creates them and
 * TransToParameter fills them, and neither includes Id. Reads go through TransToObject, which
 * expects the twenty columns in SelectSQL order with Id last. Updates are built as formatted SQL
 * text keyed by Id. DeleteSQL removes rows by the combination of TaskType, IsFastUpload,
 * TransferId and IsLocalFileDownload, bound through the array from DeleteSQLParameter. The SPE
 * templates also take the table name as their first placeholder.
 */
using SyreBex.Model.SqlTable.Main;
using SyreBex.Utils;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// 下载任务转换层SQL
    /// </summary>
    public class DownloadTaskTrans : ITransObject<DownloadTask>
    {
        /// <summary>
        /// Id is declared last and is the only key. With AUTOINCREMENT, SQLite hands out increasing
        /// values and does not reuse the ids of deleted rows. No other column is unique, so the
        /// schema allows two rows with the same UniqueId; IsTaskExist counts such rows rather than
        /// relying on a constraint.
        /// </summary>
        public const String CrteateSQL = @"CREATE TABLE IF NOT EXISTS DownloadTask (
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
        /// This is a plain INSERT with no OR REPLACE, and Id is left out, so every call adds a new
        /// row with a fresh Id. The nineteen @-names match GetParamaters one to one and in the same
        /// order.
        /// </summary>
        public const string InsertSQL = @"INSERT INTO DownloadTask (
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
        /// Deletes only rows that match all four bound values at once. For example, taskType 1,
        /// isFastUpload 0, transferId "t1" and isLocalFileDownload 0 remove just the rows holding
        /// exactly those four values. A row whose TransferId is NULL never matches, because =
        /// against NULL is not true in SQL.
        /// </summary>
        public const string DeleteSQL = @"DELETE FROM DownloadTask WHERE TaskType = @TaskType AND IsFastUpload=@IsFastUpload AND TransferId = @TransferId AND IsLocalFileDownload = @IsLocalFileDownload";

        /// <summary>
        /// {0} is the table name, so the same text can target any table that has TaskType and
        /// TransferId columns. TaskType is unquoted and TransferId is quoted: ("DownloadTask", 2,
        /// "abc") yields DELETE FROM DownloadTask WHERE TaskType=2 AND TransferId= 'abc'.
        /// </summary>
        public const string DeleteSQLSPE = @"DELETE FROM {0} WHERE TaskType={1} AND TransferId= '{2}'";

        /// <summary>
        /// The columns appear in the order TransToObject reads them, ending with Id at index 19.
        /// The {0} placeholder is the numeric Id and is written without quotes.
        /// </summary>
        public const string SelectSQL = @"SELECT   FileName,              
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
                                                    FROM DownloadTask
                                                    WHERE Id = {0};
                                                ";

        /// <summary>
        /// Placeholders {0} to {18} follow the column order of InsertSQL and {19} is the Id in the
        /// WHERE clause. The dates {13} and {14} sit inside quotes as text, and the other numbers
        /// are unquoted. TransToUpdateSQL passes its values in exactly this order.
        /// </summary>
        public const string UpdateSQL = @"UPDATE DownloadTask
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
        /// Every index is shifted by one, so {0} is the table name and {1} to {19} are the columns.
        /// There is no WHERE clause, so running it writes these values to every row of the named
        /// table.
        /// </summary>
        public const string UpdateSQLSPE = @"UPDATE {0}
                                           SET FileName = '{1}',
                                               RelativePath = '{2}',
                                               AlbumId = '{3}',
                                               FileId = '{4}',
                                               UniqueId = '{5}',
                                               TotalLength = {6},
                                               Speed = {7},
                                               OldPosition = {8},
                                               Position = {9},
                                               LocalPath = '{10}',
                                               OriginalFileLocalPath = '{11}',
                                               TaskStatus = {12},
                                               TaskType = {13},
                                               StartTime = '{14}',
                                               EndTime = '{15}',
                                               RealTime = {16},
                                               IsFastUpload = {17},
                                               TransferId = '{18}',
                                               IsLocalFileDownload = {19};";


        /// <summary>
        /// 获取所有数据
        /// </summary>
        public const string SelectALL = @"SELECT * FROM DownloadTask";
        /// <summary>
        /// 删除所有数据
        /// </summary>
        public const string DeleteAll = @"DELETE FROM DownloadTask";
        /// <summary>
        /// 查询此任务是否已经存在
        /// </summary>
        public const string IsTaskExist = @"select count(*) from DownloadTask WHERE UniqueId = '{0}' ;";
        /// <summary>
        /// 查询所有任务下载大小
        /// </summary>
        public const string GetDownLoadSizeInfo = @"select sum(OldPosition) value from DownloadTask;";
        /// <summary>
        /// 查询所有任务下载的总大小
        /// </summary>
        public const string GetDownLoadTotalSizeInfo = @"select sum(TotalLength) value from DownloadTask;";

        /// <summary>
        /// 查询未完成的下载任务
        /// </summary>
        public const string SelectUnDone = @"select Count(*)  from DownloadTask where TaskStatus !=3";

        /// <summary>
        /// Creates one parameter per column except Id, in InsertSQL order, and returns a new array
        /// on each call. The position of each name is the index TransToParameter assigns to.
        /// </summary>
        public SQLiteParameter[] GetParamaters()
        {
            return new SQLiteParameter[] {
                        new SQLiteParameter ("@FileName",DbType.String),
                        new SQLiteParameter ("@RelativePath",DbType.String),
                        new SQLiteParameter ("@AlbumId",DbType.String),
                        new SQLiteParameter ("@FileId",DbType.String),
                        new SQLiteParameter ("@UniqueId",DbType.String),
                        new SQLiteParameter ("@TotalLength",DbType.Int64),
                        new SQLiteParameter ("@Speed",DbType.Int64),
                        new SQLiteParameter ("@OldPosition",DbType.Int64),
                        new SQLiteParameter ("@Position",DbType.Int64),
                        new SQLiteParameter ("@LocalPath",DbType.String),
                        new SQLiteParameter ("@OriginalFileLocalPath",DbType.String),
                        new SQLiteParameter ("@TaskStatus",DbType.Int32),
                        new SQLiteParameter ("@TaskType",DbType.Int32),
                        new SQLiteParameter ("@StartTime",DbType.DateTime),
                        new SQLiteParameter ("@EndTime",DbType.DateTime),
                        new SQLiteParameter ("@RealTime",DbType.Double),
                        new SQLiteParameter ("@IsFastUpload",DbType.Int32),
                        new SQLiteParameter ("@TransferId",DbType.String),
                        new SQLiteParameter ("@IsLocalFileDownload",DbType.Int32)
            };
        }

        /// <summary>
        /// Reads every column by ordinal through GetValue and Convert rather than typed getters.
        /// This way a column whose stored value has a different storage class from its declared
        /// type still converts. The reader must list the columns in SelectSQL order.
        /// </summary>
        public DownloadTask TransToObject(SQLiteDataReader reader)
        {
            DownloadTask downloadTask = new DownloadTask();
            var version = GetParamaters();
            // GetValue returns DBNull for a NULL column, and DBNull's ToString is the empty
            // string, so NULL text columns become "" here and in the other text fields below.
            downloadTask.FileName = reader.GetValue(0).ToString();
            downloadTask.RelativePath = reader.GetValue(1).ToString();
            downloadTask.AlbumId = reader.GetValue(2).ToString();
            downloadTask.FileId = reader.GetValue(3).ToString();
            downloadTask.UniqueId = reader.GetValue(4).ToString();
            // Convert.ToInt64 accepts whichever numeric type the provider returns. For example, a
            // stored 1048576 becomes TotalLength 1048576.
            downloadTask.TotalLength = Convert.ToInt64(reader.GetValue(5));
            downloadTask.Speed = Convert.ToInt64(reader.GetValue(6));
            downloadTask.OldPosition = Convert.ToInt64(reader.GetValue(7));
            downloadTask.Position = Convert.ToInt64(reader.GetValue(8));
            downloadTask.LocalPath = reader.GetValue(9).ToString();
            downloadTask.OriginalFileLocalPath = reader.GetValue(10).ToString();
            // The stored integer is cast straight to the enum. TransToUpdateSQL writes it back
            // with an (int) cast, so the number round-trips unchanged.
            downloadTask.TaskStatus = (Common.Enum.TaskStatus)Convert.ToInt32(reader.GetValue(11));
            downloadTask.TaskType = (Common.Enum.TaskType)Convert.ToInt32(reader.GetValue(12));
            // Convert.ToDateTime returns a DateTime value as it is and parses a string using the
            // current culture.
            downloadTask.StartTime = Convert.ToDateTime(reader.GetValue(13));
            downloadTask.EndTime = Convert.ToDateTime(reader.GetValue(14));
            downloadTask.RealTime = Convert.ToDouble(reader.GetValue(15));
            downloadTask.IsFastUpload = Convert.ToInt32(reader.GetValue(16));
            downloadTask.TransferId = reader.GetValue(17).ToString();
            // Convert.ToBoolean gives true for any non-zero number: 1 becomes true and 0 becomes
            // false. TransToUpdateSQL stores the flag back as 0 or 1.
            downloadTask.IsLocalFileDownload = Convert.ToBoolean(reader.GetValue(18));
            // Id at index 19 is the autoincrement key, and TransToUpdateSQL later puts it in the
            // WHERE clause.
            downloadTask.Id = Convert.ToInt32(reader.GetValue(19));
            return downloadTask;
        }

        /// <summary>
        /// Fills the insert parameters by index. Id is not set, because the database assigns it
        /// when InsertSQL runs.
        /// </summary>
        public SQLiteParameter[] TransToParameter(DownloadTask version)
        {
            var parameters = GetParamaters();
            parameters[0].Value = version.FileName;
            parameters[1].Value = version.RelativePath;
            parameters[2].Value = version.AlbumId;
            parameters[3].Value = version.FileId;
            parameters[4].Value = version.UniqueId;
            parameters[5].Value = version.TotalLength;
            parameters[6].Value = version.Speed;
            parameters[7].Value = version.OldPosition;
            parameters[8].Value = version.Position;
            parameters[9].Value = version.LocalPath;
            parameters[10].Value = version.OriginalFileLocalPath;
            parameters[11].Value = version.TaskStatus;
            parameters[12].Value = version.TaskType;
            // StartTime and EndTime bind as DbType.DateTime, so the provider chooses their stored
            // text form here. TransToUpdateSQL writes them with its own fixed pattern instead.
            parameters[13].Value = version.StartTime;
            parameters[14].Value = version.EndTime;
            parameters[15].Value = version.RealTime;
            parameters[16].Value = version.IsFastUpload;
            parameters[17].Value = version.TransferId;
            // The bool goes into an Int32-typed parameter, and TransToObject reads it back with
            // Convert.ToBoolean.
            parameters[18].Value = version.IsLocalFileDownload;
            return parameters;
        }
        public string TransToUpdateSQL(DownloadTask version)
        {
            // Text fields pass through EscapeSql. The enums are cast to int so that the number,
            // not the member name, goes into the SQL. Both dates use a fixed pattern with four
            // fractional digits. RealTime uses the invariant culture so the decimal separator is
            // always a dot; 1.5 stays 1.5 rather than 1,5 under a comma culture. The bool becomes
            // 0 or 1 through Convert.ToInt32. Id comes last because it fills {19} in the WHERE
            // clause.
            return string.Format(UpdateSQL, EscapeSql(version.FileName), EscapeSql(version.RelativePath), EscapeSql(version.AlbumId), EscapeSql(version.FileId), EscapeSql(version.UniqueId), version.TotalLength, version.Speed,
                                            version.OldPosition, version.Position, EscapeSql(version.LocalPath), EscapeSql(version.OriginalFileLocalPath), (int)version.TaskStatus, (int)version.TaskType,
                                            version.StartTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), version.EndTime.ToString("yyyy-MM-dd HH:mm:ss.ffff"), version.RealTime.ToString(System.Globalization.CultureInfo.InvariantCulture), version.IsFastUpload, EscapeSql(version.TransferId),
                                            Convert.ToInt32(version.IsLocalFileDownload), version.Id);
        }

        /// <summary>
        /// Builds only the four parameters DeleteSQL binds, named and ordered to match its WHERE
        /// clause. The full array from GetParamaters is not used here because the delete does not
        /// bind the other columns.
        /// </summary>
        public SQLiteParameter[] DeleteSQLParameter(int taskType, int isFastUpload, string transferId, int isLocalFileDownload)
        {
            var parameters = new SQLiteParameter[] {
                        new SQLiteParameter ("@TaskType",DbType.Int32),
                        new SQLiteParameter ("@IsFastUpload",DbType.Int32),
                        new SQLiteParameter ("@TransferId",DbType.String),
                        new SQLiteParameter ("@IsLocalFileDownload",DbType.Int32)
            };
            parameters[0].Value = taskType;
            parameters[1].Value = isFastUpload;
            parameters[2].Value = transferId;
            parameters[3].Value = isLocalFileDownload;
            return parameters;
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so that a value such as it's becomes it''s inside the quoted
            // literal. A null value stays null, and string.Format then writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
