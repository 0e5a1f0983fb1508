/*
 * Identifies a chosen pony item by its name and color index. It converts to and from a
 * "name:colorId" string and compares by value, so it can serve as a dictionary key.
 */
using System;
using Assets.Code.Screens;

namespace Assets.Code.Pony {
	public struct PonyItemData {
		public string name;
		public int colorId;

		public PonyItemData(string name, int colorId) {
			this.name = name;
			this.colorId = colorId;
		}

		public PonyItemData(string serialized) {
			var data = serialized.Split(':');
			this.name = data[0];
			// For "mane:3" the split gives name "mane" and colorId 3. Int32.Parse throws if the
			// part after the colon is not an integer, and a string with no colon fails on data[1].
			this.colorId = Int32.Parse(data[1]);
		}

		public PonyItemData(PonyCustomizeScreen.ItemWithColor item) {
			this.name = item.item.name;
			this.colorId = item.colorData.index;
		}

		public string serialize() {
			return name + ":" + colorId;
		}

		public bool Equals(PonyItemData other) {
			return string.Equals(name, other.name) && colorId == other.colorId;
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) return false;
			return obj is PonyItemData && Equals((PonyItemData)obj);
		}

		public override int GetHashCode() {
			unchecked {
				return ((name != null ? name.GetHashCode() : 0) * 397) ^ colorId;
			}
		}
	}
}
