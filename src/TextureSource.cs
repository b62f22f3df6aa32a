using UnityEngine;

/// <summary>
/// The project's pictures of the site, without and with the pool.
/// </summary>
public class TextureSource : MonoBehaviour
{
    [SerializeField] Texture2D textureWithoutPool;
    [SerializeField] Texture2D textureWithPool;

    public Texture2D GetTextureWithoutPool()
    {
        return textureWithoutPool;
    }

    public Texture2D GetTextureWithPool()
    {
        return textureWithPool;
    }
}
