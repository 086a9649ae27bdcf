/*
 * Defines the request and response for a cover-file query. QueryCoverFile defaults to a fixed
 * command name, empty owner and album IDs, a 50×50 thumbnail and a count of one.
 * QueryCoverFileResponse adds a file list and a cursor to the shared response base.
 */
using SyreBex.Model.ServiceModel;
using System;
using System.Collections.Generic;

namespace SyreBex.Model.CloudPhoto
{
    /// <summary>
    /// 查询封面文件的请求
    /// </summary>
    public class QueryCoverFile
    {
        /// <summary>
        /// Starts at zero, and nothing in this class changes it.
        /// </summary>
        public long flversion = 0;

        //指令类型固定为服务中定义的类型
        public String cmd = "cloudphoto.file.query";
        //相册的所属账号，当前先使用Hash后的值，后面将出现保护机制
        public String ownerId = "";
        //相册ID,查看相册封面文件的时候，使用代表全部相册的Album
        public String albumId = "";
        //需要查询生成缩略图的高度
        public int thumbHeight = 50;
        //需要查询生成缩略图的宽度
        public int thumbWidth = 50;
        //需要查询的文件数量
        public int queryNum = 1;
    }

    /// <summary>
    /// 查询封面文件的请求的响应
    /// </summary>
    public class QueryCoverFileResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// Has no initializer, so it stays null until the response is filled in, unlike the
        /// request's fields.
        /// </summary>
        public List<AlbumCoverFileInfo> fileList;

        public String cursor;
    }

}
