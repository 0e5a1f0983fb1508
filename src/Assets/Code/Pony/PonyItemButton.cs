/*
 * Displays one pony customization item as a button. Assigning item pushes its atlas region, two
 * colors, material and scale into the renderer. Separate calls toggle the equipped marker, the two
 * lock badges and a sparkle effect. At most one lock badge shows at a time, and clearing the item
 * also hides both badges.
 */
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Sounds;
using Assets.Code.Spine;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Pony
{
	public class PonyItemButton : MonoBehaviour
	{
		public enum LockType
		{
			UNLOCKED,
			GET_FREE,
			GET_PREMIUM
		}

		public SpineAtlasRenderer atlasRenderer;
		public GameObject equippedImage;
		public GameObject getFreeImage;
		public GameObject getPremiumImage;
		public ParticleSystem sparkles;

		private Screens.PonyCustomizeScreen.ItemWithColor _item;
		public Screens.PonyCustomizeScreen.ItemWithColor item
		{
			get { return _item; }
			set
			{
				_item = value;

				if (_item == null)
				{
					atlasRenderer.setAtlasRegion(string.Empty);
					setLockType(LockType.UNLOCKED);
				}
				else
				{
					atlasRenderer.setAtlasRegion(_item.item.atlasRegion);
					atlasRenderer.set2Colors(_item.colorData.colorDark, _item.colorData.colorLight);
					atlasRenderer.setMaterialPrototype(_item.colorData.material);
					// Icon size is 20 times the item's iconScale, so an iconScale of 1.5 gives a
					// uniform scale of 30.
					atlasRenderer.transform.localScale = Vector3.one * 20 * _item.item.iconScale;
				}
			}
		}

		public void setEquipped(bool equiped)
		{
			equippedImage.SetActive(equiped);
		}

		public void setLockType(LockType lockType)
		{
			getFreeImage.SetActive(lockType == LockType.GET_FREE);
			getPremiumImage.SetActive(lockType == LockType.GET_PREMIUM);
		}

		public void sparkle()
		{
			if (sparkles) sparkles.Play();
		}
	}
}
