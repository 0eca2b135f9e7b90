/*
 * Drives the level map. It fetches round scores through the data controller and rebuilds
 * Base.scores, where index i holds the score of round i + 1. From these it finds the furthest
 * reachable round and refreshes every MapRound node, the camera, the player portrait, and the
 * locations and chests. In the level- or location-opening phases it hands control to the next
 * sub-phase. MovePortraitMe plays the unlock animation, moves the portrait, and then sets the
 * phase back to waiting for the user. Whether a location is passable depends on its three key
 * values, which are fetched asynchronously.
 */
using UnityEngine;
using System.Collections.Generic;

public class Map : MonoBehaviour {
	
	/// <summary>
	/// Fetched again in Start, OnLevelWasLoaded and ScoresLocalSynhro, because the async location
	/// lookups below depend on it.
	/// </summary>
	DataController datacontroller;
	
	public Portrait portraitMe;
	public List<Portrait> portraits = new List<Portrait>();
	
	void OnEnable () {
		InterfaceController.OnRotateSecond += SetCameraPositionRound;
	}
	
	void OnDisable () {
		InterfaceController.OnRotateSecond -= SetCameraPositionRound;
	}
	
	void Start () {
		datacontroller = Base.dataController();
	}
	
	void OnLevelWasLoaded () {
		datacontroller = Base.dataController();
	}
	
	/// <summary>
	/// Searches the children of "Rounds" for the matching MapRound number and returns null when
	/// there is no match or no container; most callers use the result without checking.
	/// </summary>
	public GameObject GetMapRound (int num) {
		GameObject roundsobj = Base.getChildObjectByName(this.gameObject, "Rounds");
		if (roundsobj != null) {
			foreach (Transform child in roundsobj.transform) {
				if (child.GetComponent<MapRound>().numRound == num) {
					return child.gameObject;
				}
			}
		}
		return null;
	}
	
	// Проверить состояние уровней и доступность уровней
	public void CheckStateRoundsMap () {
		// Скачать счета для комнат
		
		Base.scores.Clear();
		
		ScoresLocalSynhro ();
	}
	
	// Получить счета комнат с сервера и синхранизавать локальные счета
	private void ScoresLocalSynhro () {
		datacontroller = Base.dataController();
		datacontroller.GetScores(1, ScoresLocalSynhroCallback);
	}
	
	private void ScoresLocalSynhroCallback (DataResult sdata) {
		
		// Scores are appended in server order, so GetScoreLocal and GetMaxRound read round n at
		// index n - 1.
		foreach (int item in sdata.scores) {
			// локальные 
			Base.scores.Add(item);
		}
		
		int maxround = GetMaxRound ();
		
		// A current round of 0 means none has been chosen, so the map falls back to the furthest
		// reachable round.
		if (Base.curRound == 0) {
			Base.curRound = maxround;
		}
		
		
		GameObject roundsobj = Base.getChildObjectByName(this.gameObject, "Rounds");
		
		if (roundsobj != null) {
			int num;
			foreach (Transform child in roundsobj.transform) {
				num = child.GetComponent<MapRound>().numRound;
				child.GetComponent<MapRound>().CheckStateRound(GetScoreLocal(num));
			}
		}
		
		SetCameraPositionRound ();
		
		CreatePortraitMe(maxround);
		
		// Открыть локации и сундуки текущего раунда
		Base.gameController().CheckStateLocations();
		Base.gameController().CheckStateChest();
		
		// During the opening phases only the sub-phase advances, and the portrait is not placed
		// here.
		if (Base.GamePhase == Phases.OpenNewLevel || Base.GamePhase == Phases.OpenNewLocation || Base.GamePhase == Phases.OpenFirstLevelLocation) {
			Base.SubGamePhase = SubPhases.Step2;
		} else {
			SetMapRoundMax();
			// Поставить портрет
			ToPlacePortraitMe ();
		}
		
		// Портреты друзей
		if (FB.IsLoggedIn && Base.isPermissionFriends) {
			Base.sendMessageToObject("InterfaceController", "GetTopLevelsPortraits");
		} else {
			SetDefaultPortraits ();
		}
		
		// Fires the rotation event so its listeners, including SetCameraPositionRound and the HUD,
		// lay themselves out again.
		Base.sendMessageToObject("InterfaceController", "OnRotateSecondEvent");
	}

