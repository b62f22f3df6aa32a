/*
 * Drives one shape type's side panel. The add button asks the spawner for a new shape in the
 * current colour, and it blinks until StopFlashingAddButton is called. Colour buttons replace the
 * current colour and pass it to the spawner's ChangeShapeColor. The properties panel is shown on
 * Select and hidden on DeSelect. The current colour starts as defaultColor and is also applied by
 * AddShapeProperties and restored by ResetDefaultColor.
 */
using System.Collections;
using OneShot.Mode2d;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Side panel of one shape type: add button, colour buttons and the properties of the selected shape.
/// </summary>
public class SelectUiBase : MonoBehaviour
{
    [SerializeField] private ShapeType shapeType;
    [SerializeField] private DpShapeSpawner shapeSpawner;
    [SerializeField] private GameObject propertiesPanel;
    [SerializeField] private Button addButton;
    [SerializeField] private Button[] colorButtons;
    [SerializeField] private Color defaultColor = Color.white;

    /// <summary>
    /// Set only in Start; before that it is the default Color, so AddShapeProperties would apply
    /// transparent black.
    /// </summary>
    private Color _currentColor;

    public ShapeType ShapeType => shapeType;

    private void Start()
    {
        _currentColor = defaultColor;
        addButton.onClick.AddListener(() =>
        {
            // Flashing starts first so that the spawner, when this click ends add mode, stops it.
            StopFlashingAddButton();
            // Stopping first keeps two blinks from running together. StartCoroutine runs to the
            // first wait at once, so alpha drops from 1 to 0.5 on the click itself.
            StartCoroutine(FlashAddButton());
            shapeSpawner.SpawnShape(shapeType, _currentColor);
        });

        // The foreach variable is fresh on each pass, so each listener captures its own button.
        foreach (Button colorButton in colorButtons)
        {
            colorButton.onClick.AddListener(() =>
            {
                // The colour comes from the button's own Image. It also becomes the colour for
                // later spawns and AddShapeProperties.
                _currentColor = colorButton.GetComponent<Image>().color;
                shapeSpawner.ChangeShapeColor(_currentColor);
            });
        }
    }

    IEnumerator FlashAddButton()
    {
        Image image = addButton.GetComponent<Image>();
        // Runs until StopAllCoroutines; every half second alpha swaps between 1 and 0.5, since any
        // alpha below 1 becomes 1.
        while (true)
        {
            Color color = image.color;
            color.a = color.a < 1 ? 1 : 0.5f;
            image.color = color;
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void StopFlashingAddButton()
    {
        // Stops every coroutine on this behaviour, not just the blink. Alpha is then forced to 1
        // so the button is never left dimmed.
        StopAllCoroutines();
        Image image = addButton.GetComponent<Image>();
        Color color = image.color;
        color.a = 1;
        image.color = color;
    }

    public void Select(ShapeDP shape)
    {
        propertiesPanel.SetActive(true);
    }

    public void DeSelect()
    {
        propertiesPanel.SetActive(false);
    }

    public void AddShapeProperties(ShapeDP shape)
    {
        shape.SetColor(_currentColor);
    }

    /// <summary>
    /// Touches neither existing shapes nor the colour buttons; only later spawns and
    /// AddShapeProperties see the change.
    /// </summary>
    public void ResetDefaultColor()
    {
        _currentColor = defaultColor;
    }
}
