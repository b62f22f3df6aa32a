/*
 * Exposes the rect transform of the map's RawImage to callers that need its area.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeoMapUiController : MonoBehaviour
{
    [SerializeField] private RawImage mapImage;

    public RectTransform GetImageRect()
    {
        return mapImage.rectTransform;
    }
}
