/*
 * Exercises GlobalSettings through its shared static state: each test points HOME, ConfigPath or
 * AppPath at a fresh temporary folder, saves values, clears the fields and reads them back, so a
 * pass shows a real round trip through the file. Because the fields are static, every test sets
 * the paths it relies on before saving or reading. The category test adds and removes its own
 * uniquely named row on a live database, while the remaining tests check the pure helpers for
 * roles, money text, quoting and dates.
 */
using System;
using System.Data;
using System.IO;
using MySqlConnector;
using Xunit;

namespace Nodes.Asset.Client.Tests
{
    /// <summary>
    /// GlobalSettings的各项功能；数据库测试需要README中的MariaDB与登录。
    /// </summary>
    public class GlobalSettingsTests
    {
        /// <summary>
        /// A random name under the temp folder gives each test its own empty directory, so settings
        /// left by another test are not picked up.
        /// </summary>
        private static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// All four login fields are set before saving, because the saved file takes its values
        /// from these static fields.
        /// </summary>
        private static void SaveLogin(string server, string uid, string pwd, bool sspi)
        {
            GlobalSettings.strServer = server;
            GlobalSettings.strUid = uid;
            GlobalSettings.strPwd = pwd;
            GlobalSettings.bUseWindowsAccount = sspi;
            GlobalSettings.SaveDBSettings();
        }

        [Fact]
        public void InitGlobalSettingsReadsTheLoginSavedOnAnEarlierRun()
        {
            string home = NewFolder();
            Environment.SetEnvironmentVariable("HOME", home);
            // With XDG_CONFIG_HOME cleared the config folder falls back to HOME/.config, as the
            // next assertion expects.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            GlobalSettings.InitGlobalSettings();
            Assert.Equal(Path.Combine(home, ".config"), GlobalSettings.ConfigPath);
            SaveLogin("db", "u", "p", false);
            // Blanking the login and both connection strings means the values seen after the
            // second InitGlobalSettings can only have come from the file.
            GlobalSettings.strServer = GlobalSettings.strUid = GlobalSettings.strPwd = string.Empty;
            GlobalSettings.strSysConnection = GlobalSettings.strMasterConnection = string.Empty;

            GlobalSettings.InitGlobalSettings();

            Assert.Equal("db", GlobalSettings.strServer);
            Assert.Equal("u", GlobalSettings.strUid);
            Assert.Equal("p", GlobalSettings.strPwd);
            // Connection strings are built as server, uid, pwd, then database, with Assets for the
            // system string and master for the other; for example db, u and p give
            // server=db;uid=u;pwd=p;database=Assets.
            Assert.Equal("server=db;uid=u;pwd=p;database=Assets", GlobalSettings.strSysConnection);
            Assert.Equal("server=db;uid=u;pwd=p;database=master", GlobalSettings.strMasterConnection);
            string file = Path.Combine(home, ".config", "AssetManageConfig.xml");
            // The saved file must not carry the password as a plain Password attribute.
            Assert.DoesNotContain("Password=\"p\"", File.ReadAllText(file));

            // 旧的明文密码文件照样读取。
            File.WriteAllText(file, "<Configuration><ConnectionString Server=\"db\" UserId=\"u\" Password=\"old\" /></Configuration>");
            GlobalSettings.InitGlobalSettings();
            Assert.Equal("old", GlobalSettings.strPwd);
        }

        [Fact]
        public void WindowsLoginBuildsSspiConnectionStrings()
        {
            // Setting ConfigPath directly skips InitGlobalSettings, so only ReadDBSettings fills
            // the fields here.
            GlobalSettings.ConfigPath = NewFolder();
            SaveLogin("db", "u", "p", true);
            // Resetting the flag after saving shows that ReadDBSettings restores it from the file.
            GlobalSettings.bUseWindowsAccount = false;

            Assert.True(GlobalSettings.ReadDBSettings());

            Assert.True(GlobalSettings.bUseWindowsAccount);
            // With the Windows flag on, uid and pwd are left out and Integrated Security=SSPI
            // takes their place.
            Assert.Equal("server=db; Integrated Security=SSPI;database=Assets", GlobalSettings.strSysConnection);
            Assert.Equal("server=db; Integrated Security=SSPI;database=master", GlobalSettings.strMasterConnection);
        }

        [Fact]
        public void ReadDBSettingsIsFalseWithoutAFile()
        {
            GlobalSettings.ConfigPath = NewFolder();
            // An empty folder holds no settings file, and ReadDBSettings reports this by returning
            // false instead of throwing.
            Assert.False(GlobalSettings.ReadDBSettings());
        }

