/*
 * Picks one request class from the runtime type of the request enum value, sends the call through
 * it and returns the typed answer. A single shared instance is created lazily under a lock.
 * HttpRequest first builds the request object through CreateHttpRequest and copies the error
 * model, extra headers and explicit URL onto it as a PCHttpRequest<T>. It then switches on the
 * same enum types to call that class's own HttpRequest overload. A null or unknown type yields
 * null from CreateHttpRequest and default(T) from HttpRequest, with nothing sent.
 */
using SyreBex.Model.ServiceModel;
using SyreBex.Service.Basic;
using SyreBex.Service.CloudBackUp;
using SyreBex.Service.FamilyShare;
using SyreBex.Service.UpDownLoad.CloudPhoto;
using SyreBex.Service.UpDownLoad.NSP;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;

namespace SyreBex.Service
{
    /// <summary>
    /// 接口请求工厂：按请求类型枚举选择请求类（Basic、Business、CBS、FamilyShare、CloudPhoto、NSP、
    /// Drive、Portal、PIMDS、SyncDrive），发送并返回应答
    /// </summary>
    public class PCInterfaceFactory
    {
        #region Fields

        /// <summary>
        /// Guards the first creation of instance, which stays null until the Instance getter is
        /// first read.
        /// </summary>
        private static readonly object locker = new object();
        private static PCInterfaceFactory instance = null;

        #endregion

        #region Constructors

        private PCInterfaceFactory()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 单例
        /// </summary>
        public static PCInterfaceFactory Instance
        {
            get
            {
                // The outer null test skips the lock once the instance exists; the inner test
                // under the lock stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new PCInterfaceFactory();
                        }
                    }
                }
                return instance;
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// 创建请求类型对应的请求对象（如CloudPhotoPCRequest&lt;T&gt;、NSPPCRequest&lt;T&gt;），供调用方保存以便取消
        /// </summary>
        /// <typeparam name="T">应答类型</typeparam>
        /// <param name="type">请求类型枚举值</param>
        /// <returns>请求对象；未知的请求类型为null</returns>
        public object CreateHttpRequest<T>(Enum type)
        {
            // The tests run in order and the first match wins. SyncDriveType maps to
            // DriveStopChannelRequest, while DrivePCRequest serves DriveRequestType.
            if (type is BasicType)
            {
                return new BasicPCRequest<T>();
            }
            if (type is BusinessType)
            {
                return new BusinessPCRequest<T>();
            }
            if (type is CBSType)
            {
                return new CloudBackUpRequest<T>();
            }
            if (type is FamilyShareType)
            {
                return new FamilySharePCRequest<T>();
            }
            if (type is SyncDriveType)
            {
                return new DriveStopChannelRequest<T>();
            }
            if (type is CloudPhotoInterfaceType)
            {
                return new CloudPhotoPCRequest<T>();
            }
            if (type is NSPRequestType)
            {
                return new NSPPCRequest<T>();
            }
            if (type is DriveRequestType)
            {
                return new DrivePCRequest<T>();
            }
            if (type is PortalInferfaceType)
            {
                return new PortalPCRequest<T>();
            }
            if (type is PIMDSType)
            {
                return new PIMDSPCRequest<T>();
            }
            // Also reached for a null type, since every is test fails on null; the log names the
            // type so an unhandled enum can be found.
            LogHelper.WriteErrorLog("[PCInterfaceFactory]unknown request type " + (type == null ? "null" : type.GetType().Name));
            return null;
        }

        /// <summary>
        /// 发送请求
        /// </summary>
        /// <typeparam name="T">应答类型</typeparam>
        /// <param name="type">请求类型枚举值（地址取自其InterfaceDescriptionType特性）</param>
        /// <param name="postData">请求体：字符串原样发送，其它对象序列化为JSON</param>
        /// <param name="method">请求方法（云相册、NSP固定POST）</param>
        /// <param name="errorModel">错误信息，请求后填写</param>
        /// <param name="headers">附加请求头（如Lock-Token）</param>
        /// <param name="url">显式地址：绝对地址或服务地址下的路径</param>
        /// <returns>应答；没有可用应答时为default(T)</returns>
        public T HttpRequest<T>(Enum type, object postData = null, string method = "POST", ErrorModel errorModel = null, Dictionary<string, string> headers = null, string url = null)
        {
            object request = CreateHttpRequest<T>(type);
            PCHttpRequest<T> pcRequest = request as PCHttpRequest<T>;
            // A null from an unknown type, or any object that is not a PCHttpRequest<T>, ends here
            // with default(T), and no request is sent.
            if (pcRequest == null)
            {
                return default(T);
            }
            // These three properties are set on the shared base before dispatch, so every branch
            // below sends with them.
            pcRequest.ErrorModel = errorModel;
            pcRequest.RequestHeaders = headers;
            pcRequest.Url = url;

            // Each case casts request back to the class CreateHttpRequest built for that enum
            // type. The cast holds only while both methods map each enum type to the same class;
            // changing one without the other throws InvalidCastException.
            switch (type)
            {
                case BasicType basicType:
                    return ((BasicPCRequest<T>)request).HttpRequest(basicType, postData, method);
                case BusinessType businessType:
                    return ((BusinessPCRequest<T>)request).HttpRequest(businessType, postData, method);
                case CBSType cbsType:
                    return ((CloudBackUpRequest<T>)request).HttpRequest(cbsType, postData, method);
                case FamilyShareType familyShareType:
                    return ((FamilySharePCRequest<T>)request).HttpRequest(familyShareType, postData, method);
                case SyncDriveType syncDriveType:
                    return ((DriveStopChannelRequest<T>)request).HttpRequest(syncDriveType, postData, method);
                case CloudPhotoInterfaceType cloudPhotoType:
                    // The cloud photo and NSP overloads take errorModel in place of method, so a
                    // method passed by the caller is ignored for these two types.
                    return ((CloudPhotoPCRequest<T>)request).HttpRequest(cloudPhotoType, postData, errorModel);
                case NSPRequestType nspType:
                    return ((NSPPCRequest<T>)request).HttpRequest(nspType, postData, errorModel);
                case DriveRequestType driveType:
                    return ((DrivePCRequest<T>)request).HttpRequest(driveType, postData, method);
                case PortalInferfaceType portalType:
                    return ((PortalPCRequest<T>)request).HttpRequest(portalType, postData, method);
                case PIMDSType pimdsType:
                    return ((PIMDSPCRequest<T>)request).HttpRequest(pimdsType, postData, method);
            }
            // Only reached if CreateHttpRequest handles an enum type that has no case here.
            return default(T);
        }

        #endregion
    }
}
