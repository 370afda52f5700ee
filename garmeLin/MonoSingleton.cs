/*
 * Gives each subclass T one lazily created instance. Instance reuses the cached object, otherwise
 * the first one found in the scene, otherwise a new GameObject named after T, and marks it to
 * survive scene loads.
 */
using UnityEngine;

namespace garmeLin
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>   // 泛型MonoSingleton抽象类
    {
        /// <summary>
        /// Because the field is static inside a generic type, each closed type has its own, so
        /// AppManager and UIManager cache separate instances.
        /// </summary>
        protected static T mInstance;        // 保存该泛型实例

        protected MonoSingleton()       //这样基类就不能再被实例化了
        {
        }

        public static T Instance    // 外部访问get属性 实例化类
        {
            get
            {
                if (null == mInstance)      // 先判断内存中是否有该类实例
                {
                    mInstance = FindObjectOfType<T>();      // 即Unity中 该物体有无Script

                    if (null == mInstance)      // 如果没有
                    {
                        GameObject obj = new GameObject(typeof(T).Name);    // 即创建一个以该类型命名的物体，将该脚本挂上定义为单例
                        mInstance = obj.AddComponent<T>();
                    }

                    // Also applied to an object found in the scene, which then outlives that
                    // scene.
                    DontDestroyOnLoad(mInstance);   // 当场景改变时保证其不会消除
                }

                return mInstance;
            }
        }

        private void OnDestory()    // 将实例置空
        {
            mInstance = null;
        }
    }
}
