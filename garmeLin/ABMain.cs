using UnityEngine;
using UnityEngine.Events;

namespace garmeLin
{
    /// <summary>
    /// 作为打开AB 包的入口 
    /// </summary>
    public class ABMain : MonoBehaviour
    {
        [HideInInspector]
        public AssetBundle MainBundle;
        [HideInInspector]
        public string VideoPath;
        /// <summary>
        /// //初始时需要打开的界面 
        /// </summary>
        public GameObject InitOpenObj;
        /// <summary>
        /// 在父对象变换的情况下 相对父对象的位置 必须是 123.sence
        /// </summary>
        [SerializeField]
        public Vector3 Vec3StartExPos;
        /// <summary>
        /// 在父对象变换的情况下 相对父对象的旋转 必须是 123.sence
        /// </summary>
        [SerializeField]
        public Vector3 Vec3StartExRot;  

        /// <summary>
        /// Stores the bundle and video folder, which AwakeVideoPlay reads from a parent ABMain. It
        /// then activates InitOpenObj if one is set.
        /// </summary>
        public void Init(AssetBundle _MainBundle, string _VideoPath)
        {
            MainBundle = _MainBundle;
            VideoPath = _VideoPath;
            if (InitOpenObj != null)
            {
                InitOpenObj.gameObject.SetActive(true);
            }
        }
    }
}
