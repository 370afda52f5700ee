/*
 * Extension methods that request an image by URL from the CacheImage singleton. When the download
 * callback delivers a Texture2D, they apply it to a UI Image as a new sprite or to a RawImage as
 * its texture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    public static class ImageExtension
    {
        public static void LoadCache(this Image Img, string url)
        {
            MonoSingleton<CacheImage>.Instance.DownLoadOnce(url, (tex) =>
            {
                // Wraps the whole texture in a sprite with a centred pivot. A new sprite is
                // created on every callback.
                Img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            });
        }

        public static void LoadCache(this RawImage Img, string url)
        {
            MonoSingleton<CacheImage>.Instance.DownLoadOnce(url, (tex) =>
            {
                Img.texture = tex;
            });
        }

        /// <summary>
        /// 先查是否有缓存，有则会从缓存加载，没有则不缓存，从web下载图片
        /// </summary>
        /// <param name="img"></param>
        /// <param name="url"></param>
        public static void LoadCacheSaveMemory(this RawImage Img, string url,Action<Texture2D> action = null)
        {
            MonoSingleton<CacheImage>.Instance.DownLoadSaveMemory(url, (tex) =>
            {
                // Any exception from assigning the texture or from the caller's action is caught
                // and discarded. If the assignment throws, the action is not run.
                try
                {
                    Img.texture = tex;
                    action?.Invoke(tex);
                }
                catch (Exception)
                {

                }
            });
        }

        public static void LoadCacheSaveMemory(this Image Img, string url)
        {
            // Unlike the RawImage overload, this one requests through DownLoadOnce and builds the
            // sprite the same way LoadCache does.
            MonoSingleton<CacheImage>.Instance.DownLoadOnce(url, (tex) =>
            {
                Img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            });
        }
    }
}
