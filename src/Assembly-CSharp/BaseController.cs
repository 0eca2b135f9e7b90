using UnityEngine;

// Управление касаниями (телефон) и мышью (редактор, компьютер)
public static class BaseController
{
	private static float[] deltaPX = new float[2];		// позиции мыши для разницы по X
	private static float[] deltaPY = new float[2];		// позиции мыши для разницы по Y

	// Событие касания в заданной фазе
	public static bool touchEvent(PhasesTouch phase) {
		if (Base.isTouchable()) {
			if (Input.touchCount == 1) {
				TouchPhase tphase = Input.GetTouch(0).phase;
				if (phase == PhasesTouch.Began) return tphase == TouchPhase.Began;
				if (phase == PhasesTouch.Moved) return tphase == TouchPhase.Moved;
				if (phase == PhasesTouch.Ended) return tphase == TouchPhase.Ended;
			}
		} else {
			if (phase == PhasesTouch.Began) return Input.GetMouseButtonDown(0);
			if (phase == PhasesTouch.Moved) return Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0);
			if (phase == PhasesTouch.Ended) return Input.GetMouseButtonUp(0);
		}
		return false;
	}

	// Экранная позиция касания или мыши
	private static Vector3 getScreenPosition() {
		if (Base.isTouchable()) {
			if (Input.touchCount > 0) {
				return Input.GetTouch(0).position;
			}
			return Vector3.zero;
		}
		return Input.mousePosition;
	}

	// Позиция касания в мировых координатах
	public static Vector3 getTouchPosition() {
		Vector3 pos = getScreenPosition();
		pos.z = -Camera.main.transform.position.z;
		return Camera.main.ScreenToWorldPoint(pos);
	}

	// Разница экранных точек по X за кадр (touches - количество касаний)
	public static float getDeltaPositionX(int touches) {
		float tx = 0f;
		if (!Base.isTouchable()) {
			if (Input.GetMouseButton(0)) {
				if (deltaPX[1] == 0f) {
					deltaPX[1] = deltaPX[0];
				}
				deltaPX[0] = Input.mousePosition.x;
				if (deltaPX[0] != 0f && deltaPX[1] != 0f) {
					tx = deltaPX[0] - deltaPX[1];
					deltaPX[0] = 0f;
					deltaPX[1] = 0f;
					if (Mathf.Abs(tx) >= 70f) { tx = 0f; } // Проверка на резкий перескок
				}
			}
		} else {
			if (Input.touchCount == touches) {
				tx = Input.GetTouch(0).deltaPosition.x;
			}
		}
		return tx;
	}

	// Разница экранных точек по Y за кадр (touches - количество касаний)
	public static float getDeltaPositionY(int touches) {
		float ty = 0f;
		if (!Base.isTouchable()) {
			if (Input.GetMouseButton(0)) {
				if (deltaPY[1] == 0f) {
					deltaPY[1] = deltaPY[0];
				}
				deltaPY[0] = Input.mousePosition.y;
				if (deltaPY[0] != 0f && deltaPY[1] != 0f) {
					ty = deltaPY[0] - deltaPY[1];
					deltaPY[0] = 0f;
					deltaPY[1] = 0f;
					if (Mathf.Abs(ty) >= 70f) { ty = 0f; } // Проверка на резкий перескок
				}
			}
		} else {
			if (Input.touchCount == touches) {
				ty = Input.GetTouch(0).deltaPosition.y;
			}
		}
		return ty;
	}

	// Объект под касанием (ближайший коллайдер по лучу из камеры)
	private static GameObject getTouchObject() {
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(getScreenPosition());
		if (Physics.Raycast(ray, out hit)) {
			return hit.collider.gameObject;
		}
		return null;
	}

	// Попадает ли касание в объект obj или в его дочерние объекты
	private static bool touchObject(GameObject obj) {
		if (obj == null) {
			return false;
		}
		GameObject hitobj = getTouchObject();
		if (hitobj == null) {
			return false;
		}
		Transform t = hitobj.transform;
		while (t != null) {
			if (t == obj.transform) {
				return true;
			}
			t = t.parent;
		}
		return false;
	}

	// Касание началось на объекте
	public static bool touchEventBeganByObject(GameObject obj) {
		return touchEvent(PhasesTouch.Began) && touchObject(obj);
	}

	// Касание началось на дочернем объекте с именем namechild
	public static bool touchEventBeganByObject(GameObject parentobj, string namechild) {
		return touchEvent(PhasesTouch.Began) && touchObject(Base.getChildObjectByName(parentobj, namechild));
	}

	// Касание началось на объекте с тэгом
	public static bool touchEventBeganByTag(string tag) {
		if (touchEvent(PhasesTouch.Began)) {
			GameObject hitobj = getTouchObject();
			return hitobj != null && hitobj.tag == tag;
		}
		return false;
	}

	// Касание закончилось на объекте
	public static bool touchEventEndByObject(GameObject obj) {
		return touchEvent(PhasesTouch.Ended) && touchObject(obj);
	}

	// Касание движется по объекту
	public static bool touchEventMovedByObject(GameObject obj) {
		return touchEvent(PhasesTouch.Moved) && touchObject(obj);
	}
}
