/*
 * Gives UnityEvents public methods that hide or show the UIManager singleton's root group.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using garmeLin;

public class ABCommon : MonoBehaviour
{
    public void HideAllUI()
    {
        MonoSingleton<UIManager>.Instance.HideRootGroup();
    }
    public void ShowAllUI()
    {
        MonoSingleton<UIManager>.Instance.ShowRootGroup();
    }
}
