using System;
using UnityEngine;

namespace garmeLin
{
    /// <summary>
    /// 服务器地址与本地缓存路径
    /// </summary>
    public static class AppConst
    {
        /// <summary>
        /// The content server's address comes from the GARMELIN_SERVER setting, read on every use;
        /// without it every request fails as if the server were down.
        /// </summary>
        public static string Server_Address
        {
            get
            {
                return (Environment.GetEnvironmentVariable("GARMELIN_SERVER") ?? string.Empty).TrimEnd('/');
            }
        }

        public static string Post_ProjectList { get { return Server_Address + "/api/projectList"; } }      // 项目列表
        public static string Post_BannerInfo { get { return Server_Address + "/api/bannerInfo"; } }        // 广告列表
        public static string Post_ComVersion { get { return Server_Address + "/api/comVersion"; } }        // 版本与识别库信息
        public static string Post_SendSuggest { get { return Server_Address + "/api/sendSuggest"; } }      // 意见反馈
        public static string Download_Address { get { return Server_Address + "/files/"; } }              // 图片与资源包
        public static string Download_Zip_Address { get { return Server_Address + "/databases/"; } }      // 识别库压缩包

        public static string Cache_AB_Path { get { return Application.persistentDataPath + "/Cache/AB/"; } }
        public static string Cache_Video_Path { get { return Application.persistentDataPath + "/Cache/Video/"; } }
        public static string Cache_Image_Path { get { return Application.persistentDataPath + "/Cache/Image/"; } }
        public static string Tem_Image_Path { get { return Application.persistentDataPath + "/Temp/"; } }
        public static string Tem_ScreenShoot_Path { get { return Tem_Image_Path + "ScreenShoot.jpg"; } }
        public static string Atlas_CacheZIP_Path { get { return Application.persistentDataPath + "/Atlas/Zip/"; } }
        public static string Atlas_DataPath { get { return Application.persistentDataPath + "/Atlas/Data/"; } }
        public static string Database_Txt_Path { get { return Application.persistentDataPath + "/Atlas/DatabaseMD5.txt"; } }
    }
}
