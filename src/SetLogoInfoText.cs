/*
 * Caches the sibling Text component and replaces its whole displayed string through ChangeText.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SetLogoInfoText : MonoBehaviour
{
	private Text text;

	private void Awake()
	{
		// RequireComponent makes sure this component exists.
		text = GetComponent<Text>();
	}

	private void Start()
	{

    }

	private void ChangeText(string value)
    {
		text.text = value;
    }

	private void OnDestroy()
	{
		
	}
}
