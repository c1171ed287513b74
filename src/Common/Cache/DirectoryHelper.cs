/*
 * Static file-system helpers that FileCache uses to build a cache file's full path and to make
 * sure its folder exists.
 */
using System;
using System.IO;
using System.Web;

namespace VALRELIO.Runtime.Common.Cache
{
    public class DirectoryHelper
    {
        public static bool Exits(string sPath)
        {
            return Directory.Exists(sPath);
        }

        public static void CreateDirectory(string sPath)
        {
            try
            {
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
            }
            catch (Exception ee)
            {
                Console.WriteLine(ee.Message);
                throw;
            }
        }

        public static string GetFilePath(string fullpath)
        {
            return Path.GetDirectoryName(fullpath);
        }

        /// <summary>
        /// The leading "~/" or "/" is stripped because Path.Combine returns a rooted second part
        /// unchanged. "/FileCache/" thus becomes "FileCache/", placed under the web root when an
        /// HTTP request is active and under the AppDomain base directory otherwise.
        /// </summary>
        public static string GetMapPath(string strPath)
        { 
             if (strPath.StartsWith("~/"))
            {
                strPath = strPath.Substring(2);
            }
            else if (strPath.StartsWith("/"))
            {
                strPath = strPath.Substring(1);
            }
            
            if (HttpContext.Current != null)
            {
                return Path.Combine(HttpContext.Current.Server.MapPath("~"), strPath);
            }
            else
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strPath);
            }
        }


    }
}
