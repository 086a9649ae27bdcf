/*
 * Reads a JSON file in the application base directory that maps region codes to name-to-address
 * tables, keeps one region's table in a static cache, and answers lookups by service enum name.
 * The isTest flag picks which of two file names to read. Load fills the cache, and both
 * isFileExist and GetServerAddress call it with region "cn". The cache is shared by every caller
 * and is never cleared, so a table loaded once stays until a later successful Load replaces it.
 */
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace SyreBex.Utils
{
    public class ServerConfigHelper
    {
        private static Dictionary<string, string> servers = null;
        /// <summary>
        /// File names are appended directly to the base directory and separator, with no extension.
        /// </summary>
        private static string filePath = AppDomain.CurrentDomain.BaseDirectory + Path.DirectorySeparatorChar.ToString();
        private const string TestFileName = "ServerConfigTest";
        private const string NormalFileName = "ServerConfig";

        public static bool isFileExist(bool isTest = false)
        {
            string file = filePath + NormalFileName;
            if (isTest)
            {
                file = filePath + TestFileName;
            }
            if (File.Exists(file))
            {
                // Success is judged by the cache, so a table loaded earlier makes this true even
                // if the file now fails to parse.
                Load("cn", isTest);
                if (servers == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public static void Load(string regionCode, bool isTest = false)
        {
            try
            {
                var fileName = NormalFileName;
                if (isTest)
                {
                    fileName = TestFileName;
                }
                // The expected shape is {"cn": {"MemberName": "value"}}. Read or parse errors go
                // to the catch and leave servers as it was, and so does a region code the file
                // lacks.
                Dictionary<string, Dictionary<string, string>> obj = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(filePath + fileName));

                if (obj.ContainsKey(regionCode))
                {
                    servers = obj[regionCode];
                }

            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog("[ServerConfigHelper.LoadServerConfigFile error]" + e.Message);
            }
        }

        public static string GetServerAddress(ServiceAddressEnum st,bool isTest = false)
        {
            if (servers == null)
            {
                // Only the first call loads, so once servers is set, later isTest values have no
                // effect.
                Load("cn", isTest);
            }

            if (servers == null)
            {
                LogHelper.WriteErrorLog("[ServerConfigHelper.GetServerAddress] error:servers is null");
                return "";
            }

            // Keys must match the enum member name exactly. An unknown name returns an empty
            // string, the same as a failed load.
            string type = Enum.GetName(typeof(ServiceAddressEnum), st);
            if (servers.ContainsKey(type))
            {
                return servers[type];
            }
            return "";
        }
    }
}
