/*
 * Holds scene references for wide and square tiles: a rendering camera, default textures, tile
 * objects and face renderers, exposed through a static field.
 */
using UnityEngine;

public class LiveTileManager : MonoBehaviour
{
    public static LiveTileManager instance = null;

    public Camera tileRenderingCamera;
    public Texture2D tileWideDefault;
    public GameObject tileWide;
    public Texture2D tileSquareDefault;
    public GameObject tileSquare;
    public Renderer tileWideMonsterFace;
    public Renderer tileSquareMonsterFace;
}
