/*
 * Asks the server for the attributes of one server path with the current user's AT and returns the
 * sslUrl of the first successful entry, or an empty string when there is no response or no
 * successes.
 */
using System.Collections.Generic;
using SyreBex.Global;
using SyreBex.Model;

namespace SyreBex.Service
{
    public class GetSoundUrl
    {
        public static string GetSoundPath(string serverPath)
        {
            List<string> serverPaths = new List<string>();
            serverPaths.Add(serverPath);
            var getSoundPath = PCInterfaceFactory.Instance.HttpRequest<NSPResponse>(NSPRequestType.NSPGETATTR, new GetDownlodAttr(ShareData.UserInfo.AT, serverPaths), "Get");
            if (getSoundPath != null && getSoundPath.successList != null && getSoundPath.successList.Count>0)
            {
                return getSoundPath.successList[0].sslUrl;
            }
            return string.Empty;
        }
    }
}
