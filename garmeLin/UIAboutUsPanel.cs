/*
 * About page whose only wiring is a return button that closes the panel through CloseSelf.
 */
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    public class UIAboutUsPanel : UIPanel
    {
        [SerializeField]
        private Button ReturnBtn;

        protected override void RegisterUIEvent()
        {
            base.RegisterUIEvent();

            ReturnBtn.onClick.AddListener(CloseSelf);

        }

    }
}
