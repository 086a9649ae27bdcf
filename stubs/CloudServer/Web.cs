// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// the portal's web pages the embedded browser loads. The sign-in page (/pcLogin or
// /others/login.action without a live access token), its form POST /CAS/IDM_W/ajaxHandler/remoteLogin
// (account check, a one-time code, 302 to /pcHomeTransit?code=...), the token sign-in (/pcLogin
// with a live access token -> /pcHomeTransit?code=... as remoteLogin gives it; /others/login.action
// with one -> /pcHome holding {accessToken, refreshToken}), and the portal page /home (its views are
// told by the URL fragment, which the browser keeps).
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public partial class Server
    {
        private const string RemoteLoginPath = "/CAS/IDM_W/ajaxHandler/remoteLogin";

        private void Web(Req r)
        {
            bool bad;
            switch (r.Path)
            {
                case "/pcLogin":
                case "/others/login.action":
                    UserData signedIn = Who(r, out bad);
                    if (bad) { SignInPage(r, false); return; }
                    Redirect(r, r.Path == "/pcLogin" ? "/pcHomeTransit?code=" + Uri.EscapeDataString(IssueCode(signedIn.Id)) : "/pcHome");
                    return;
                case "/pcHome":
                    UserData u = Who(r, out bad);
                    if (bad) { Redirect(r, "/pcLogin"); return; }
                    string[] t = IssueTokens(u.Id);
                    Page(r, "<html>" + new JObject { ["accessToken"] = t[0], ["refreshToken"] = t[1] }.ToString(Newtonsoft.Json.Formatting.None) + "</html>", 200);
                    return;
                case "/home":
                    Page(r, "<html><head><title>portal</title></head><body><div id=\"app\"></div></body></html>", 200);
                    return;
                case RemoteLoginPath:
                    if (r.Method != "POST") { r.Status(405); return; }
                    string name = r.Param("userName") ?? "";
                    UserData account;
                    string password = r.Param("password");
                    if (!State.Users.TryGetValue(name, out account) || account.Password == null || account.Password != password)
                    {
                        SignInPage(r, true);
                        return;
                    }
                    Redirect(r, "/pcHomeTransit?code=" + Uri.EscapeDataString(IssueCode(account.Id)));
                    return;
            }
        }

        /// <summary>
        /// The sign-in form: the user name field, the "keep me signed in" toggle (span.on) the
        /// client reads, and the page's language from the query; after a refused account, its error line.
        /// </summary>
        private static void SignInPage(Req r, bool refused)
        {
            string lang;
            r.Query.TryGetValue("lang", out lang);
            Page(r, "<html><head><title>sign in</title></head><body>"
                + "<form id=\"loginForm\" method=\"post\" action=\"" + RemoteLoginPath + "\">"
                + "<input id=\"login_userName\" name=\"userName\" type=\"text\"/>"
                + "<input id=\"login_password\" name=\"password\" type=\"password\"/>"
                + "<span class=\"on\" id=\"autoLogin\"></span>"
                + "<input type=\"hidden\" name=\"lang\" value=\"" + WebUtility.HtmlEncode(lang ?? "") + "\"/>"
                + "<input type=\"submit\" value=\"sign in\"/>"
                + (refused ? "<p class=\"error\">account or password wrong</p>" : "")
                + "</form></body></html>", 200);
        }

        private static void Page(Req r, string html, int status)
        {
            r.Bytes(Encoding.UTF8.GetBytes(html), "text/html;charset=UTF-8", status);
        }

        private static void Redirect(Req r, string location)
        {
            r.Ctx.Response.RedirectLocation = location;
            r.Bytes(new byte[0], "text/html;charset=UTF-8", 302);
        }

        /// <summary>Makes an account the sign-in page accepts: the user id is its user name.</summary>
        public void SetPassword(string uid, string password)
        {
            lock (State.Sync) State.User(uid).Password = password;
        }

        /// <summary>
        /// A one-time sign-in code for the user, as remoteLogin gives one after its account check;
        /// the code exchange (/pcclient/getAccessTokenByCode) takes it once.
        /// </summary>
        public string IssueCode(string uid)
        {
            lock (State.Sync)
            {
                State.User(uid);
                string code = State.NewId("code");
                State.AuthCodes[code] = uid;
                return code;
            }
        }
    }
}
