/*
 * Brings the AR recognition databases up to date. It asks the server for the minimum app version
 * and an MD5 list of database zips; an app that is too old gets a tip and a download page opened
 * after one second. Otherwise it queues each zip that is new or whose MD5 changed, and the queued
 * zips download one after another through WWW coroutines into the zip cache, updating the progress
 * bar and counter each frame. When the queue is empty, every listed zip is unpacked into the data
 * folder unless its .xml and .dat already exist. Each database's base name is added to
 * ARManager.TotalXmlName, and isInitDatabase is set once the panel closes itself.
 */
using garmeLin;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    public class UIDownloadDatabase : UIPanel
    {
        /// <summary>
        /// Progress callback taking a fraction from 0 to 1.
        /// </summary>
        public delegate void CallBack(float progress);

        //提示text
        [SerializeField]
        private Text TipText;

        [SerializeField]
        private Text UpdateCountText;
        [SerializeField]
        private Text ProgressText;
        [SerializeField]
        private Slider ProgressSlider;
        [SerializeField]
        private GameObject TopPanel;

        /// <summary>
        /// One queued download. Name, Md5 and Size come from the server list, while WWWDownLoad
        /// fills Url and FilePath from Name just before fetching.
        /// </summary>
        public struct UpdateDataInfo
        {
            public string Url;
            public string Name;
            public string FilePath;
            public string Md5;
            public long Size;
            public CallBack CallBack;
        }

        private Thread thread;
        private bool start = false;
        private bool isRun = false;

        private DatabaseMD5 ServerMd5Info;
        /// <summary>
        /// Downloads still to start; WWWDownload fills it and CheckIsNeedDownLoad drains it.
        /// </summary>
        private Queue<UpdateDataInfo> upContent = new Queue<UpdateDataInfo>();
        private float progress;
        /// <summary>
        /// Number of downloads started so far and the queue size when downloading began, shown
        /// together as the counter text.
        /// </summary>
        private int curDownloadIndex;
        private int MaxCount;

        protected override void OnInit(params object[] uiData)
        {
            base.OnInit(uiData);

            // The progress area stays hidden unless WWWDownload finds something to download.
            TopPanel.gameObject.SetActive(false);

            // Both folders must exist before zips are written into the cache and unpacked into the
            // data path.
            IOExtension.CreateDirIfNotExists(AppConst.Atlas_CacheZIP_Path);
            IOExtension.CreateDirIfNotExists(AppConst.Atlas_DataPath);
            TipText.text = "正在加载识别图";
            // Versions are compared part by part as integers, up to the first part that differs,
            // so "1.0" is newer than "0.12.0". A missing part, or one that fails to parse, counts as 0.
            HttpHelper.GetRequest<CompareVersionsJson>(AppConst.Post_ComVersion, (CompareVersionsJson json) =>
            {
                int webVersion = 0;
                int curVersion = 0;
                string[] webParts = json.data.limitVersion.Split('.');
                string[] curParts = Application.version.Split('.');
                // Example: limit 1.2.0 against app 1.10 compares 1 with 1, then 2 with 10 and
                // stops there, so the app is not too old.
                for (int i = 0; webVersion == curVersion && i < Math.Max(webParts.Length, curParts.Length); i++)
                {
                    webVersion = curVersion = 0;
                    if (i < webParts.Length) int.TryParse(webParts[i], out webVersion);
                    if (i < curParts.Length) int.TryParse(curParts[i], out curVersion);
                }
                if (curVersion < webVersion)
                {
                    MonoSingleton<UIManager>.Instance.ShowTips("当前版本过低，请更新最新版本", -1f);
                    // OpenDownloadUrl is invoked by name after one second while the tip stays up;
                    // the database check does not run in this case.
                    Invoke("OpenDownloadUrl",1);
                }
                else
                {
                    // Only an app that is new enough converts the response into the MD5 list and
                    // starts building the download queue.
                    ServerMd5Info = json.data.GetJsonClass();
                    StartCoroutine(WWWDownload());
                }

            }, () =>
            {
                // On a failed request the panel closes without unpacking, so
                // ARManager.isInitDatabase is not set on this path.
                MonoSingleton<UIManager>.Instance.ShowTips("图集获取失败，请检查配置", 1.5f);
                CloseSelf();
            });
        }

        private void OpenDownloadUrl()
        {
            Application.OpenURL("https://www.pgyer.com/APP_ID");
        }

        private void DownLoadEnd()
        {
            Log.IColorB("DownLoadEnd ",Color.yellow);
            CompressZip();
        }
        /// <summary>
        /// Last step of the chain: logs every registered name, closes the panel, and only then
        /// flags the databases as ready.
        /// </summary>
        private void CompressEnd()
        {
            for (int i = 0; i < MonoSingleton<ARManager>.Instance.TotalXmlName.Count; i++)
            {
                Log.IColor(MonoSingleton<ARManager>.Instance.TotalXmlName[i], Color.red);
            }
            Log.IColorB("CompressEnd ",Color.yellow);
            CloseSelf();
            MonoSingleton<ARManager>.Instance.isInitDatabase = true;
        }

        /// <summary>
        /// 解压过程
        /// </summary>
        private void CompressZip()
        {
            TipText.text = "正在解压资源";
            // Works from the full server list rather than the downloaded subset, so databases that
            // needed no download are registered too.
            List<DatabaseInfo> list = ServerMd5Info.DatabaseInfos;
            foreach (var item in list)
            {
                try
                {
                    string xmlName = Path.GetFileNameWithoutExtension(item.DatabaseName);//XMl unity name
                    // Both the .xml and the .dat existing counts as already unpacked. Databases
                    // whose files were removed by DeleFileData, or never extracted, are unpacked
                    // again.
                    if (!FileIsCompress(xmlName))
                    {
                        string filePath = AppConst.Atlas_CacheZIP_Path + item.DatabaseName;//zip路径
                        string toPath = AppConst.Atlas_DataPath;//解压后存放路径
                        FileStream zipStream = File.OpenRead(filePath);//打开文件流
                        ICSharpCode.SharpZipLib.Zip.ZipEntry zipEnt = null;
                        using (ICSharpCode.SharpZipLib.Zip.ZipInputStream unzipStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(zipStream))
                        {
                            while ((zipEnt = unzipStream.GetNextEntry()) != null)
                            {
                                if (!string.IsNullOrEmpty(zipEnt.Name))
                                {
                                    var filePathName = Path.Combine(toPath, zipEnt.Name);//unity 解压后存放路径
                                    // Entries whose combined path resolves outside Atlas_DataPath,
                                    // such as names climbing out with "..", are logged and
                                    // skipped.
                                    if (!IsInsideFolder(toPath, filePathName))
                                    {
                                        Log.ICatching("zip entry outside target folder: " + zipEnt.Name);
                                        continue;
                                    }
                                    if (zipEnt.IsDirectory)
                                    {
                                        Directory.CreateDirectory(filePathName);
                                        continue;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            using (var streamWriter = File.Create(filePathName))
                                            {
                                                byte[] data = new byte[1024];
                                                while (true)
                                                {
                                                    int count = unzipStream.Read(data, 0, data.Length);
                                                    if (count > 0)
                                                    {
                                                        streamWriter.Write(data, 0, count);
                                                    }
                                                    else
                                                    {
                                                        // The name registered is the zip's base name, not
                                                        // the entry's. It is added once for each finished
                                                        // entry whose path contains .xml, so a zip with no
                                                        // such entry is unpacked but not registered.
                                                        if (filePathName.Contains(".xml"))
                                                        {
                                                            MonoSingleton<ARManager>.Instance.TotalXmlName.Add(xmlName);
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            Log.ICatching(e.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.IColorB("解压过了，直接用本地文件：" + xmlName);
                        MonoSingleton<ARManager>.Instance.TotalXmlName.Add(xmlName);
                    }
                }
                catch (Exception e)
                {
                    // Any failure for one database, such as its zip not being in the cache, is
                    // logged and the loop moves on to the next.
                    Log.ICatching(e.Message);
                }
            }
            Log.ICatching("arXmlname count :" + MonoSingleton<ARManager>.Instance.TotalXmlName.Count);
            CompressEnd();
        }

        /// <summary>
        /// 获取当前下载的数据库信息
        /// </summary>
        private IEnumerator WWWDownload()
        {
            // When a saved MD5 list exists, it is relied on: only names missing from it or with a
            // different MD5 are queued, and zip files on disk are not rehashed.
            if (File.Exists(AppConst.Database_Txt_Path))
            {
                WWW loaclTxt = new WWW(IOExtension.WWWProtocol(AppConst.Database_Txt_Path));
                yield return loaclTxt;
                if (string.IsNullOrEmpty(loaclTxt.error))
                {
                    var localMd5 = JsonUtility.FromJson<DatabaseMD5>(loaclTxt.text);
                    Log.I(1);
                    var updata = ComparisonDatabaseMd5(ServerMd5Info, localMd5);
                    Log.I(updata.DatabaseInfos.Count);
                    foreach (DatabaseInfo item in updata.DatabaseInfos)
                    {
                        UpdateDataInfo info = new UpdateDataInfo
                        {
                            Name = item.DatabaseName,
                            Md5 = item.DatabaseMD5,
                            Size = item.FileSize
                        };
                        upContent.Enqueue(info);
                    }
                }
                else
                {
                    Log.ICatching("本地读取文件错误：" + loaclTxt.error);
                }
            }
            else
            {
                //先遍历服务器文件，取到压缩包的MD5信息，如果有的就校验MD5,加入下载对队列
                foreach (DatabaseInfo item in ServerMd5Info.DatabaseInfos)
                {

                    string path = AppConst.Atlas_CacheZIP_Path + item.DatabaseName;
                    if (File.Exists(path))
                    {
                        string md5 = Util.GetFileMD5(path);
                        if (md5 != item.DatabaseMD5)
                        {
                            // The old extracted files are deleted so CompressZip unpacks the new
                            // zip instead of keeping stale data.
                            DeleFileData(Path.GetFileNameWithoutExtension(item.DatabaseName));
                            var updateData = new UpdateDataInfo
                            {
                                Name = item.DatabaseName,
                                Md5 = item.DatabaseMD5,
                                Size = item.FileSize
                            };
                            upContent.Enqueue(updateData);
                        }
                    }
                    else
                    {
                        // A zip missing from the cache is always queued, with any extracted files
                        // for it removed first.
                        DeleFileData(Path.GetFileNameWithoutExtension(item.DatabaseName));
                        UpdateDataInfo info = new UpdateDataInfo
                        {
                            Name = item.DatabaseName,
                            Md5 = item.DatabaseMD5,
                            Size = item.FileSize
                        };
                        upContent.Enqueue(info);
                    }
                }
            }
            if (upContent.Count > 0)
            {
                TopPanel.gameObject.SetActive(true);
                // MaxCount is fixed here from the initial queue size and serves as the counter's
                // denominator.
                MaxCount = upContent.Count;
                TipText.text = "资源下载中";
                CheckIsNeedDownLoad();
            }
            else
            {
                TopPanel.gameObject.SetActive(false);
                Log.ICatching("无须更新，使用本地文件");
                DownLoadEnd();
            }
        }

        /// <summary>
        /// 下载进度信息
        /// </summary>
        private void ShowProgress(float progress)
        {
            ProgressText.text = progress.ToString("P0");
            ProgressSlider.value = progress;
        }

        /// <summary>
        /// Downloads run strictly one at a time: each one that ends calls this again, and an
        /// empty queue moves on to unpacking.
        /// </summary>
        private void CheckIsNeedDownLoad()
        {
            if (upContent.Count > 0)
            {
                // The counter is bumped before the download starts, so the third of five reads 3/5
                // while it runs.
                curDownloadIndex++;
                UpdateCountText.text = string.Format("已加载：{0}/{1}", curDownloadIndex, MaxCount);
                StartCoroutine(WWWDownLoad(upContent.Dequeue()));
            }
            else
            {
                DownLoadEnd();
            }
        }

        /// <summary>
        /// content is a struct passed by value, so the Url, FilePath and callback set here stay
        /// local to this download.
        /// </summary>
        private IEnumerator WWWDownLoad(UpdateDataInfo content)
        {
            content.Url = AppConst.Download_Zip_Address + content.Name;
            content.FilePath = AppConst.Atlas_CacheZIP_Path + content.Name;
            // Any older zip at the target is removed first; File.WriteAllBytes later writes the
            // whole response in one go.
            IOExtension.DeleteFileIfExists(content.FilePath);
            content.CallBack += ShowProgress;
            WWW www = new WWW(content.Url);
            // While the request runs, progress is pushed once per frame.
            while (!www.isDone)
            {
                content.CallBack(www.progress);
                yield return 0;
            }
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(content.FilePath, www.bytes);
                CheckIsNeedDownLoad();
            }
            else
            {
                // After an error the next download starts; the failed database is left out when
                // unpacking.
                Log.I("www is error :" + www.error);
                CheckIsNeedDownLoad();
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        private void DownLoad(object updateDataInfo)
        {
            UpdateDataInfo content = (UpdateDataInfo)updateDataInfo;
            HttpWebRequest request = WebRequest.Create(content.Url) as HttpWebRequest;
            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            try
            {
                CallBack progress = content.CallBack;//进度回调
                long totalSize = response.ContentLength;
                if (content.Size == totalSize)
                {
                    long startIndex = 0;
                    FileStream fs;
                    if (File.Exists(content.FilePath))//是否已经存在文件
                    {
                        fs = File.OpenWrite(content.FilePath);
                        startIndex = fs.Length;//取已经下载的长度
                        if (totalSize - startIndex <= 0)
                        {
                            fs.Close();
                            CheckeFile(content);
                            isRun = false;
                            request.Abort();
                            request = null;
                            return;
                        }
                        else
                        {
                            fs.Seek(startIndex, SeekOrigin.Current);//流偏移量到当前
                        }
                    }
                    else
                    {
                        fs = new FileStream(content.FilePath, FileMode.Create);
                    }
                    if (startIndex > 0)
                    {
                        request.AddRange((int)startIndex);//设置option 的Range
                    }
                    Stream stream = response.GetResponseStream();
                    byte[] buffer = new byte[1024];
                    //使用流读取内容到buffer中
                    //注意方法返回值代表读取的实际长度，并不是Buffer有多大，stream就会返回多大  
                    int length = stream.Read(buffer, 0, buffer.Length);
                    while (length > 0)
                    {
                        //将内容再写入本地文件中
                        //设置长度就是从buffer中读取的实际长度
                        fs.Write(buffer, 0, length);
                        //循环读取流
                        length = stream.Read(buffer, 0, buffer.Length);
                    }
                    Log.IColor(response.StatusCode);
                    stream.Close();
                    fs.Close();
                    CheckeFile(content);
                    request.Abort();
                    request = null;
                    isRun = false;
                }
                else
                {
                    isRun = false;
                    request.Abort();
                    request = null;
                    Log.IColor("服务器版本与生存md5 文件,长度不相符:" + content.Name, Color.blue);
                }
            }
            catch (Exception ex)
            {
                Log.IColor(ex.Message, Color.red);
                isRun = false;
                request.Abort();
                request = null;
            }
        }

        /// <summary>
        /// 校验md5
        /// </summary>
        private void CheckeFile(UpdateDataInfo content)
        {
            if (Util.GetFileMD5(content.FilePath) == content.Md5)
            {
                Log.IColor("Md5 相同:" + content.Name);
                if (upContent.Count < 1)
                {
                    Log.IColorB("更新 完成 !", Color.green);
                    if (File.Exists(AppConst.Database_Txt_Path))
                    {
                        File.Delete(AppConst.Database_Txt_Path);
                    }
                    File.WriteAllText(AppConst.Database_Txt_Path, ServerMd5Info.ToJson());
                }
            }
            else
            {
                Log.ICatching("有文件Md5 不匹配重新加入下载列表：" + content.Name);

                File.Delete(content.FilePath);
                upContent.Enqueue(content);
            }
        }

        /// <summary>
        /// 对比数据库md5 信息
        /// </summary>
        DatabaseMD5 ComparisonDatabaseMd5(DatabaseMD5 server, DatabaseMD5 local)
        {
            DatabaseMD5 updata = new DatabaseMD5();
            foreach (DatabaseInfo item in server.DatabaseInfos)
            {
                try
                {
                    int index = local.DatabaseInfos.FindIndex(x => x.DatabaseName == item.DatabaseName);
                    Log.I(index);
                    if (index >= 0)
                    {
                        if (!local.DatabaseInfos[index].DatabaseMD5.Equals(item.DatabaseMD5))
                        {
                            Log.IColor("MD5 不匹配：" + item.DatabaseName, Color.white);
                            DeleFileData(Path.GetFileNameWithoutExtension(item.DatabaseName));
                            updata.DatabaseInfos.Add(item);
                        }
                        else
                        {
                            Log.I(local.DatabaseInfos[index].DatabaseMD5);
                        }
                    }
                    else
                    {
                        updata.DatabaseInfos.Add(item);
                    }
                }
                catch (Exception e)
                {
                    Log.IColor(item.DatabaseName + "___" + e.Message);
                }
            }
            return updata;
        }

        /// <summary>
        /// 判断文件是否已经解压过
        /// </summary>
        private bool FileIsCompress(string fileName)
        {
            string xmlFile = AppConst.Atlas_DataPath + fileName + ".xml";
            string unityFile = AppConst.Atlas_DataPath + fileName + ".dat";
            return File.Exists(xmlFile) && File.Exists(unityFile);
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the candidate to start with the base
        /// folder plus a trailing separator. With base /data/atlas, the path /data/atlas2/a.xml
        /// fails despite the shared prefix, and ../a.xml resolving to /data/a.xml fails too. An
        /// empty base counts as the current directory, and the ordinal comparison means letter case
        /// must match.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Removes the extracted .xml and .dat for one database so FileIsCompress reports it as not
        /// unpacked.
        /// </summary>
        private void DeleFileData(string fileName)
        {
            string xmlFile = AppConst.Atlas_DataPath + fileName + ".xml";
            string unityFile = AppConst.Atlas_DataPath + fileName + ".dat";
            IOExtension.DeleteFileIfExists(xmlFile);
            IOExtension.DeleteFileIfExists(unityFile);
        }

        private void OnApplicationQuit()
        {
            if (thread != null)
            {
                if (thread.IsAlive)
                {
                    thread.Abort();
                    thread = null;
                }
            }
        }
    }
}
