/*
 * Runs a sandwich chip's combo over layer 1 of every cell. Depending on the combo type it deletes
 * every other chip, or the chips of one or two subtypes, or turns simple chips of a subtype into
 * dynamites that are deleted at once. Then it deletes itself.
 */
using UnityEngine;

// Сэндвич - фишка за цепочку из 8 и больше
public class ChipSandwich : ChipSimple {

	// typecombo: "sandwich_sandwich" - все поле, "sandwich_bomb" - фишки субтипа и следующего,
	// "sandwich_din" - фишки субтипа превращаются в динамиты и взрываются, "simple" - все фишки субтипа
	public void ComboSandwich(string typecombo, int subtype) {
		if (currentRound == null) {
			currentRound = Base.currentRound();
		}
		// уже сработал
		if (currentRound.ChipInCell(this.gameObject) < 0) {
			return;
		}
		int subt1 = subtype;
		int subt2 = subtype;
		// For a bomb combo the subtypes come from the round's chip prefabs at positions subtype-1
		// and subtype, wrapping to 0 past the end; with 5 prefabs and subtype 5, these are prefabs
		// 4 and 0.
		if (typecombo == "sandwich_bomb") {
			GameObject[] chips = currentRound.chips;
			subt1 = chips[subtype - 1].GetComponent<ChipBehaviour>().SubtypeChip;
			if (subtype > chips.Length - 1) {
				subt2 = chips[0].GetComponent<ChipBehaviour>().SubtypeChip;
			} else {
				subt2 = chips[subtype].GetComponent<ChipBehaviour>().SubtypeChip;
			}
		}
		for (int i = 0; i < currentRound.cells.Length; i++) {
			GameObject chip = currentRound.cells[i].curObjLayers[1];
			// Empty cells are skipped, and so is the sandwich itself, so it is deleted only once,
			// at the end.
			if (chip == null || chip == this.gameObject) {
				continue;
			}
			ChipBehaviour cb = chip.GetComponent<ChipBehaviour>();
			if (typecombo == "sandwich_sandwich") {
				cb.DeleteChip(this.gameObject);
			}
			if ((typecombo == "sandwich_bomb" || typecombo == "simple") && (cb.SubtypeChip == subt1 || cb.SubtypeChip == subt2)) {
				cb.DeleteChip(this.gameObject);
			}
			if (typecombo == "sandwich_din" && cb.SubtypeChip == subtype) {
				if (cb.typeChip == TypeChip.ChipSimple) {
					GameObject din = null;
					// Even cells get a vertical dynamite and odd cells a horizontal one, both
					// indexed by subtype-1.
					if (i % 2 == 0) {
						din = Base.gameController().vdin[subtype - 1];
					} else {
						din = Base.gameController().hdin[subtype - 1];
					}
					GameObject din_created = Instantiate(din, chip.transform.position, Quaternion.identity) as GameObject;
					din_created.transform.parent = currentRound.transform;
					// The chip leaves without score or effects, the dynamite takes its layer-1
					// slot, and then its DeleteChip is called at once.
					cb.SilentDeleteChip(this.gameObject);
					currentRound.cells[i].curObjLayers[1] = din_created;
					din_created.GetComponent<ChipBehaviour>().DeleteChip();
				} else {
					cb.DeleteChip(this.gameObject);
				}
			}
		}
		DeleteChip();
	}
}
