/*
 * Declares an empty MonoBehaviour that has no fields or behaviour of its own.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace garmeLin
{
    public class ABOpenOrCloseEvent : MonoBehaviour
    {
    }

}
