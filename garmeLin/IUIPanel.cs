/*
 * Panel contract: Init takes any number of object arguments, plus Show, Hide and Close.
 */
using UnityEngine;

namespace garmeLin
{
    public interface IUIPanel
    {
        void Init(params object[] uiData); 
        void Show();
        void Hide();
        void Close();
    }
}
