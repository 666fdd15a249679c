/*
 * Sets Target to the awakened sprite when master data flags the unit's current awake level as
 * super-awakened, otherwise to the sprite for its rarity, or to Sprites[0] when no unit is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageNumChanger : MonoBehaviourCustom {

	public Sprite[] Sprites;

	public Sprite AwakeSprite;

	public Image Target;

	public void Observe(UserUnitData data)
	{
		if (data == null) {
			Target.sprite = Sprites[0];
			return;
		}

		bool AwakeFlag = false;

		if (CacheManager.UnitAwakeningMasterData.ContainsKey(data.unitDM.id.ToString())) {
			if (CacheManager.UnitAwakeningMasterData[data.unitDM.id.ToString()].ContainsKey(data.awake.ToString())) {
				if (CacheManager.UnitAwakeningMasterData[data.unitDM.id.ToString()][data.awake.ToString()].super_awakening_flag == 1) {
					AwakeFlag = true;
				}
			}
		}



		// Rarity 3 picks Sprites[2]; rarity 0 or less is clamped to index 0, and a rarity beyond
		// the end of Sprites leaves the sprite unchanged.
		int spriteIndex = data.unitDM.rarity - 1;

		if (spriteIndex < 0) {
			spriteIndex = 0;
		}

		if (AwakeFlag) {
			Target.sprite = AwakeSprite;
		} else if (spriteIndex < Sprites.Length) {
			Target.sprite = Sprites[spriteIndex];
		}
	}
}
