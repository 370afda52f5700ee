/*
 * In Awake, adds a handler to the sibling ABButton's OnClickEvent that opens Url; nothing is added
 * when Url is null or empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace garmeLin
{
    [RequireComponent(typeof(ABButton))]
    public class ABOpenUrl : MonoBehaviour
    {
        public string Url;
        void Awake()
        {
            if (!string.IsNullOrEmpty(Url))
            {
                GetComponent<ABButton>().OnClickEvent += ()=> { Application.OpenURL(Url);  };
            }
        }
    }
}
