using UnityEngine;
using Zalnorel.Global;

/// <summary>
/// Switches the scene between its day lights and its night lights.
/// </summary>
public class LightConfiguration : MonoBehaviour
{
    [SerializeField] GameObject dayLights;
    [SerializeField] GameObject nightLights;

    private void Awake()
    {
        PC.objLightConfiguration = this;
    }

    public void UpdateNightMode(DayNightModeEnum mode)
    {
        dayLights.SetActive(mode == DayNightModeEnum.Day);
        nightLights.SetActive(mode == DayNightModeEnum.Night);
    }
}
