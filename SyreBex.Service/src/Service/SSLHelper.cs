/*
 * Checks server TLS certificates against a private bundle of CA certificates read from Cacert.pem
 * under the program-files folder. A single lazily created instance loads every parseable
 * certificate from that file into the extra store of one shared X509Chain, whose policy skips
 * revocation checks and tolerates unknown roots. CheckValidationResult has the
 * RemoteCertificateValidationCallback shape. It first rejects a host-name mismatch, then accepts a
 * server certificate only when that certificate is in the bundle or when a chain built for it
 * passes through a bundled certificate.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace SyreBex.Service
{
    public class SSLHelper
    {
        private static SSLHelper _sslHelper = null;
        /// <summary>
        /// Shared by every validation call. It stays null when the PEM folder is absent, and then
        /// each CheckValidationResult call ends in its catch branch.
        /// </summary>
        private X509Chain customChain;
        private string cerPath;
        private static readonly object locker = new object();
        private SSLHelper()
        {
            // On a 64-bit OS this uses the ProgramFiles folder, otherwise ProgramFilesX86; the PEM
            // folder is RalvaNia\PEM beneath it.
            cerPath = (Environment.Is64BitOperatingSystem ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)) + Path.DirectorySeparatorChar + "RalvaNia" + Path.DirectorySeparatorChar + "PEM";
            LogHelper.WriteNetLog("[SSLHelper] thread 00");
            // When the folder is missing nothing is loaded and customChain stays null.
            if (Directory.Exists(cerPath))
            {
                DirectoryInfo di = new DirectoryInfo(cerPath);
                var pemPath = cerPath + Path.DirectorySeparatorChar + "Cacert.pem";
                customChain = new X509Chain();
                // RevocationMode is assigned twice. The later value, NoCheck, is the one in
                // effect, so Build makes no revocation lookup.
                customChain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
                // This lets Build succeed for a chain whose root is only in the bundle and not in
                // the machine's trusted store. Acceptance is then decided by the thumbprint match
                // in CheckValidationResult.
                customChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                customChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                LogHelper.WriteNetLog("[SSLHelper] file count:" + di.GetFiles().Length + "," + customChain.ChainPolicy.RevocationMode);
                // A null result means the file could not be read; the chain then keeps an empty
                // extra store.
                List<byte[]> data = GetPemByte(pemPath);
                if (data == null)
                {
                    return;
                }
                foreach (byte[] pSingleCert in data)
                {
                    // A certificate that fails to parse is logged and skipped, so one bad entry
                    // does not stop the rest from loading.
                    try
                    {
                        X509Certificate2 certificate = new X509Certificate2(pSingleCert);
                        customChain.ChainPolicy.ExtraStore.Add(certificate);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("[SSLHelper] file format is wrong:" + ex.Message);
                        BiLogManager.Instance.OperateLog(UpLogType.CLOUD_CERTIFICATEEEROR,
                            new Dictionary<string, object>() { { "msg", "[SSLHelper] file format is wrong:" + ex.Message } });
                    }
                }
            }
        }

        /// <summary>
        /// Splits a PEM text file into one byte array per certificate block. Lines are appended
        /// with no line breaks until a line containing END CERTIFICATE. The buffer is kept only if
        /// it also holds BEGIN CERTIFICATE, and it is reset either way. Lines before a BEGIN line
        /// stay in the buffer and become part of that block, while text after the last END line
        /// never reaches the list. Each kept block is its UTF-8 text. Returns an empty list when
        /// there are no blocks and null on any read error.
        /// </summary>
        private List<byte[]> GetPemByte(string path)
        {
            try
            {
                FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                List<string> dataList = new List<string>();
                using (StreamReader sr = new StreamReader(fs))
                {
                    while (!sr.EndOfStream)
                    {
                        dataList.Add(sr.ReadLine());
                    }
                }
                fs.Close();
                StringBuilder sb = new StringBuilder();
                List<byte[]> list = new List<byte[]>();
                foreach (var line in dataList)
                {
                    sb.Append(line);
                    if (line.Contains("END CERTIFICATE"))
                    {
                        if (!sb.ToString().Contains("BEGIN CERTIFICATE"))
                        {
                            sb = null;
                            sb = new StringBuilder();
                        }
                        else
                        {
                            list.Add(Encoding.UTF8.GetBytes(sb.ToString()));
                            sb = null;
                            sb = new StringBuilder();
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("GetPemByte:" +ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the instance exists, and
        /// the inner one stops two first callers from both constructing it.
        /// </summary>
        public static SSLHelper GetInstance()
        {
            if (_sslHelper == null)
            {
                lock (locker)
                {
                    if (_sslHelper == null)
                    {
                        _sslHelper = new SSLHelper();
                    }
                }
            }
            return _sslHelper;
        }

        /// <summary>
        /// The sender is cast to HttpWebRequest before the try, so it must be one; its Host is used
        /// only in the logs.
        /// </summary>
        public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            HttpWebRequest req = (HttpWebRequest)sender;
            try
            {
                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                {
                    LogHelper.WriteErrorLog("[certificate] name mismatch host:" + req.Host);
                    return false;
                }
                X509Certificate2 certificate2 = new X509Certificate2(certificate);
                // A server certificate that is itself one of the bundled certificates is accepted
                // without building a chain.
                if (customChain.ChainPolicy.ExtraStore.Contains(certificate2))
                {
                    LogHelper.WriteNetLog("[certificate] host:" + req.Host);
                    return true;
                }
                // Build rewrites the shared chain's ChainElements, so concurrent callbacks are
                // serialized here and each reads the elements of its own build.
                lock (customChain)
                {
                    if (!customChain.Build(certificate2))
                    {
                        LogHelper.WriteErrorLog("[certificate] build fail:" + req.Host);
                        BiLogManager.Instance.OperateLog(UpLogType.CLOUD_CERTIFICATEEEROR,
                                new Dictionary<string, object>() { { "msg", "[certificate] build fail:" + req.Host } });
                        return false;
                    }
                    // Accepts when any element of the built chain has the thumbprint of a bundled
                    // certificate. A chain that builds only through machine-store roots falls
                    // through to rejection.
                    for (int i = 0; i < customChain.ChainElements.Count; i++)
                    {
                        for (int j = 0; j < customChain.ChainPolicy.ExtraStore.Count; j++)
                        {
                            if (customChain.ChainElements[i].Certificate.Thumbprint == customChain.ChainPolicy.ExtraStore[j].Thumbprint)
                            {
                                return true;
                            }
                        }
                    }
                }
                LogHelper.WriteErrorLog("[certificate] fail host:" + req.Host);
                BiLogManager.Instance.OperateLog(UpLogType.CLOUD_CERTIFICATEEEROR,
                            new Dictionary<string, object>() { { "msg", "[certificate] fail host:" + req.Host } });
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteNetLog("[certificate] error host:" + req.Host +",error msg"+ ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.CLOUD_CERTIFICATEEEROR,
                            new Dictionary<string, object>() { { "msg", "[certificate] error host:" + req.Host }, { "error", ex.Message } });
                // Any exception, including the null customChain case, defers to the platform's own
                // verdict: the certificate is accepted only when no policy errors were reported.
                return sslPolicyErrors == SslPolicyErrors.None;
            }
        }
    }
}
