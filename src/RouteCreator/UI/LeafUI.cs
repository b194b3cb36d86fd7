/*
 * Button leaf that swaps its image sprite on hover and forwards clicks to an event assigned in the
 * inspector, unless the runtime menu reports an open develop panel.
 */
using TellaDor.Management;
using UnityEngine;
using Zenject;

namespace RouteCreator.UI
{
    public class LeafUI : MonoBehaviour
    {
        public Sprite sprite;
        public Sprite normal;
        public Sprite hover;
        public UnityEngine.UI.Image image;
        protected internal Canvas Canvas { get; set; }

        [SerializeField]
        protected UnityEngine.Events.UnityEvent onClick;
        [Inject]
        private TMRuntimeMenu runtimeMenu;

        private void Awake()
        {
            SetSprite();
        }

        /// <summary>
        /// The sprite shown on entry is saved as normal so that PointerExit restores it.
        /// </summary>
        public void PointerEnter()
        {
            normal = sprite;
            SetSprite(hover);
        }

        public void PointerExit()
        {
            SetSprite(normal);
        }

        public void SetSprite(Sprite newSprite)
        {
            sprite = newSprite;
            SetSprite();
        }

        void SetSprite()
        {
            image.sprite = sprite;
        }

        /// <summary>
        /// Reparents onto Canvas before placing the leaf, so Canvas must be set first.
        /// </summary>
        public void SetPositionAndRotation(Vector3 pos, Quaternion q)
        {
            transform.SetParent(Canvas.transform);
            transform.SetPositionAndRotation(pos, q);
        }

        public void HandleUIButtonClick()
        {
            if (runtimeMenu.IsAnyDevelopPanelOpen())
            {
                return;
            }
            onClick?.Invoke();
        }
    }
}
