/*
 * Fetches images by URL and hands each one to a callback as a Texture2D. It tries three sources in
 * order: an in-memory table, a file on disk, then a WWW download. Each request is keyed by the
 * cache directory plus the MD5 of the URL, so a URL always maps to the same file and table entry.
 * A request that arrives while its key is loading has its callback merged into the pending
 * delegate, so one load serves all of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace garmeLin
{
    public class CacheImage : MonoSingleton<CacheImage>
    {
        /// <summary>
        /// Filled only when isCache is true and emptied by ClearCache.
        /// </summary>
        private Dictionary<string, Texture2D> CacheDic = new Dictionary<string, Texture2D>();

        // 正在下载的图片
        private Dictionary<string, Action<Texture2D>> CurrentDowningDic = new Dictionary<string, Action<Texture2D>>();

        public CacheImage()
        {
            // Makes sure the directory exists before DownLoadFromNet writes files into it.
            IOExtension.CreateDirIfNotExists(AppConst.Cache_Image_Path);
        }

        /// <summary>
        /// Never reads or fills CacheDic, so each repeat call for a URL reads the file from disk
        /// into a new texture.
        /// </summary>
        public void DownLoadOnce(string url, Action<Texture2D> action)
        {
            StartCoroutine(IEDownLoadOnce(url, action));
        }

        public void DownLoadSaveMemory(string url, Action<Texture2D> action)
        {
            string mFilePath = AppConst.Cache_Image_Path + IOExtension.CreateMD5(url);
            if (CacheDic.ContainsKey(mFilePath))
            {
                // Unity's null check is also true for a destroyed texture, so a stale entry is
                // removed and the request starts again through the coroutine version.
                if (CacheDic[mFilePath] != null)
                {
                    action(CacheDic[mFilePath]);
                }
                else
                {
                    CacheDic.Remove(mFilePath);
                    StartCoroutine(IEDownLoadSaveMemory(url, action));
                }
            }
            else if (CurrentDowningDic.ContainsKey(mFilePath))
            {
                // Example: if A starts a download and B asks for the same URL before it ends, B is
                // added here and both get the same texture when it arrives.
                CurrentDowningDic[mFilePath] += action;
            }
            else if (File.Exists(mFilePath))
            {
                DownLoadFromLocal(mFilePath, action, true);
            }
            else
            {
                StartCoroutine(DownLoadFromNet(url, mFilePath, action, true));
            }
        }

        public void AsynDownLoadSaveMemory(string url, Action<Texture2D> action)
        {
            StartCoroutine(IEDownLoadSaveMemory(url, action));
        }

        public IEnumerator IEDownLoadOnce(string url, Action<Texture2D> action)
        {
            string mFilePath = AppConst.Cache_Image_Path + IOExtension.CreateMD5(url);
            if (CurrentDowningDic.ContainsKey(mFilePath))
            {
                CurrentDowningDic[mFilePath] += action;
            }
            else if (File.Exists(mFilePath))
            {
                DownLoadFromLocal(mFilePath, action);
            }
            else
            {
                // Waits for the download coroutine, so a caller yielding on this resumes only
                // after the download ends.
                yield return StartCoroutine(DownLoadFromNet(url, mFilePath, action));
            }
        }

        public IEnumerator IEDownLoadSaveMemory(string url, Action<Texture2D> action)
        {
            string mFilePath = AppConst.Cache_Image_Path + IOExtension.CreateMD5(url);
            if (CacheDic.ContainsKey(mFilePath))
            {
                if (CacheDic[mFilePath] != null)
                {
                    action(CacheDic[mFilePath]);
                }
                else 
                {
                    CacheDic.Remove(mFilePath);
                    StartCoroutine(IEDownLoadSaveMemory(url, action));
                }
            }
            else if (CurrentDowningDic.ContainsKey(mFilePath))
            {
                CurrentDowningDic[mFilePath] += action;
            }
            else if (File.Exists(mFilePath))
            {
                DownLoadFromLocal(mFilePath, action, true);
            }
            else
            {
                yield return StartCoroutine(DownLoadFromNet(url, mFilePath, action, true));
            }
        }

        private IEnumerator DownLoadFromNet(string url, string saveFile, Action<Texture2D> action, bool isCache = false)
        {
            WWW www = new WWW(url);
            // Registered before the yield, so requests made during the download find the key and
            // attach to it instead of starting a second download.
            CurrentDowningDic.Add(saveFile, action);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // Invokes every combined callback; the file is written only on success.
                CurrentDowningDic[saveFile](www.texture);
                File.WriteAllBytes(saveFile, www.bytes);
                CurrentDowningDic.Remove(saveFile);
                if (isCache)
                {
                    CacheDic.Add(saveFile, www.texture);
                }
            }
            else
            {
                // On error the waiting callbacks are dropped without being called, and no file or
                // memory entry is made, so a later request tries the network again.
                CurrentDowningDic.Remove(saveFile);
                Log.ICatching("图片下载错误URl：" + url, 0);
                Log.ICatching(www.error, 0);
            }
            www.Dispose();
        }

        private void DownLoadFromLocal(string filePath, Action<Texture2D> action, bool isCache = false)
        {
            try
            {
                CurrentDowningDic.Add(filePath, action);
                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                fileStream.Seek(0, SeekOrigin.Begin);
                byte[] bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, (int)fileStream.Length);
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
                // LoadImage replaces the 1x1 placeholder size with the decoded image's own size.
                Texture2D texture = new Texture2D(1, 1);
                texture.LoadImage(bytes);
                CurrentDowningDic[filePath](texture);
                if (isCache)
                {
                    CacheDic.Add(filePath, texture);
                }
                CurrentDowningDic.Remove(filePath);
            }
            catch (Exception e)
            {
                // The entry is dropped, so the next request for this file loads it again.
                CurrentDowningDic.Remove(filePath);
                Log.IColor("下载图片出错：" + e.Message, 0);
            }
        }

        public void ClearCache()
        {
            CacheDic.Clear();
            // Once the table lets go of its textures, Unity can free those that nothing else
            // references.
            Resources.UnloadUnusedAssets();
        }
    }
}
