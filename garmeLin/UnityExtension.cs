using UnityEngine;

namespace garmeLin
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Renames the object and returns it as its own type, so calls can be chained.
        /// </summary>
        public static T Name<T>(this T selfObj, string name) where T : Object
        {
            selfObj.name = name;
            return selfObj;
        }
    }

    public static class TransformExtension
    {
        /// <summary>
        /// Resets local position, rotation and scale, and returns the transform for chaining.
        /// </summary>
        public static Transform LocalIdentity(this Transform selfTrans)
        {
            selfTrans.localPosition = Vector3.zero;
            selfTrans.localRotation = Quaternion.identity;
            selfTrans.localScale = Vector3.one;
            return selfTrans;
        }

        public static Transform LocalPositionX(this Transform selfTrans, float x)
        {
            // localPosition gives a copy of the struct, so x is set on the copy and the whole
            // vector is assigned back.
            Vector3 localPos = selfTrans.localPosition;
            localPos.x = x;
            selfTrans.localPosition = localPos;
            return selfTrans;
        }
    }
}
