/*
 * At Start, packs atlasTextures into one atlas with 2-pixel padding and an 8192 size cap, storing
 * each texture's normalized rect in rects.
 */
using UnityEngine;

public class TexturePacker : MonoBehaviour
{
    public Texture2D[] atlasTextures;
    public Rect[] rects;
    // Use this for initialization
    void Start()
    {
        Texture2D atlas = new Texture2D(8192, 8192);
        rects = atlas.PackTextures(atlasTextures, 2, 8192);
    }
}
