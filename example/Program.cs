/*
 * Loads the stored settings and, when given exactly three arguments, takes them as server, user
 * and password and saves them before anything connects. It then prints the Assets connection
 * string, each category row as tab-separated values, and the label layout values.
 */
using System;
using System.Data;

namespace Nodes.Asset.Client.Example
{
    /// <summary>
    /// 客户端启动时的用法：读取配置，给出服务器、用户与密码时保存数据库登录，列出资产类别与标签参数。
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            GlobalSettings.InitGlobalSettings();
            // Any other number of arguments keeps the login read by InitGlobalSettings, and
            // nothing is saved.
            if (args.Length == 3)
            {
                GlobalSettings.strServer = args[0];
                GlobalSettings.strUid = args[1];
                GlobalSettings.strPwd = args[2];
                GlobalSettings.SaveDBSettings();
            }
            Console.WriteLine(GlobalSettings.strSysConnection);
            foreach (DataRow row in GlobalSettings.getCategories().Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
            // Label values must be read before printing, and the tests show this throws when
            // LabelParam.xml is missing from AppPath.
            GlobalSettings.ReadLabelParam();
            Console.WriteLine("AssetName: X={0} Y={1} FontName={2} FontSize={3} Bold={4}", GlobalSettings.LabelNameX,
                GlobalSettings.LabelNameY, GlobalSettings.LabelNameFontName, GlobalSettings.LabelNameFontSize, GlobalSettings.LabelNameFontBold);
            Console.WriteLine("Barcode: X={0} Y={1} Density={2} Height={3}", GlobalSettings.LabelBarX,
                GlobalSettings.LabelBarY, GlobalSettings.LabelBarDensity, GlobalSettings.LabelBarHeight);
        }
    }
}
