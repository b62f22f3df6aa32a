/*
 * Shows a texture on a clickable button and passes its index to a callback on click; clicks before
 * SetUp do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace OneShot.UI
{
    public class LibraryImageButton : MonoBehaviour
    {
        [SerializeField]
        private RawImage image;

        private int _index = -1;
        private Action<int> _onPressedAction;

        private void Start()
        {
            // Reads the fields at click time, so SetUp may come before or after Start.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                _onPressedAction?.Invoke(_index);
            });
        }

        public void SetUp(Texture texture, int index, Action<int> onPressedAction)
        {
            image.texture = texture;
            _index = index;
            _onPressedAction = onPressedAction;
        }
    }
}
