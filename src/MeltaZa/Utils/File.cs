/*
 * Reads a whole file into a string, or replaces a file's contents with a string, using the
 * platform's default encoding in both directions.
 */
using System.Text;
using System.IO;

namespace MeltaZa.Utils
{
    public class File
    {
        #region 读取文件内容为字符串
        /// <summary>
        /// 读取文件内容为字符串
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>文件的内容字符串</returns>
        public static string Read(string path)
        {
            // Decodes with the same default encoding that Write uses to encode.
            StreamReader streamReader = new StreamReader(path, Encoding.Default);
            string contents = streamReader.ReadToEnd();
            streamReader.Close();
            return contents;
        }
        #endregion

        #region 把字符串写入文件
        /// <summary>
        /// 把字符串写入文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="text">待写入的字符串</param>
        public static void Write(string path, string text)
        {
            // The false append flag truncates an existing file, so earlier contents are replaced,
            // not extended.
            StreamWriter streamWriter = new StreamWriter(path, false, Encoding.Default);
            streamWriter.Write(text);
            streamWriter.Close();
        }
        #endregion
    }
}