        [Fact]
        public void GetCategoriesReadsTheCategoriesTable()
        {
            GlobalSettings.ConfigPath = NewFolder();
            SaveLogin("localhost", "assets", "assets", false);
            // The GUID suffix keeps the name unique, so Assert.Single matches only the row this
            // test inserted.
            string name = "category " + Guid.NewGuid();
            using (MySqlConnection conn = new MySqlConnection(GlobalSettings.strSysConnection))
            using (MySqlCommand cmd = new MySqlCommand("INSERT INTO Categories (CategoryName) VALUES (@name)", conn))
            {
                cmd.Parameters.AddWithValue("@name", name);
                conn.Open();
                cmd.ExecuteNonQuery();
                // The finally block deletes the row whether or not the assertion passes, leaving
                // the table as it was.
                try
                {
                    DataTable dt = GlobalSettings.getCategories();
                    Assert.Single(dt.Select("CategoryName = '" + name + "'"));
                }
                finally
                {
                    cmd.CommandText = "DELETE FROM Categories WHERE CategoryName = @name";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void LabelParamSavedIsReadBack()
        {
            string folder = NewFolder();
            // The template from the test output folder is copied so that saving changes only the
            // private copy.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LabelParam.xml"), Path.Combine(folder, "LabelParam.xml"));
            GlobalSettings.AppPath = folder;
            // Reading first loads the file's values; after saving, every field is zeroed or
            // emptied so the second read must restore them.
            GlobalSettings.ReadLabelParam();
            GlobalSettings.LabelNameX = 11;
            GlobalSettings.LabelNameY = 12;
            GlobalSettings.LabelNameFontName = "Arial";
            GlobalSettings.LabelNameFontSize = 13;
            GlobalSettings.LabelNameFontBold = "True";
            GlobalSettings.LabelBarX = 14;
            GlobalSettings.LabelBarY = 15;
            GlobalSettings.LabelBarDensity = 16;
            GlobalSettings.LabelBarHeight = 17;
            GlobalSettings.SaveLabelParam();
            GlobalSettings.LabelNameX = GlobalSettings.LabelNameY = GlobalSettings.LabelNameFontSize = 0;
            GlobalSettings.LabelBarX = GlobalSettings.LabelBarY = GlobalSettings.LabelBarDensity = GlobalSettings.LabelBarHeight = 0;
            GlobalSettings.LabelNameFontName = GlobalSettings.LabelNameFontBold = string.Empty;

            GlobalSettings.ReadLabelParam();

            // Values are compared as boxed objects, so types must match too: ints for positions
            // and sizes, strings for the font name and the bold flag.
            Assert.Equal(new object[] { 11, 12, "Arial", 13, "True", 14, 15, 16, 17 }, new object[] {
                GlobalSettings.LabelNameX, GlobalSettings.LabelNameY, GlobalSettings.LabelNameFontName,
                GlobalSettings.LabelNameFontSize, GlobalSettings.LabelNameFontBold, GlobalSettings.LabelBarX,
                GlobalSettings.LabelBarY, GlobalSettings.LabelBarDensity, GlobalSettings.LabelBarHeight });
        }

        [Fact]
        public void ReadLabelParamThrowsWithoutTheFile()
        {
            GlobalSettings.AppPath = NewFolder();
            // Assert.Throws requires the exact type Exception, so a subclass would fail this test.
            Exception ex = Assert.Throws<Exception>(() => GlobalSettings.ReadLabelParam());
            Assert.Equal("找不到标签打印参数配置文件。", ex.Message);
        }

        [Fact]
        public void UserRolesAndDepartComeFromTheFirstRow()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("roles");
            dt.Columns.Add("Depart");
            // An empty table and a null table both give error from the lookups.
            Assert.Equal("error", GlobalSettings.Verification(dt));
            Assert.Equal("error", GlobalSettings.getdepart(dt));
            Assert.Equal("error", GlobalSettings.Verification(null));
            dt.Rows.Add("admin", "IT");
            dt.Rows.Add("user", "HR");
            // Only the first row counts, so admin and IT are returned, not the second row's
            // values.
            Assert.Equal("admin", GlobalSettings.Verification(dt));
            Assert.Equal("IT", GlobalSettings.getdepart(dt));
        }

        [Fact]
        public void MoneyTextLeavesZeroBlankOnlyInFormatZeroDec()
        {
            // FormatDecToMoney matches decimal.ToString and gives 0 for zero, while FormatZeroDec
            // returns empty text for zero, even for 0.00m, whose own ToString is 0.00.
            Assert.Equal(12.5m.ToString(), GlobalSettings.FormatDecToMoney(12.5m));
            Assert.Equal("0", GlobalSettings.FormatDecToMoney(0m));
            Assert.Equal(12.5m.ToString(), GlobalSettings.FormatZeroDec(12.5m));
            Assert.Equal(string.Empty, GlobalSettings.FormatZeroDec(0.00m));
        }

        [Fact]
        public void ConvertValueToStringMakesDBNullAndNullEmpty()
        {
            Assert.Equal(string.Empty, GlobalSettings.ConvertValueToString(DBNull.Value));
            Assert.Equal(string.Empty, GlobalSettings.ConvertValueToString(null));
            Assert.Equal("5", GlobalSettings.ConvertValueToString(5));
        }

        [Fact]
        public void RemoveSpecSymbDropsDoubleAndTurnsSingleQuotes()
        {
            // Double quotes are dropped and each straight single quote becomes ’, and the object
            // overload gives the same result.
            Assert.Equal("a’b c", GlobalSettings.RemoveSpecSymb("a'b \"c\""));
            Assert.Equal("a’b c", GlobalSettings.RemoveSpecSymb((object)"a'b \"c\""));
        }

        [Fact]
        public void ConvertDateReadsYyyyMMddAndRejectsShortText()
        {
            // Text is read as yyyyMMdd, so 20240309 is 9 March 2024, while a six-character string
            // throws ArgumentOutOfRangeException rather than a format error.
            Assert.Equal(new DateTime(2024, 3, 9), GlobalSettings.ConvertDate("20240309"));
            Assert.Throws<ArgumentOutOfRangeException>(() => GlobalSettings.ConvertDate("202403"));
        }
    }
}
