using UnityEngine;

// Иконка задания (HUD раунда, детали уровня): что собрать, сколько собрано, остаток в дочернем "text"
public class ChipTask : MonoBehaviour {

	public TypeChip typeChip;
	public int subtypeChip;

	private int countTask;
	private int countChip;

	public void SetTaskCount(int count) {
		countTask = count;
		UpdateText();
	}

	public void AddCount(int count) {
		int diff = GetCountChipDiff();
		countChip += count;
		UpdateText();
		// в раунде с боссом жизнь дракона идет за собранным
		if (diff - GetCountChipDiff() > 0) {
			Base.hudMoves().CheckLifeDragon(diff - GetCountChipDiff());
		}
	}

	public bool IsDone() {
		return countChip >= countTask;
	}

	public int GetCountChipAll() {
		return countChip;
	}

	public int GetCountChipDiff() {
		return countChip >= countTask ? 0 : countTask - countChip;
	}

	void UpdateText() {
		Base.getChildObjectByName(gameObject, "text").GetComponent<TextMesh>().text = GetCountChipDiff().ToString();
	}
}
