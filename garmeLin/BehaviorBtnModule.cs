/*
 * Makes a button perform one configured action; only the Close type is wired here, and it closes
 * the panel named by mUIRoot through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    [RequireComponent(typeof(Button))]
    public class BehaviorBtnModule : MonoBehaviour
    {
        public string mOpenUrlPath;
        public Texture mTexture;
        public AudioClip mAudioClip;
        public BehaviorModuleType mModuleType = BehaviorModuleType.OpenUrl;
        public Transform mUIRoot;
        private Button thisBtn;

        private void Awake()
        {
            thisBtn = GetComponent<Button>();


            // mModuleType is read once in Awake, so changing it later does not rewire the button;
            // the other types add no listener here.
            switch (mModuleType)
            {
                case BehaviorModuleType.ShowImage:
                    break;
                case BehaviorModuleType.PlayAudioClip:
                    break;
                case BehaviorModuleType.PlayVideo:
                    break;
                case BehaviorModuleType.OpenUrl:
                    break;
                case BehaviorModuleType.Close:
                    thisBtn.onClick.AddListener(ClosePanelBtnEvent);
                    break;
                default:
                    break;
            }
        }

        private void Start()
        {

        }

        private void ClosePanelBtnEvent()
        {
            // mUIRoot must be assigned, since its GameObject name is the key passed to UIManager.
            MonoSingleton<UIManager>.Instance.CloseNotInheritUIPanel(mUIRoot.name);
        }
    }
}
