/*
 * A UI Image that swaps its sprite with replaceImage on each OnReplaceSelectImage call, so two
 * calls restore the original; IsDefSpr tracks which sprite is showing, and SetNativeSize fits the
 * image to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace garmeLin
{
    public class ImageExtend : Image
    {
        public Sprite replaceImage;

        public bool IsDefSpr = true;

        public void OnReplaceSelectImage()
        {
            Sprite _tempSpr = sprite;
            sprite = replaceImage;
            replaceImage = _tempSpr;
            IsDefSpr = !IsDefSpr;
            SetNativeSize();

        }
    }
}
