/*
 * Handles the client side of account login and the push-related work around it, all through one
 * lazily created shared instance. LoginBeginOperation trades an OAuth authorization code for
 * access and refresh tokens and stores them in ShareData.UserInfo. LoginEndOperation must come
 * after it, because it uses that access token to fetch the user id and region, rejects any region
 * other than CN, and then sets up the user session. UserDeviceRegister starts the push proxy and
 * registers this device with its push token, and LoginEnd subscribes to push messages and applies
 * the server-side log-report switch. Channel ids flagged by push messages go into a shared queue,
 * which a background loop started at instance creation drains by sending stop requests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel.Portal;
using SyreBex.Model.Basic;
using SyreBex.Service.Others;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using PushProxy;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Service.OperationLog;
using System.IO;
using System.Text;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// PC端向服务器API接口发送请求执行相关操作
    /// </summary>
    public class LoginOperation
    {
        /// <summary>
        /// Guards only the first creation of the shared instance; after that the getter returns
        /// without taking the lock.
        /// </summary>
        private static readonly object locker = new object();

        public static LoginOperation Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new LoginOperation();
                        }
                    }
                }

                return instance;
            }
        }

        private static LoginOperation instance = null;

        /// <summary>
        /// Pending channel ids waiting for a stop request, oldest first. It is read and written
        /// only under channelLocker, because push handlers add to it while the background loop
        /// removes from it.
        /// </summary>
        private List<string> expireChannelId = new List<string>();
        private readonly object channelLocker = new object();
        private LoginOperation()
        {
            // Starting the drain loop here means it runs for the life of the process as soon as
            // Instance is first read, even before any login.
            StopSubscribe();
        }   
        
        /// <summary>
        /// Add send cancel channel
        /// </summary>
        /// <param name="id"></param>
        private void AddToExpireChannelId(string id)
        {
            // An id already waiting in the queue is not added again, so repeated push messages for
            // the same channel produce one stop request while it is pending.
            lock (channelLocker)
            {
                if (!expireChannelId.Contains(id))
                {
                    LogHelper.WriteTraceLog("[StopChannel] add channel id:" + id);
                    expireChannelId.Add(id);
                }
            }
        }

        /// <summary>
        /// Runs forever on a thread-pool task and takes at most one id from the front of the queue
        /// every 2 seconds, so a backlog of three ids needs about six seconds to clear.
        /// </summary>
        private void StopSubscribe()
        {
            Task.Run(() =>
            {
                while (true)
                {
                    Thread.Sleep(2000);
                    try
                    {
                        string id = string.Empty;
                        // Only the dequeue is locked; the HTTP call below runs outside the lock,
                        // so AddToExpireChannelId is not blocked while a request is in flight.
                        lock (channelLocker)
                        {
                            if (expireChannelId.Count > 0)
                            {
                                id = expireChannelId[0];
                                expireChannelId.RemoveAt(0);
                            }
                            else
                            {
                                id = string.Empty;
                            }
                        }
                        
                        if(!string.IsNullOrEmpty(id))
                        {
                            LogHelper.WriteTraceLog("[StopChannel] stop channel id:" + id);
                            SyncDriveType type = SyncDriveType.ChannelStop;
                            var content = "{\"category\": \"api#channel\",\"id\": \"" + id + "\",\"type\": \"push\"}";
                            // The id was removed from the queue before this request, so a failed
                            // stop is only logged, and that id is sent again only if a later push
                            // queues it once more.
                            if (PCInterfaceFactory.Instance.HttpRequest<bool>(type, content))
                            {
                                LogHelper.WriteTraceLog("[StopChannel] stop channel success:" + id);
                            }
                            else
                            {
                                LogHelper.WriteTraceLog("[StopChannel] stop channel failed:" + id);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catching inside the loop keeps one failing request from ending the task,
                        // so draining continues on the next tick.
                        LogHelper.WriteErrorLog("StopSubscribe:" + ex.Message);
                    }
                }
            });
        }

        /// <summary>
        /// 服务端-移动端 OAuth2.0登录的后半部分
        /// </summary>
        /// <param name="authCode">使用code获取AT与RT</param>
        /// <returns>LoginErrorCode</returns>
        public SyreBex.Common.Enum.LoginErrorCode LoginBeginOperation(string authCode, bool isPCManager = false)
        {
            // The PC Manager user id is fetched only on this path and stored only when non-empty,
            // so a failed lookup leaves any earlier value in ShareData.PCManagerUserid.
            if (isPCManager)
            {
                //获取PC Manager的UserID
                LogHelper.WriteTraceLog(ModuleType.Login, UpLogType.PCLoginLog, GetType().Name, "LoginOperation", "GetUserId");
                string userId = LoginBySDK.Instance.GetUserid();
                if (!string.IsNullOrEmpty(userId))
                {
                    SyreBex.Global.ShareData.PCManagerUserid = userId;
                }
            }

            LogHelper.WriteTraceLog(ModuleType.Login, UpLogType.PCLoginLog, GetType().Name, "LoginOperation", "GetAT");

            var logicRequestId = TraceIdHelper.GetTraceId<UpLogType>(UpLogType.GetATByOAuthStartBegin);
            //使用code换取amc AT/RT
            var result = PCInterfaceFactory.Instance.HttpRequest<GetATByAuthCodeResponse>(PortalInferfaceType.PortalGetATByOuthCode, new GetATByAuthCodeRequest()
            {
                traceId = logicRequestId,
                authorizationCode = authCode
            });

            // 0时 work on ok
            if (result != null && result.code == "0" && !String.IsNullOrEmpty(result.accessToken) && !String.IsNullOrEmpty(result.refreshToken))
            {
                //保存信息至Share
                ShareData.UserInfo.AT = result.accessToken;
                ShareData.UserInfo.RT = result.refreshToken;

                return LoginErrorCode.Success;
            }

            // Reached for a null response, a code other than "0", or a missing access or refresh
            // token; in all these cases ShareData.UserInfo keeps its earlier AT and RT.
            return LoginErrorCode.GetATFail;
        }

        /// <summary>
        /// 服务端-移动端 OAuth2.0登录的后半部分
        /// </summary>
        /// <returns>LoginErrorCode</returns>
        public SyreBex.Common.Enum.LoginErrorCode LoginEndOperation()
        {
            // Depends on LoginBeginOperation having stored an AT in ShareData.UserInfo, since that
            // token is the only input to the user id lookup.
            LogHelper.WriteBeginTraceLog(ModuleType.Login, UpLogType.PCLoginLog, GetType().Name, "LoginOperation", "GetUID");
            //使用AT换取UID，这个动作前置行为检查是否登录成功，登录不成功返回统一结果
            var uidResponse = UIDInterface.GetUID(ShareData.UserInfo.AT);

            // A null response leaves UserId as it was; the emptiness check below is what decides
            // failure.
            if (uidResponse != null)
            {
                ShareData.UserInfo.UserId = uidResponse.uid;
            }

            LogHelper.WriteEndTraceLog(ModuleType.Login, UpLogType.PCLoginLog, GetType().Name, "LoginOperation", "GetUID");
            BiLogManager.Instance.OperateLog(UpLogType.PCLoginLog,
                   new Dictionary<string, Object>() { { GetType().Name, "GetUID" } });

            if (string.IsNullOrEmpty(ShareData.UserInfo.UserId))
            {
                // uid is null or empty
                LogHelper.WriteErrorLog("apidevlf get uid is null");
                BiLogManager.Instance.OperateLog(UpLogType.PCLoginLog,
                   new Dictionary<string, Object>() { { GetType().Name + "_Error", "apidevlf get uid is null" } });
                return LoginErrorCode.GetUIDFail;
            }

            // Every failure from here on clears UserId, so a login that stops partway does not
            // leave a user id in ShareData.
            var userRegisterResponse = GetUserRegister();
            if (userRegisterResponse == null
                || userRegisterResponse.Count == 0
                || !userRegisterResponse.ContainsKey("regPlace"))
            {
                ShareData.UserInfo.UserId = null;
                return LoginErrorCode.GetCountryCodeFail;
            }
            
            // The regPlace entry is used as the country code; a present but empty value fails the
            // same way as a missing key.
            var countryCode = userRegisterResponse["regPlace"];

            LogHelper.WriteTraceLog(ModuleType.Login, UpLogType.PCLoginLog, GetType().Name, "ContinueLoginOperation", "UserDeviceRegister[CountryCode]:" + countryCode);
            BiLogManager.Instance.OperateLog(UpLogType.PCLoginLog,
                    new Dictionary<string, Object>() { { "ContinueLoginOperation", "UserDeviceRegister[CountryCode]:" + countryCode } });

            if (!string.IsNullOrEmpty(countryCode))
            {
                ShareData.UserInfo.CountryCode = countryCode;
            }
            else
            {
                ShareData.UserInfo.UserId = null;
                LogHelper.WriteErrorLog("GetCountryCode Faild");
                return LoginErrorCode.GetCountryCodeFail;
            }

            //判断是否为国内用户，不可以登录海外业务
            if (!"CN".Equals(countryCode.ToUpper()))
            {
                // The comparison is case-insensitive through ToUpper, so "cn" passes while any
                // other region, for example "DE", returns CheckCountryCodeFail.
                ShareData.UserInfo.UserId = null;
                LogHelper.WriteErrorLog("CountryCode Is Not CN");
                return LoginErrorCode.CheckCountryCodeFail;
            }

            // The refresh token is saved in encrypted form only for auto-login or when PC Manager
            // is installed; otherwise it is kept only in ShareData for this session.
            if (ShareData.UserInfo.IsAutoLogin || LoginBySDK.Instance.HasInstallPCManager)
            {
                LogHelper.WriteBeginTraceLog(ModuleType.Login, UpLogType.PCLoginLog, GetType().Name, "ContinueLoginOperation", "SaveRT");
                //保存RT
                RTChangeAT.EncryptSaveRT(ShareData.UserInfo.RT);
                LogHelper.WriteEndTraceLog(ModuleType.Login, UpLogType.PCLoginLog, GetType().Name, "ContinueLoginOperation", "SaveRT");
                BiLogManager.Instance.OperateLog(UpLogType.PCLoginLog,
                    new Dictionary<string, Object>() { { "ContinueLoginOperation", "SaveRT" } });
            }
            // Session setup runs only after every check has passed: the push proxy receives the
            // user id, and the client runs its per-user initialization.
            PushProxyService.GetInstance().SetCurUserId(ShareData.UserInfo.UserId);
            ClientInitialize.Instance.UserInitialize();
            return LoginErrorCode.Success;
        }

        /// <summary>
        /// 获取用户头像
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public BitmapImage GetCutHeadImage(Uri uri)
        {
            try
            {
                // A null uri, a network error, a timeout after 100000 ms or undecodable image data
                // all return null instead of throwing.
                if (uri == null)
                {
                    return null;
                }
                var imgRequest = WebRequest.Create(uri) as HttpWebRequest;
                imgRequest.Timeout = 100000;
                // The whole response is copied into memory before the response is disposed, so
                // decoding does not depend on the network stream.
                var sr = new MemoryStream();
                using (var response = imgRequest.GetResponse())
                {
                    response.GetResponseStream().CopyTo(sr);
                }
                var headImage = new BitmapImage();
                headImage.BeginInit();
                // OnLoad makes EndInit decode the whole stream at once. Freeze then makes the
                // finished image read-only, so it can be used from threads other than the one that
                // created it.
                headImage.CacheOption = BitmapCacheOption.OnLoad;
                headImage.StreamSource = new MemoryStream(sr.ToArray());
                headImage.EndInit();
                headImage.Freeze();
                return headImage;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// 登录后续操作，上报
        /// </summary>
        /// <returns>LoginErrorCode</returns>
        public SyreBex.Common.Enum.LoginErrorCode UserDeviceRegister()
        {
            // The push proxy is initialized and asked for its token with the same SHA-256 hash of
            // the encrypted MAC address; without a token the proxy is not started and registration
            // is skipped.
            PushProxyService.GetInstance().Init(EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(ShareData.MacAddressEncrypt)));
            var pushTocken = PushProxyService.GetInstance().GetToken(EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(ShareData.MacAddressEncrypt)));
            if (string.IsNullOrEmpty(pushTocken))
            {
                return LoginErrorCode.GetPushTokenFail;
            }
            PushProxyService.GetInstance().Start();
            UserDeviceRegisterResponse userDeviceRegisterResponse = null;
            try
            {
                // Registration sends the push token, device type 4 and a SHA-256 hash of the
                // machine serial number as the device id.
                userDeviceRegisterResponse = PCInterfaceFactory.Instance.HttpRequest<UserDeviceRegisterResponse>(BasicType.UserDeviceRegister, new UserDeviceRegisterRequest()
                {
                    pushToken = pushTocken,
                    historyDeviceType = 4,//设备类型,PC:	4
                    historyDeviceId = EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(OSHelper.GetSerialNumber()))
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[BaseLoginViewModel.UserDeviceRegister] error:" + ex.Message);
                return LoginErrorCode.UserRegisterFail;
            }

            // Only result 0 counts as success; a null response or any other result maps to
            // UserRegisterFail, the same as an exception.
            if (userDeviceRegisterResponse == null || userDeviceRegisterResponse.result != 0)
            {
                return LoginErrorCode.UserRegisterFail;
            }

            return LoginErrorCode.Success;
        }

        /// <summary>
        /// 访问云空间获取CountryCode
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetUserRegister()
        {
            // Asks for the regPlace and clientLogReport entries in one call. It returns the
            // server's resultMap as given, or null if the response is null or the request throws,
            // so callers check for null and for each key.
            try
            {
                var getUserRegisterResponse = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.GetUserRegister, "{\"params\": [\"regPlace\",\"clientLogReport\"]}");
                if (getUserRegisterResponse != null)
                {
                    return getUserRegisterResponse.resultMap;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }

            return null;
        }

        /// <summary>
        /// LoginEnd
        /// </summary>
        public void LoginEnd()
        {
            string localChannelId = string.Empty;
            // Each call adds another handler to PushMsgEvent, so calling LoginEnd twice makes
            // every push run this logic twice. localChannelId is captured by this closure and
            // shared by all its runs.
            PushProxyService.GetInstance().PushMsgEvent += o =>
            {
                // Command 305 reads the log-report switch from the server again, using the same
                // rules as the first read at the end of this method.
                if ((o as PushToClientParameter).Cmd.Equals("305"))
                {
                    string switchValue = "";
                    Dictionary<string, string> userRegisters = GetUserRegister();
                    if (userRegisters != null && userRegisters.Count > 0 &&  userRegisters.ContainsKey("clientLogReport"))
                    {
                        switchValue = userRegisters["clientLogReport"];
                    }
                    if (!string.IsNullOrEmpty(switchValue))
                    {
                        // Only "true" or "false" in any letter case is applied: "TRUE" turns the
                        // switch on, while "1" or "yes" is ignored and the current state is kept.
                        if (switchValue.ToLower() == "true" || switchValue.ToLower() == "false")
                        {
                            ShareData.UserPropertiesShow.LogSwitchState = Convert.ToBoolean(switchValue);
                            // Turning the switch off deletes temporary files and user logs at
                            // once; either way, the new state is sent as status 6 through
                            // IPCClient.
                            if (!ShareData.UserPropertiesShow.LogSwitchState)
                            {
                                OperationLogService.Instance.DeleteTempFileAndUserLog();
                            }
                            LogHelper.WriteTraceLog("LogSwitchState：{0}", ShareData.UserPropertiesShow.LogSwitchState);
                            IPCClient.GetInstance().PushStatusCommand(6, ShareData.UserPropertiesShow.LogSwitchState);
                        }
                    }
                }

                if ((o as PushToClientParameter).Cmd.Equals("302"))
                {
                    try
                    {
                        IPCClient.GetInstance().PushMessageCommand(4, "push message");
                        DrivePushContent content = JsonConvert.DeserializeObject<DrivePushContent>((o as PushToClientParameter).Content);
                        // The local channel id is computed once, on the first 302 push after a
                        // user id is known, as a SHA-256 hash of the BIOS serial number, user id,
                        // app id and "Drive" joined together.
                        if (string.IsNullOrEmpty(localChannelId) && !string.IsNullOrEmpty(ShareData.UserInfo.UserId) )
                        {
                            var check = OSHelper.GetBiosSerialNumber() + ShareData.UserInfo.UserId + "YOUR_APP_ID" + "Drive";
                            localChannelId = SyreBex.Utils.Helpers.EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(check));
                        }
                        // A pushed channel id that differs from this device's own id is queued for
                        // the background loop to stop; a matching id or null content is left
                        // alone.
                        if (content != null && !string.IsNullOrEmpty(localChannelId) &&  !Equals(localChannelId, content.id))
                        {
                            AddToExpireChannelId(content.id);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("transfer 302 error:" + ex.Message);
                    }
                }

                if ((o as PushToClientParameter).Cmd.Equals("301"))
                {
                    // Command 301 only forwards a reset notice as message 5.
                    IPCClient.GetInstance().PushMessageCommand(5, "syncdisk reset");
                }
            };

            // The same log-switch handling runs once right away, so the state is set at login
            // without waiting for a 305 push.
            string logSwitchValue = "";
            Dictionary<string, string> userRegister = GetUserRegister();
            if (userRegister != null && userRegister.Count > 0 && userRegister.ContainsKey("clientLogReport"))
            {
                logSwitchValue = userRegister["clientLogReport"];
            }
            if (!string.IsNullOrEmpty(logSwitchValue))
            {
                if (logSwitchValue.ToLower() == "true" || logSwitchValue.ToLower() == "false")
                {
                    ShareData.UserPropertiesShow.LogSwitchState = Convert.ToBoolean(logSwitchValue);
                    if (!ShareData.UserPropertiesShow.LogSwitchState)
                    {
                        OperationLogService.Instance.DeleteTempFileAndUserLog();
                    }
                    LogHelper.WriteTraceLog("LogSwitchState：{0}", ShareData.UserPropertiesShow.LogSwitchState);
                    IPCClient.GetInstance().PushStatusCommand(6, ShareData.UserPropertiesShow.LogSwitchState);
                }
            }
        }
    }
    /// <summary>
    /// Shape of a 302 push message body after JSON deserialization; only id is read in this file.
    /// </summary>
    class DrivePushContent
    {
        public long expiration { get; set; }
        public string id { get; set; }
        public string token { get; set; }
        public string type { get; set; }
        public string push { get; set; }
    }
}
