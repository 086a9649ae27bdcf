/*
 * Singleton front end for the push channel. Init resolves the TRS endpoint and push token through
 * TrsService, and Start then opens the TCP connection through TcpService. Messages raised by
 * TcpService are relayed to the client's PushMsgEvent handler. Start connects nothing until Init
 * has marked the TRS step successful. Init and GetToken serialize on the instance lock, while
 * Start, Quit and the status members do not take it.
 */
using System;
using SyreBex.Interface;
using Newtonsoft.Json;
using PushProxy.Service;
using SyreBex.Utils;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace PushProxy
{
    public class PushProxyService : IPushOperation
    {
        /// <summary>
        /// Subscribing here routes each push message raised by the TcpService singleton to
        /// PushClientMsg.
        /// </summary>
        private PushProxyService()
        {
            
            TcpService tcpService = TcpService.GetInstance();
            tcpService.PushMsgEvent += PushClientMsg;
        }

        /// <summary>
        /// Set by Init. Start does nothing while this is false.
        /// </summary>
        private bool isTrsSuccess = false;

        private static PushProxyService service;

        /// <summary>
        /// Set once by Start, and nothing in this class clears it, so later Start calls only log.
        /// </summary>
        private bool isStartSocket = false;

        /// <summary>
        /// 获取token是否成功
        /// </summary>
        private bool isTokenSuccess = false;

        private PushMsgDelegate pushMsgEvent;

        public bool IsTokenSuccess
        {
            get
            {
                return isTokenSuccess;
            }
        }

        public bool IsOnline
        {
            get
            {
                return TcpService.GetInstance().GetTcpStatus();
            }
        }


        /// <summary>
        /// Creates the instance on the first call and returns that same instance on later calls.
        /// </summary>
        public static PushProxyService GetInstance()
        {
            if (service == null)
            {
                service = new PushProxyService();
            }

            return service;
        }

        /// <summary>
        /// 初始化TRS服务器，请求PushToken
        /// </summary>
        /// <param name="deviceId">设备ID</param>
        public void Init(string deviceId)
        {
            // Both flags start as true and are recomputed only when TrsService reports no cached
            // TRS address or token, so a cached value counts as success without a network request.
            // The TRS and token steps run independently, and a failed TRS query does not stop the
            // token request.
            lock (this)
            {
                TrsService.GetInstance().SetDeviceId(deviceId);
                isTrsSuccess = true;
                if (!TrsService.GetInstance().IsExistTrs())
                {
                    isTrsSuccess = TrsService.GetInstance().QueryTRS();
                    LogUtils.Info("trs request " + (isTrsSuccess ? "success" : "fail"),false,true);
                }

                 isTokenSuccess = true;
                  if (!TrsService.GetInstance().IsExistToken())
                {
                    isTokenSuccess = TrsService.GetInstance().QueryTokenApply();
                    LogUtils.Info("token apply" + (isTokenSuccess ? "success" : "fail"),false,true);
                }    
            }
        }

        /// <summary>
        /// 用户更换帐号重新获取token
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public string GetToken(string deviceId)
        {
            lock (this)
            {
                // If an earlier token step succeeded, the cached token is returned directly.
                // Otherwise the device id is stored and Init is rerun. Init's nested lock is
                // allowed because C# monitors are reentrant on the same thread.
                if(isTokenSuccess)
                {
                    LogUtils.Info(GetType().ToString(),"GetToken", "token get success ---",false);
                    LogUtils.Net("GetToken,localToken exists:" + BaseHelper.IsStringValid(TrsService.GetInstance().GetPushToken()), "0", false, true);
                    return TrsService.GetInstance().GetPushToken();
                }
                else
                {
                    TrsService.GetInstance().SetDeviceId(deviceId);
                    LogUtils.Info("Token cant get，reinit",false,true);
                    Init(TrsService.GetInstance().GetDeviceId());
                    return TrsService.GetInstance().GetPushToken();
                }
            }
        }

        public void Start()
        {
            // Connects only after a successful TRS step, and only once.
            if (isTrsSuccess)
            {
                if (!isStartSocket)
                {
                    isStartSocket = true;
                    TcpService.GetInstance().ConnectSocket();
                }
                else
                {
                    LogUtils.Info("the socket started",false,true);
                }
            }

        }


        /// <summary>
        /// 因用户登录后会有用户账号切换，应调用该接口，把当前的userId同步到后台
        /// </summary>
        /// <param name="currentUserId"></param>
        public void SetCurUserId(string currentUserId)
        {
            // Trims before validating, so "  u1 " is sent as "u1", while a null or whitespace-only
            // id is logged and ignored.
            currentUserId = currentUserId == null ? null : currentUserId.Trim();
            if (!BaseHelper.IsStringValid(currentUserId))
            {
                LogUtils.Error("the parameter[userId] is empty or null", false,true);
                return;
            }

            TcpService.GetInstance().SetUserId(currentUserId);
        }

        public void PushClientMsg(object msg)
        {
            try
            {
                if (msg != null)
                {
                    PushToClientParameter parameter = msg as PushToClientParameter;

                    // Forwards only when a handler is registered and the command is not
                    // SocketStatus, and both operands of & are evaluated. Any exception while
                    // forwarding, including one thrown by the handler, is caught and logged.
                    if (pushMsgEvent != null & parameter.Cmd != PushToClientCommand.SocketStatus)
                    {
                        LogUtils.Info("notify client ，cp msg is coming:" + parameter.Cmd,true,true);
                        pushMsgEvent(msg);
                    }
                    else
                    {
                        LogUtils.Info("pushProxy => client fail: pushMsgEvent no register",false,true);
                    }
                }
            }
            catch (Exception)
            {
                LogUtils.Info("PushClientMsg error",false,true);
            }
        }

        /// <summary>
        /// 推出push,关闭推送服务
        ///    登录注销时调用
        /// </summary>
        public void Quit()
        {
            LogUtils.Info("user cancel account",false,true);
            // Issues the token logout request before shutting down the TCP service.
            TrsService.GetInstance().QueryTokenLogout();
            TcpService.GetInstance().Quit();
        }

        public void SetProxyAuthInfo(string username, string pwd)
        {
            TcpService.GetInstance().SetProxyAuthInfo(username, pwd);
        }


        public bool GetOnLineStatus()
        {
            return IsOnline;
        }

        public PushMsgDelegate PushMsgEvent
        {
            get { return pushMsgEvent; }
            set { pushMsgEvent = value; }
        }

        /// <summary>
        /// Has the shape of a TLS certificate validation callback and stays null until a caller
        /// assigns one.
        /// </summary>
        public  Func<Object, X509Certificate, X509Chain, SslPolicyErrors, Boolean> CheckValidationResult = null;
    }
}
