/*
 * Reads every row of the Categories table into a DataTable named Categories, using the Assets
 * connection string held in GlobalSettings.
 */
using System.Data;
using MySqlConnector;
using Nodes.Asset.Client;

namespace Nodes.Asset.Dal
{
    /// <summary>
    /// 资产类别；SQL Server在此由MariaDB代替(见README)。
    /// </summary>
    public class Categories
    {
        /// <summary>
        /// 取得Assets库中全部资产类别
        /// </summary>
        public DataTable GetCategories()
        {
            DataTable dt = new DataTable("Categories");
            // Fill opens and closes the connection itself, and the using block disposes the
            // adapter even if the query throws.
            using (MySqlDataAdapter da = new MySqlDataAdapter("SELECT * FROM Categories", GlobalSettings.strSysConnection))
            {
                da.Fill(dt);
            }
            return dt;
        }
    }
}
