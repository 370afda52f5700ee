using UnityEngine;

namespace garmeLin
{
    public class ARStartUp : MonoBehaviour    // AR场景入口
    {
        void Start()
        {
            MonoSingleton<ARManager>.Instance.Init();
        }
    }
}
