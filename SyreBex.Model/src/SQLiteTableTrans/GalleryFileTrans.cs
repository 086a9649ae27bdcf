using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace SyreBex.Model.SQLiteTableTrans
{
    /// <summary>
    /// 图库文件转换层SQL。UniqueId is the key; callers write rows with their own
    /// INSERT OR REPLACE over all columns and read them with SELECT *.
    /// </summary>
    public class GalleryFileTrans : ITransObject<GalleryFile>
    {
        #region Sql语句
        /// <summary>
        /// 获取所有数据
        /// </summary>
        public const string SelectALL = @"SELECT * FROM GalleryFile";

        /// <summary>
        /// 删除所有数据
        /// </summary>
        public const string DeleteAll = @"DELETE FROM GalleryFile";
        #endregion

        /// <summary>
        /// The columns in table order; TransToObject reads the same ordinals and the parameters
        /// are named @Column.
        /// </summary>
        private static readonly (string Name, DbType Type)[] Columns =
        {
            ("UniqueId", DbType.String), ("FileId", DbType.String), ("VideoThumbId", DbType.String), ("Hash", DbType.String),
            ("CreateTime", DbType.Int64), ("FirstUpdateTime", DbType.Int64), ("ThumbFileId", DbType.String), ("LcdFileId", DbType.String),
            ("Size", DbType.Int64), ("RecycleAlbumId", DbType.String), ("RecycleTime", DbType.Int64), ("Guid", DbType.String),
            ("Expand", DbType.String), ("GalleryState", DbType.Int32), ("IsLocalUpload", DbType.Int32), ("LocalUploadTime", DbType.Int64),
            ("OriginalAlbumId", DbType.String), ("ServerAlbumId", DbType.String), ("Offset", DbType.Int32), ("LocalPath", DbType.String),
            ("OperateTime", DbType.Int64), ("CoverUniqueId", DbType.String), ("ContinuousType", DbType.Int32), ("ContinuousName", DbType.String),
            ("IsDeleted", DbType.Int32), ("FileName", DbType.String), ("AlbumId", DbType.String), ("IsFavorite", DbType.Int32),
            ("SavedFileType", DbType.Int32), ("CheckSumn", DbType.String), ("Sdsmtime", DbType.DateTime), ("VideoDownloadLocalPath", DbType.String)
        };

        /// <summary>
        /// One parameter per column, in table order.
        /// </summary>
        public SQLiteParameter[] GetParamaters()
        {
            return Columns.Select(c => new SQLiteParameter("@" + c.Name, c.Type)).ToArray();
        }

        /// <summary>
        /// Enums and bools are written as their numbers; null strings as NULL.
        /// </summary>
        public SQLiteParameter[] TransToParameter(GalleryFile version)
        {
            object[] values =
            {
                version.UniqueId, version.FileId, version.VideoThumbId, version.Hash,
                version.CreateTime, version.FirstUpdateTime, version.ThumbFileId, version.LcdFileId,
                version.Size, version.RecycleAlbumId, version.RecycleTime, version.Guid,
                version.Expand, (int)version.GalleryState, version.IsLocalUpload ? 1 : 0, version.LocalUploadTime,
                version.OriginalAlbumId, version.ServerAlbumId, version.Offset, version.LocalPath,
                version.OperateTime, version.CoverUniqueId, (int)version.ContinuousType, version.ContinuousName,
                version.IsDeleted ? 1 : 0, version.FileName, version.AlbumId, version.IsFavorite ? 1 : 0,
                (int)version.SavedFileType, version.CheckSumn, version.Sdsmtime, version.VideoDownloadLocalPath
            };
            return Columns.Select((c, i) => Param("@" + c.Name, c.Type, values[i])).ToArray();
        }

        /// <summary>
        /// Reads a row in table order (SELECT *). NULL gives null for text and 0 for numbers.
        /// FileId and IsDeleted are set before GalleryState, whose setter derives SyncState from
        /// them; only SavedFileType is stored, and FileType falls back to it.
        /// </summary>
        public GalleryFile TransToObject(SQLiteDataReader reader)
        {
            var file = new GalleryFile
            {
                UniqueId = Text(reader, 0),
                FileId = Text(reader, 1),
                VideoThumbId = Text(reader, 2),
                Hash = Text(reader, 3),
                CreateTime = Number(reader, 4),
                FirstUpdateTime = Number(reader, 5),
                ThumbFileId = Text(reader, 6),
                LcdFileId = Text(reader, 7),
                Size = Number(reader, 8),
                RecycleAlbumId = Text(reader, 9),
                RecycleTime = Number(reader, 10),
                Guid = Text(reader, 11),
                Expand = Text(reader, 12),
                IsLocalUpload = Number(reader, 14) != 0,
                LocalUploadTime = Number(reader, 15),
                OriginalAlbumId = Text(reader, 16),
                ServerAlbumId = Text(reader, 17),
                Offset = (int)Number(reader, 18),
                LocalPath = Text(reader, 19),
                OperateTime = Number(reader, 20),
                CoverUniqueId = Text(reader, 21),
                ContinuousType = (ContinuousShootingType)Number(reader, 22),
                ContinuousName = Text(reader, 23),
                IsDeleted = Number(reader, 24) != 0,
                FileName = Text(reader, 25),
                AlbumId = Text(reader, 26),
                IsFavorite = Number(reader, 27) != 0,
                SavedFileType = (FileType)Number(reader, 28),
                CheckSumn = Text(reader, 29),
                Sdsmtime = reader.IsDBNull(30) ? default(DateTime) : Convert.ToDateTime(reader.GetValue(30)),
                VideoDownloadLocalPath = Text(reader, 31)
            };
            file.GalleryState = (GalleryState)Number(reader, 13);
            return file;
        }

        /// <summary>
        /// 按UniqueId更新全部列的参数化语句；与TransToParameter(version)一起执行。
        /// </summary>
        public string TransToUpdateSQL(GalleryFile version)
        {
            return "UPDATE GalleryFile SET " + string.Join(", ", Columns.Skip(1).Select(c => c.Name + " = @" + c.Name)) + " WHERE UniqueId = @UniqueId;";
        }

        #region 更新参数
        /// <summary>
        /// @CoverUniqueId, @UniqueId for each file of a burst group.
        /// </summary>
        public List<SQLiteParameter[]> UpdateContinuousParameter(Dictionary<string, GalleryFile> files)
        {
            return files.Values.Select(f => new[] { Param("@CoverUniqueId", DbType.String, f.CoverUniqueId), Param("@UniqueId", DbType.String, f.UniqueId) }).ToList();
        }

        /// <summary>
        /// For each album that already exists in the cloud under another id (existAlbumId set):
        /// @AlbumId = the local album id, @ExistAlbumId = the cloud's id.
        /// </summary>
        public List<SQLiteParameter[]> UpdateFileAlbumParameter(List<AlbumFailRet> failedRet)
        {
            return failedRet.Where(r => !string.IsNullOrEmpty(r.existAlbumId))
                .Select(r => new[] { Param("@AlbumId", DbType.String, r.albumId), Param("@ExistAlbumId", DbType.String, r.existAlbumId) }).ToList();
        }

        /// <summary>
        /// The cloud-owned columns of each file: @AlbumId, @IsFavorite, @RecycleAlbumId,
        /// @RecycleTime, @FileName, @Sdsmtime, @FileId, @ThumbFileId, @LcdFileId, keyed by @UniqueId.
        /// </summary>
        public List<SQLiteParameter[]> UpdateGalleryFormCloudParameter(List<GalleryFile> files)
        {
            return files.Select(f => new[]
            {
                Param("@AlbumId", DbType.String, f.AlbumId),
                Param("@IsFavorite", DbType.Int32, f.IsFavorite ? 1 : 0),
                Param("@RecycleAlbumId", DbType.String, f.RecycleAlbumId),
                Param("@RecycleTime", DbType.Int64, f.RecycleTime),
                Param("@FileName", DbType.String, f.FileName),
                Param("@Sdsmtime", DbType.DateTime, f.Sdsmtime),
                Param("@FileId", DbType.String, f.FileId),
                Param("@ThumbFileId", DbType.String, f.ThumbFileId),
                Param("@LcdFileId", DbType.String, f.LcdFileId),
                Param("@UniqueId", DbType.String, f.UniqueId)
            }).ToList();
        }

        /// <summary>
        /// @GalleryState, @ServerAlbumId, @UniqueId for an uploaded file.
        /// </summary>
        public SQLiteParameter[] UpdateModfiyFileParameter(int state, string albumId, string uniqueId)
        {
            return new[] { Param("@GalleryState", DbType.Int32, state), Param("@ServerAlbumId", DbType.String, albumId), Param("@UniqueId", DbType.String, uniqueId) };
        }
        #endregion

        internal static SQLiteParameter Param(string name, DbType type, object value)
        {
            return new SQLiteParameter(name, type) { Value = value ?? DBNull.Value };
        }

        internal static string Text(SQLiteDataReader reader, int i)
        {
            return reader.IsDBNull(i) ? null : reader.GetValue(i).ToString();
        }

        internal static long Number(SQLiteDataReader reader, int i)
        {
            return reader.IsDBNull(i) ? 0L : Convert.ToInt64(reader.GetValue(i));
        }
    }
}