	/// <summary>
	/// Levels are 1-based, and any level beyond the stored scores counts as 0.
	/// </summary>
	private int GetScoreLocal (int level) {
		if (level <= Base.scores.Count) {
			return Base.scores[level - 1];
		} else return 0;
	}
	
	private void CreatePortraitMe (int round) {
		// The old portrait is destroyed first, so only one own portrait exists at a time.
		if (portraitMe != null && portraitMe.portrait != null) {
			Destroy(portraitMe.portrait);
		}
		GameObject portrait = GameObject.Find("InterfaceController").GetComponent<InterfaceController>().portrait_me;
		// The portrait is created at a fixed point and later moved by ToPlacePortraitMe or
		// MovePortraitMe.
		Vector3 pos = new Vector3(50, 50, 0);
		portraitMe = new Portrait(Instantiate(portrait, pos, Quaternion.identity) as GameObject, round, true);
	}
	
	private void SetDefaultPortraits () {
		
	}

	
	// Поставить портреты друзей
	public void ToPlacePortraitsFriends () {
		foreach (Portrait prt in portraits) {
			if (!prt.me)
				prt.portrait.transform.position = GetMapRound (prt.round).transform.position;
		}
	}
	
	// Поставить портрет
	public void ToPlacePortraitMe () {
		if (portraitMe != null) {
			int beginoflocation = Base.gameController().BeginOfLocation(portraitMe.round);
			// A non-zero result is used as a location number. While any of that location's keys is
			// still "0", the portrait waits at the location door instead of on the round node.
			if (beginoflocation != 0) {
				datacontroller.GetLocation(beginoflocation, (sdata) => {
					if (sdata.location_key1 == "0" || sdata.location_key2 == "0" || sdata.location_key3 == "0") {
						portraitMe.portrait.transform.position = Base.getChildObjectByName(Base.gameController().GetLocation(beginoflocation).mapObject, "door_pivot").transform.position;
					} else {
						portraitMe.portrait.transform.position = GetMapRound(portraitMe.round).transform.position;
					}
				});
			} else {
				portraitMe.portrait.transform.position = GetMapRound(portraitMe.round).transform.position;
			}
		}
	}
	
	public void MovePortraitMe () {
		if (portraitMe != null) {
			Vector3 movepos = new Vector3(0, 0, 0);
			int beginoflocation = Base.gameController().BeginOfLocation(portraitMe.round);
			// The move target is the location door when a new location is opening, and the round
			// node otherwise.
			if (beginoflocation != 0 && Base.GamePhase == Phases.OpenNewLocation) {
				movepos = Base.getChildObjectByName(Base.gameController().GetLocation(beginoflocation).mapObject, "door_pivot").transform.position;
			} else {
				movepos = GetMapRound(portraitMe.round).transform.position;
			}
			// The start point is the door in the first-level-location phase, and otherwise the
			// previous round's node, so the portrait animates from round n - 1 to round n.
			if (Base.GamePhase == Phases.OpenFirstLevelLocation) {
				portraitMe.portrait.transform.position = Base.getChildObjectByName(Base.gameController().GetLocation(beginoflocation).mapObject, "door_pivot").transform.position;
			} else {
				portraitMe.portrait.transform.position = GetMapRound(portraitMe.round - 1).transform.position;
			}
			// The order is: play the stars or keys animation, move the portrait, check for a
			// chest, then for a new location animate the key places and save, and finally return
			// to WaitUser.
			OpenStarsOrKeys(beginoflocation, delegate() {
					portraitMe.portrait.GetComponent<TransporterComp>().MoveTo(movepos, delegate () {
						SetMapRoundMax ();
						// проверка на сундук
						int numchest = Base.gameController().ChestBooster(Base.curRound + 1);
						if (numchest != 0) {
							Base.gameController().GetChest(numchest).mapObject.GetComponent<MapChest>().SetChestOpen();
							Base.PhasesStack.Push(Phases.OpenChestBooster);
						}
						
						// Открытие ключей и локации
						if (beginoflocation != 0 && Base.GamePhase == Phases.OpenNewLocation) {
							Base.gameController().GetLocation(beginoflocation).mapObject.GetComponent<MapLocation>().OpenKeysPlacesAnimated(delegate () {
									// Saves the location as "false" with the current time and all
									// keys "0". MapLocation.InitLocation later counts elapsed time
									// from this stamp.
									Base.dataController().SetLocation(beginoflocation, "false", System.DateTime.Now.ToString(), "0", "0", "0", (servresp) => {
											Base.GamePhase = Phases.WaitUser;
											Base.interfaceController().OpenMenu (Base.interfaceController().locationMenu).GetComponent<MenuLocation>().numLocation = beginoflocation;
											Base.SubGamePhase = SubPhases.None;
									});
								});
						} else {
							Base.GamePhase = Phases.WaitUser;
							Base.SubGamePhase = SubPhases.None;
						}
					});
				});
		} else {
			SetMapRoundMax ();
			Base.SubGamePhase = SubPhases.None;
		}
	}
	
