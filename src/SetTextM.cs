/*
 * Appends " m" to the sibling Text's existing string once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SetTextM : MonoBehaviour
{
	private Text text;

	private void Awake()
	{
		text = GetComponent<Text>();
	}

	private void Start()
    {
        // Relies on Awake having already cached text.
        text.text += " m";
    }
}
