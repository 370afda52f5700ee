/*
 * Marks one renderer in a set as selected. The renderer at the given index gets its On texture or
 * sprite, and every other renderer gets its Off one. Type decides whether the mesh arrays or the
 * sprite arrays are used.
 */
using UnityEngine;
using DG.Tweening;

public class ABToggle : MonoBehaviour
{
    public enum ToggleType
    {
        Mesh,
        sprite
    }
    public ToggleType Type;
    public MeshRenderer[] mRenderer;
    public SpriteRenderer[] mSprRender;

    public Texture[] OnTex;
    public Texture[] OffTex;

    public Sprite[] OnSpr;
    public Sprite[] OffSpr;
    /// <summary>
    /// The arrays are matched by position, so the On and Off arrays need at least as many entries
    /// as the renderer array; an index outside the range, such as -1, sets every entry to Off.
    /// </summary>
    public void SetButtonToggleSprite(int index)
    {
        if (Type == ToggleType.Mesh)
        {
            for (int i = 0; i < mRenderer.Length; i++)
            {
                if (i == index)
                {
                    mRenderer[i].material.mainTexture = OnTex[i];
                }
                else
                {
                    mRenderer[i].material.mainTexture = OffTex[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < mSprRender.Length; i++)
            {
                if (i == index)
                {
                    mSprRender[i].sprite = OnSpr[i];
                }
                else
                {
                    mSprRender[i].sprite = OffSpr[i];
                }
            }
        }
    }
}
