/*
 * Wraps Convert.ToString so any object, including null, yields a string.
 */
using System;

namespace Nodes.Common.Util
{
    public class Converts
    {
        /// <summary>
        /// 转换为字符串，null与DBNull为空字符串；
        /// </summary>
        public static string ToString(object obj)
        {
            return Convert.ToString(obj);
        }
    }
}
