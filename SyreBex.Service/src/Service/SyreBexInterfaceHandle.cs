/*
 * Two custom attributes that attach metadata through named, settable properties: one holds an
 * upload-log type from the common enum, the other an interface address string.
 */
using System;
using SyreBex.Common.Enum;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Core;
using Newtonsoft.Json.Serialization;
using System.Collections.Concurrent;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Tar;
using System.Web;
using System.Security.Cryptography.X509Certificates;


namespace SyreBex.Service
{
    /// <summary>
    /// 基础类型标记
    /// </summary>
    public class BaseUplogType : Attribute
    {
        
        /// <summary>
        /// Holds the enum's default value until UpLogType is set, usually as a named argument where
        /// the attribute is applied.
        /// </summary>
        private SyreBex.Common.Enum.UpLogType upLogType;

        public SyreBex.Common.Enum.UpLogType UpLogType
        {
            get { return upLogType; }
            set { upLogType = value; }
        }

    }

    /// <summary>
    /// 接口描述标记
    /// </summary>
    public class InterfaceDescriptionType : Attribute
    {
        /// <summary>
        /// Stays null unless InterfaceAddress is assigned, because the class has no constructor
        /// that takes the address.
        /// </summary>
        private string interfaceAddress;
        /// <summary>
        /// 接口地址
        /// </summary>
        public string InterfaceAddress
        {
            get { return interfaceAddress; }
            set { interfaceAddress = value; }
        }

    }
}
