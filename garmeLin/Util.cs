using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace garmeLin
{
    public static class Util
    {
        /// <summary>
        /// PlayerPrefs key under which the collection is stored as JSON.
        /// </summary>
        private const string PlayerKeysCollection = "PlayerKeysCollection";

        /// <summary>
        /// 获取本地收藏，没有时返回空列表
        /// </summary>
        public static SaveCollectionJson GetCollectionData()
        {
            string json = PlayerPrefs.GetString(PlayerKeysCollection);
            // PlayerPrefs gives an empty string for a missing key, so parsing is skipped and a new
            // collection is made.
            SaveCollectionJson collection = string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<SaveCollectionJson>(json);
            if (collection == null)
            {
                collection = new SaveCollectionJson();
            }
            // Callers never get null data, even from stored JSON without it.
            if (collection.data == null)
            {
                collection.data = new List<ProjectId>();
            }
            return collection;
        }

        public static void SaveCollectionData(SaveCollectionJson collection)
        {
            PlayerPrefs.SetString(PlayerKeysCollection, collection.ToJson());
        }

        /// <summary>
        /// "#RRGGBBAA" 转颜色
        /// </summary>
        public static Color GetColorHtmlStr(string htmlStr)
        {
            Color color;
            ColorUtility.TryParseHtmlString(htmlStr, out color);
            return color;
        }

        /// <summary>
        /// 文件MD5，与服务器DatabaseMD5同为小写十六进制
        /// </summary>
        public static string GetFileMD5(string filePath)
        {
            // Reads the whole file into memory. The result is always 32 lowercase hex characters.
            return Convert.ToHexString(MD5.HashData(File.ReadAllBytes(filePath))).ToLowerInvariant();
        }
    }
}
