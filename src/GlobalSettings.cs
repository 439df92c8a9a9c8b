/*
 * Holds process-wide static settings for the asset client. Database connection details are read
 * from and written to an XML file in the user's application-data folder, and label-printing layout
 * values are read from and written to an XML file beside the executable. InitGlobalSettings must
 * run first because it points ConfigPath at the application-data folder before ReadDBSettings
 * loads the file. Reading and saving the database settings both end by rebuilding strSysConnection
 * and strMasterConnection from the shared fields. The remaining members are small helpers for
 * data-table lookups and string and date formatting.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Data;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using Nodes.Common.Util;

namespace Nodes.Asset.Client
{
    /// <summary>
    /// All members are static, so every caller shares one copy of these settings for the life of
    /// the process.
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>
        /// 取得程序的当前目录；
        /// </summary>
        public static string AppPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// 客户端配置文件所在目录；
        /// </summary>
        public static string ConfigPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string strServer = string.Empty;
        /// <summary>
        /// SaveDBSettings resets this to "Assets" before writing, so a different Database value
        /// only survives in memory after a read.
        /// </summary>
        public static string strDatabase = "Assets";
        public static string strUid = string.Empty;
        public static string strPwd = string.Empty;
        public static bool bUseWindowsAccount = false;
        /// <summary>
        /// Only CreateSysConnectionString assigns these two, so changes to the server, user,
        /// password or SSPI fields take effect only after ReadDBSettings or SaveDBSettings runs.
        /// </summary>
        public static string strMasterConnection = string.Empty;
        public static string strSysConnection = string.Empty;
        public static string strAccConnection = string.Empty;
        /// <summary>
        /// 用户信息的Table;
        /// </summary>
        public static DataTable dtUser = null;
        private const int CSIDL_PROGRAMS = 0x2;
        private const int CSIDL_APPDATA = 0x1A;

        /// <summary>
        /// 判别是不是已经试用超期；
        /// </summary>
        public static bool m_bTestVersion = true;
        public static int m_nTestMax = 100;

        /// <summary>
        /// 标签打印参数；
        /// </summary>
        public static int LabelNameX = 0;
        /// <summary>
        /// ReadLabelParam fills these fields and SaveLabelParam writes them back; an attribute that
        /// is not a valid integer leaves the field at 0.
        /// </summary>
        public static int LabelNameY = 0;
        public static string LabelNameFontName = string.Empty;
        public static int LabelNameFontSize = 0;
        public static string LabelNameFontBold = string.Empty;
        public static int LabelBarX = 0;
        public static int LabelBarY = 0;
        public static int LabelBarDensity = 0;
        public static int LabelBarHeight = 0;

        /// <summary>
        /// The API writes the folder path into lpszPath, so the caller must pass a buffer with
        /// enough capacity.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner,
[Out] StringBuilder lpszPath, int nFolder, bool fCreate);

        /// <summary>
        /// 初始化数据库配制
        /// </summary>
        public static void InitGlobalSettings()
        {
            // A capacity of 260 matches the Windows MAX_PATH limit that this API expects for its
            // output buffer.
            StringBuilder sb = new StringBuilder(260);
            //得到"Application Data"文件夹的路径
            SHGetSpecialFolderPath(IntPtr.Zero, sb, CSIDL_APPDATA, false);
            // Until this line, ConfigPath is the base directory, so reading or saving database
            // settings before InitGlobalSettings uses the wrong folder.
            ConfigPath = sb.ToString();
            //跟本机系统版本有关,在Windows XP下面,会发现弹出that type of shortcut does not exist的win32异常.
            //为此让应用程序运行在xp下面时,不操作文件夹,更加显得安全.
            if (Environment.OSVersion.Version.Major > 5 && !Directory.Exists(ConfigPath))
            {
                Directory.CreateDirectory(ConfigPath);
            }
            // The result is ignored; if the file is missing, the fields keep their defaults and
            // the connection strings stay empty.
            ReadDBSettings();
        }
        /// <summary>
        /// 从本地读取配制文件
        /// </summary>
        public static bool ReadDBSettings()
        {
            string strConfigPath = GlobalSettings.ConfigPath + "\\AssetManageConfig.xml";
            //判断文件是否存在
            if (!File.Exists(strConfigPath))
            {
                // On false, every field keeps its previous value and the connection strings are
                // not rebuilt.
                return false;
            }
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(strConfigPath);
            }
            catch
            {
                // A malformed file is treated the same as a missing one.
                return false;
            }
            // GetAttribute returns an empty string for an absent attribute, so missing values
            // become empty rather than null.
            strServer = xmlDoc["Configuration"]["ConnectionString"].GetAttribute("Server");
            strDatabase = xmlDoc["Configuration"]["ConnectionString"].GetAttribute("Database");
            strUid = xmlDoc["Configuration"]["ConnectionString"].GetAttribute("UserId");
            strPwd = xmlDoc["Configuration"]["ConnectionString"].GetAttribute("Password");
            try
            {//密码以当前用户的DPAPI加密保存;旧文件中的明文密码照原样读取
                // The value is Base64-decoded and then DPAPI-decrypted for the current Windows
                // user. For example, a stored "abc" throws FormatException because its length is
                // not a multiple of four. A value protected under another user throws
                // CryptographicException. In either case, strPwd keeps the raw attribute text.
                strPwd = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(strPwd), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
            }
            // bool.TryParse accepts "True" or "False" in any case, which matches what
            // SaveDBSettings writes; anything else yields false.
            bool.TryParse(xmlDoc["Configuration"]["ConnectionString"].GetAttribute("sspi"), out bUseWindowsAccount);

            CreateSysConnectionString();
            return true;
        }
        /// <summary>
        /// 保存数据库配制到本地
        /// </summary>
        public static void SaveDBSettings()
        {
            XmlDocument xmlDoc = new XmlDocument();
            string strConfigpath = GlobalSettings.ConfigPath + "\\AssetManageConfig.xml";
            try
            {//先读一次是为了防止第一次运行没有该文件
                // Loading first keeps any other content already in the file.
                xmlDoc.Load(strConfigpath);
            }
            catch
            {
                // Any load failure, including a corrupt file, builds a fresh
                // Configuration/ConnectionString skeleton that then overwrites the file on save.
                XmlDeclaration dec = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(dec);
                XmlElement elRoot = xmlDoc.CreateElement("Configuration");
                xmlDoc.AppendChild(elRoot);
                XmlElement el = xmlDoc.CreateElement("ConnectionString");
                elRoot.AppendChild(el);
            }
            //保存Sql登陆的信息
            strDatabase = "Assets";
            xmlDoc["Configuration"]["ConnectionString"].SetAttribute("Server", strServer);
            xmlDoc["Configuration"]["ConnectionString"].SetAttribute("Database", strDatabase);
            xmlDoc["Configuration"]["ConnectionString"].SetAttribute("UserId", strUid);
            // The password is UTF-8 encoded, DPAPI-protected for the current user and
            // Base64-encoded, which is the reverse of the decoding in ReadDBSettings.
            xmlDoc["Configuration"]["ConnectionString"].SetAttribute("Password", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(strPwd), null, DataProtectionScope.CurrentUser)));
            xmlDoc["Configuration"]["ConnectionString"].SetAttribute("sspi", bUseWindowsAccount.ToString());
            xmlDoc.Save(strConfigpath);
            // Rebuilding after the save keeps the in-memory connection strings in step with what
            // was written.
            CreateSysConnectionString();
        }
        /// <summary>
        /// 数据库连接字符串:非旧的语法规则
        /// </summary>
        private static string CreateSysConnectionString()
        {
            string strSecurity;
            if (bUseWindowsAccount)
                strSecurity = "; Integrated Security=SSPI";
            else
                strSecurity = ";uid=" + strUid + ";pwd=" + strPwd;
            // For example, server "srv", uid "sa", pwd "x" without SSPI gives
            // "server=srv;uid=sa;pwd=x;database=Assets". With SSPI it gives "server=srv;
            // Integrated Security=SSPI;database=Assets".
            strSysConnection = "server=" + strServer + strSecurity + ";database=" + strDatabase;
            //Master库
            strMasterConnection = "server=" + strServer + strSecurity + ";database=master";
            return strSysConnection;
        }

        /// <summary>
        /// 验证是否存在此用户
        /// </summary>
        public static string Verification(DataTable dt)
        {
            // Callers must compare the result against the "error" sentinel string; a null table
            // and an empty table both produce it.
            if (dt == null) return "error";
            if (dt.Rows.Count < 1) return "error";

            // Only the first row's "roles" column is read. A DBNull value there becomes an empty
            // string.
            return dt.Rows[0]["roles"].ToString();
        }

        /// <summary>
        /// 取得用户所在部门
        /// </summary>
        public static string getdepart(DataTable dt)
        {
            if (dt == null) return "error";
            if (dt.Rows.Count < 1) return "error";

            // Like Verification, this reads only the first row, here the "Depart" column.
            return dt.Rows[0]["Depart"].ToString();
        }

        public static string FormatDecToMoney(decimal dec)
        {
            return Converts.ToString(dec);
        }
        public static string FormatZeroDec(decimal dec)
        {
            // Zero, including a value such as 0.00, yields an empty string so that blank cells
            // appear instead of a zero.
            if (dec == 0)
            {
                return string.Empty;
            }
            else
            {
                return Converts.ToString(dec);
            }
        }

        /// <summary>
        /// 启动读取标签配置参数；
        /// </summary>
        public static void ReadLabelParam()
        {
            // This file sits beside the executable, not in ConfigPath.
            string strLabelParamPath = GlobalSettings.AppPath + Path.DirectorySeparatorChar + "LabelParam.xml";
            if (!File.Exists(strLabelParamPath))
            {
                // Unlike ReadDBSettings, a missing label file throws instead of returning false.
                throw new Exception("找不到标签打印参数配置文件。");
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(strLabelParamPath);
            
            // A failed TryParse sets the field to 0 rather than keeping its previous value.
            int.TryParse(xmlDoc["LabelParams"]["AssetName"].GetAttribute("X"), out LabelNameX);
            int.TryParse(xmlDoc["LabelParams"]["AssetName"].GetAttribute("Y"), out LabelNameY);
            LabelNameFontName = xmlDoc["LabelParams"]["AssetName"].GetAttribute("FontName");
            int.TryParse(xmlDoc["LabelParams"]["AssetName"].GetAttribute("FontSize"), out LabelNameFontSize);
            LabelNameFontBold = xmlDoc["LabelParams"]["AssetName"].GetAttribute("Bold");
            int.TryParse(xmlDoc["LabelParams"]["Barcode"].GetAttribute("X"), out LabelBarX);
            int.TryParse(xmlDoc["LabelParams"]["Barcode"].GetAttribute("Y"), out LabelBarY);
            int.TryParse(xmlDoc["LabelParams"]["Barcode"].GetAttribute("Density"), out LabelBarDensity);
            int.TryParse(xmlDoc["LabelParams"]["Barcode"].GetAttribute("Height"), out LabelBarHeight);

        }

        public static DataTable getCategories()
        {
            return new Dal.Categories().GetCategories();
        }



        /// <summary>
        /// 保存标签配置参数；
        /// </summary>
        public static void SaveLabelParam()
        {
            XmlDocument xmlDoc = new XmlDocument();
            string strLabelParamPath = GlobalSettings.AppPath + Path.DirectorySeparatorChar + "LabelParam.xml";
            // No skeleton is created here, so the label file must already exist or Load throws.
            xmlDoc.Load(strLabelParamPath);
            xmlDoc["LabelParams"]["AssetName"].SetAttribute("X", Converts.ToString(LabelNameX));
            xmlDoc["LabelParams"]["AssetName"].SetAttribute("Y", Converts.ToString(LabelNameY));
            xmlDoc["LabelParams"]["AssetName"].SetAttribute("FontName", Converts.ToString(LabelNameFontName));
            xmlDoc["LabelParams"]["AssetName"].SetAttribute("FontSize", Converts.ToString(LabelNameFontSize));
            xmlDoc["LabelParams"]["AssetName"].SetAttribute("Bold", Converts.ToString(LabelNameFontBold));
            xmlDoc["LabelParams"]["Barcode"].SetAttribute("X", Converts.ToString(LabelBarX));
            xmlDoc["LabelParams"]["Barcode"].SetAttribute("Y", Converts.ToString(LabelBarY));
            xmlDoc["LabelParams"]["Barcode"].SetAttribute("Density", Converts.ToString(LabelBarDensity));
            xmlDoc["LabelParams"]["Barcode"].SetAttribute("Height", Converts.ToString(LabelBarHeight));
            xmlDoc.Save(strLabelParamPath);
        }

        public static string ConvertValueToString(object obj)
        {
            // DBNull and null both map to an empty string.
            if (obj == DBNull.Value || obj == null)
            {
                return string.Empty;
            }
            else
            {
                return obj.ToString();
            }
        }

        public static string RemoveSpecSymb(string str)
        {
            // Double quotes are dropped and ASCII apostrophes become the typographic ’, so the
            // text it's becomes it’s.
            str = str.Replace("\"", "");
            str = str.Replace("'", "’");
            return str;
        }

        public static string RemoveSpecSymb(object obj)
        {
            // The obj argument must be non-null because ToString is called on it directly.
            return RemoveSpecSymb(obj.ToString());
        }

        public static DateTime ConvertDate(string strDate)
        {
            // The input must be a compact year-month-day string with at least eight characters.
            // Characters 0–3 become the year, 4–5 the month and 6–7 the day. Anything after the
            // eighth character is ignored, and a shorter string throws
            // ArgumentOutOfRangeException.
            string tmpDate = strDate.Substring(0, 4) + "-" + strDate.Substring(4, 2) + "-" + strDate.Substring(6, 2);
            // The hyphenated form is then parsed with the current culture's rules.
            return Convert.ToDateTime(tmpDate);
        }
    }
}
