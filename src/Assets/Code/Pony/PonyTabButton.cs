/*
 * Shows a tab's icon and switches its background between the active and inactive sprites.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Pony {
    public class PonyTabButton : MonoBehaviour {

        public Image icon;
        public Image back;
        public Sprite active;
        public Sprite inactive;

        public void setActive(bool isActive) {
            back.sprite = isActive ? active : inactive;
        }

        public void setIcon(Sprite iconSprite) {
            icon.sprite = iconSprite;
        }
    }
}
