/*
 * Keeps the refresh token encrypted in the local config store and trades it at the portal for an
 * access token. EncryptSaveRT protects the token's UTF-8 bytes and stores them as Base64 under
 * ConfigEntityType.RT. DecryptRT reverses those steps and returns null on any failure, which
 * ExistRT and DecryptGetAT treat as no saved token. GetAT makes a parsed reply always carry a
 * non-null token, so callers can tell no answer (null) from a refused token (empty).
 */
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Text;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 刷新凭证（RT）：加密保存在本地配置，用RT向门户换取新的AT
    /// </summary>
    public static class RTChangeAT
    {
        #region Interface

        /// <summary>
        /// 用RT换取AT（门户 /pcclient/refreshtoken）
        /// </summary>
        /// <param name="rt">刷新凭证</param>
        /// <returns>没有应答时为null；RT失效时token为空</returns>
        public static ResultAT GetAT(string rt)
        {
            // An empty token never reaches the network. A made-up 401 result with an empty token
            // is returned, which callers see like a refused token.
            if (string.IsNullOrEmpty(rt))
            {
                LogHelper.WriteErrorLog("[RTChangeAT]GetAT: refresh token is empty");
                return new ResultAT { Result = new BaseResult { code = "401", desc = "refresh token is empty" }, token = string.Empty };
            }
            try
            {
                var body = new Dictionary<string, string>
                {
                    { "traceId", TraceIdHelper.GetTraceId(Common.Enum.UpLogType.ACTION_REFRESHTOKEN) },
                    { "refreshToken", rt }
                };
                // Exceptions from the request, network errors included, end in the catch below and
                // give null, the same as no answer.
                ResultAT result = PCInterfaceFactory.Instance.HttpRequest<ResultAT>(PortalInferfaceType.RefreshToken, body);
                if (result != null && result.token == null)
                {
                    result.token = string.Empty;
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[RTChangeAT]GetAT:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 加密保存RT
        /// </summary>
        public static void EncryptSaveRT(string rt)
        {
            // Empty input is ignored, so this never clears a saved token; DeleteRT is the way to
            // do that.
            if (string.IsNullOrEmpty(rt))
            {
                return;
            }
            try
            {
                // The steps run UTF-8 bytes, then Protect, then Base64, so the ciphertext can be
                // stored as text. DecryptRT undoes them in reverse order.
                string encrypted = Convert.ToBase64String(SecurityHelper.Protect(Encoding.UTF8.GetBytes(rt)));
                ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.RT, encrypted);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[RTChangeAT]EncryptSaveRT:" + ex.Message);
            }
        }

        /// <summary>
        /// 解密保存的RT并换取AT（自动登录）
        /// </summary>
        /// <param name="isSaveRT">换取成功后是否重新保存RT（退出前刷新保存时间）</param>
        /// <returns>没有保存的RT或没有应答时为null</returns>
        public static ResultAT DecryptGetAT(bool isSaveRT = false)
        {
            string rt = DecryptRT();
            if (string.IsNullOrEmpty(rt))
            {
                return null;
            }
            // The decrypted token is stored on the current user info, when there is one, before
            // the exchange and whatever its outcome.
            if (ShareData.UserInfo != null)
            {
                ShareData.UserInfo.RT = rt;
            }
            ResultAT result = GetAT(rt);
            // The same token is re-saved only after a successful exchange, that is a non-empty
            // token, so a refused token is never written back.
            if (isSaveRT && result != null && !string.IsNullOrEmpty(result.token))
            {
                EncryptSaveRT(rt);
            }
            return result;
        }

        /// <summary>
        /// 删除保存的RT
        /// </summary>
        public static void DeleteRT()
        {
            try
            {
                // The entry is overwritten with null, which DecryptRT reads as no token.
                ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.RT, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[RTChangeAT]DeleteRT:" + ex.Message);
            }
        }

        /// <summary>
        /// 是否保存有RT
        /// </summary>
        public static bool ExistRT()
        {
            // True only when the entry can be read and decrypted to a non-empty string. A corrupt
            // entry counts as absent.
            return !string.IsNullOrEmpty(DecryptRT());
        }

        #endregion

        #region Private

        private static string DecryptRT()
        {
            try
            {
                // The as string cast gives null when the stored content isn't a string, which is
                // handled like a missing token.
                string encrypted = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.RT) as string;
                if (string.IsNullOrEmpty(encrypted))
                {
                    return null;
                }
                // Bad Base64 or a failed Unprotect throws into the catch and yields null.
                return Encoding.UTF8.GetString(SecurityHelper.Unprotect(Convert.FromBase64String(encrypted)));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[RTChangeAT]DecryptRT:" + ex.Message);
                return null;
            }
        }

        #endregion
    }
}
