using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace garmeLin
{
    /// <summary>
    /// 监听输入框点击
    /// </summary>
    public class MonitorInputEvent : MonoBehaviour, IPointerClickHandler
    {
        public event Action PointerClickEvent;

        public void OnPointerClick(PointerEventData eventData)
        {
            // With no subscribers the event is null, so it is checked before raising.
            if (PointerClickEvent != null)
            {
                PointerClickEvent();
            }
        }
    }
}