	/// <summary>
	/// In the first-level-location phase the location's keys animate; otherwise the previous
	/// round's stars do.
	/// </summary>
	private void OpenStarsOrKeys (int beginoflocation, IsAnimationEndCallback callback) {
		if (Base.GamePhase == Phases.OpenFirstLevelLocation) {
			Base.gameController().GetLocation(beginoflocation).mapObject.GetComponent<MapLocation>().OpenKeysAnimated(delegate() {
					callback();
			});
		} else {
			GetMapRound(portraitMe.round - 1).GetComponent<MapRound>().OpenStarsAnimated(delegate() {
					callback();
			});
		}
	}
	
	
	public void DeletePortraits () {
		foreach (Portrait prt in portraits) {
			Destroy(prt.portrait);
		}
		portraits.Clear();
	}
	
	// Установить камеру на указанный раунд
	private void SetCameraPositionRound () {
		// Falls back from the current round to the furthest reachable round, and then to round 1
		// when no scores exist.
		int curr = Base.curRound;
		if (curr == 0) {
			curr = GetMaxRound ();
		}
		if (curr == 0) {
			curr = 1;
		}
		GameObject obj = GameObject.Find("Main Camera");
		CameraControllerMap camcont = obj.GetComponent<CameraControllerMap>();
		camcont.SetCameraPosition(GetMapRound(curr));
	}
	
	public delegate void IsAnimationEndCallback();
	
	public void SetMapRoundMax () {
		int maxround = GetMaxRound();
		int beginoflocation = Base.gameController().BeginOfLocation(maxround);
		if (beginoflocation != 0) {
			datacontroller.GetLocation(beginoflocation, (sdata) => {
				// Only when all three keys are non-"0" does the furthest round get its max marker;
				// otherwise the location shows as closed.
				if (sdata.location_key1 != "0" && sdata.location_key2 != "0" && sdata.location_key3 != "0") {
					GetMapRound(maxround).GetComponent<MapRound>().SetMaxRound();
				} else {
					Base.gameController().GetLocation(beginoflocation).mapObject.GetComponent<MapLocation>().SetLocationClosed();
				}
			});
		} else {
			GetMapRound(maxround).GetComponent<MapRound>().SetMaxRound();
		}
	}
	
	/// <summary>
	/// Counts entries up to and including the first zero. Scores [120, 90, 0, 0] give 3, [120, 90]
	/// give 2, and an empty list gives 0.
	/// </summary>
	private int GetMaxRound () {
		int max = 0;
		
		foreach (int item in Base.scores) {
			max++;
			if (item == 0) {
				break;
			}
		}
		return max;
	}
}
