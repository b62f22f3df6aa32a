using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The DP pages: shows the company logo on each page's logo image.
/// </summary>
public class Tab_DP : MonoBehaviour
{
    [SerializeField] RawImage[] logoImages;

    public void RefreshLogoImages()
    {
        foreach (var logoImage in logoImages)
        {
            logoImage.texture = LaodPhoto.GetLogoTexture();
            logoImage.rectTransform.sizeDelta = LaodPhoto.GetLogoSize();
        }
    }
}
