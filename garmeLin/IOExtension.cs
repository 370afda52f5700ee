using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace garmeLin
{
    /// <summary>
    /// 文件与目录操作
    /// </summary>
    public static class IOExtension
    {
        public static void CreateDirIfNotExists(string dirFullPath)
        {
            if (!Directory.Exists(dirFullPath))
            {
                Directory.CreateDirectory(dirFullPath);
            }
        }

        /// <summary>
        /// Deletes everything inside the folder; the folder itself stays.
        /// </summary>
        public static void EmptyDirIfExists(string dirFullPath)
        {
            if (Directory.Exists(dirFullPath))
            {
                foreach (string file in Directory.GetFiles(dirFullPath))
                {
                    File.Delete(file);
                }
                foreach (string dir in Directory.GetDirectories(dirFullPath))
                {
                    // Subfolders are deleted recursively; without true, a non-empty one would
                    // throw.
                    Directory.Delete(dir, true);
                }
            }
        }

        public static void DeleteFileIfExists(string fileFullPath)
        {
            if (File.Exists(fileFullPath))
            {
                File.Delete(fileFullPath);
            }
        }

        /// <summary>
        /// 字符串的MD5（小写十六进制），用作缓存图片的文件名
        /// </summary>
        public static string CreateMD5(string input)
        {
            // The 16 bytes of MD5 become 32 hex characters; ToHexString writes upper case, so the
            // result is lowered.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        /// <summary>
        /// 本地文件供WWW读取的地址
        /// </summary>
        public static string WWWProtocol(string path)
        {
            return "file://" + path;
        }
    }
}
