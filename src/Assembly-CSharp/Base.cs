using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using Facebook;
using Facebook.MiniJSON;
using System.Net;

using Random = UnityEngine.Random;

using System.Linq;


/// <summary>
/// Shared game state and helpers. The fields are static, so they keep their values across scene
/// loads unless code resets them.
/// </summary>
public static class Base
{
	public static Phases GamePhase;				// Назначение текущую фазу проигрывания уровня
	public static SubPhases SubGamePhase;		// Назначение вложенную фазу проигрывания уровня
	public static int idGame = 2;				// Номер игры для Alrotro Games API
	public static string nameGame = "Juice Fruit Mania";	// Название игры для Alrotro Games API
	public static int curRound = 0;				// Номер теущего круга
	public static int count_energy = 5;			// Количество жизней
	public static string date_energy = "1/1/2001 12:50:00 AM";		// Дата достижения флажков энергии
	public static int activateAdsPlace =0;
	/// <summary>
	/// Booster arrays have exactly 10 slots, so booster indices must stay within 0..9.
	/// </summary>
	public static int[] booster_count = new int[10];	// Количество бустеров
	public static string[] booster_date = new string[10];	// Даты бустеров
	public static int musicstate = 1;			// Состояние музыки
	public static int soundstate = 1;			// Состояние звука
	public static int coin_count = 0;			// Количество монет
	static public bool isDataAboutMeSet = false;		// Флаг - запрашивались ли данные о пользователе
	static public bool isPermissionSet = false;			// Флаг - Получены ли разрешения у пользователя на регистрацию в FACEBOOK
	static public bool isPermissionFriends = false;		// Флаг - Получены ли разрешения у пользователя на доступ к друзьям в FACEBOOK
	static public bool isPermissionEmail = false;		// Флаг - Получены ли разрешения у пользователя на доступ к Email в FACEBOOK
	static public bool isEngagement = false;				// Нужна ли сейчас регистарции в FB

	static public List<UserPhoto> userPhoto = new List<UserPhoto>();	// Фотографии пользователей
	/// <summary>
	/// PhasesStack and TasksPhasesQueue are non-generic, so items come back as object and must be
	/// cast to the phase type.
	/// </summary>
	static public Stack PhasesStack = new Stack();	        // Последняя фаза состояния игры (ANIM, WAIT) для возврата из WAIT
	static public Queue TasksPhasesQueue = new Queue();	    // Фазы состояния игры (ANIM, WAIT) для последовательного исполнения

	static public List<int> scores = new List<int> ();				// Очки по всем левелам
	static public List<int> boosterlev = new List<int> ();			// Отметка бустеров по всем левелам

	/// <summary>
	/// Friend data is kept in separate lists. Code that treats one index as one friend must add and
	/// remove in every list together.
	/// </summary>
	static public List<string> friendId = new List<string> ();
	static public List<string> friendName = new List<string> ();
	static public List<string> friendPhoto = new List<string> ();
	static public List<int> friendBox = new List<int> ();           // Флажок того, что пользователь в коробке
	static public List<int> friendInvite = new List<int> ();        // Флажок того, что пользователъ имеет приглашения
	
	static public List<string> messageId = new List<string> ();
	static public List<int> messageType = new List<int> ();
	static public List<string> messageFromId = new List<string> ();
	static public List<string> messageFromName = new List<string> ();
	static public List<int> messageBox = new List<int> ();          // Флажок того, в коробке ли уже сообщение от данного пользователя

	static public List<string> topfriendId = new List<string> ();
	static public List<string> topfriendName = new List<string> ();
	static public List<string> topfriendScore = new List<string> ();
	static public List<int> topfriendBox = new List<int> ();        // Флажок того, что пользователь в коробке
	static public List<string> topfriendLevelId = new List<string> ();
	static public List<string> topfriendLevel = new List<string> ();
	
	static public List<string> InviteFriendId = new List<string> ();			// FBID тех, кому будем посылать приглашения
	static public List<string> InviteFriendName = new List<string> ();			// Имя тех, кому будем посылать приглашения
	static public List<string> InviteFriendPhoto = new List<string> ();			// Фотографии тех, кому будем посылать приглашения
	static public List<int> InviteFriendBox = new List<int> ();				        // Флажок того, в коробке ли уже приглашение для данного пользователя

	static public string SMGurl = "https://alrotrogames.com/serv/api/gserv";
	static public bool isNewLevelOpen;
	static public bool isWebBanner;
	static public int levScoresBefore;									// На каое место был до события

	// Получение высоты камеры
	public static float cameraHight() {
		// Orthographic size is half the visible height. For example, size 5.62 gives 11.24 world
		// units.
		return Camera.main.orthographicSize * 2;
	}
	
	// Получение ширины камеры
	public static float cameraWidth() {
		// Both branches compute size * 2 * aspect, so the width is the same in either orientation.
		if (Screen.height > Screen.width) {
			return Camera.main.orthographicSize * 2 * Camera.main.aspect;
		} else {
			return Camera.main.orthographicSize * Camera.main.aspect * 2;
		}
	}

	// Определение позиции объекта на экране камерой
	// obj 		- объект для которого нужно получить координату
	// percX 	- процент смещения по X (от левого края камеры)
	// percY	- процент смещения по Y (от нижнего края камеры)
	public static Vector3 objPositionCam(GameObject obj, float percX, float percY) {
		float leftX = Camera.main.transform.position.x - cameraWidth()/2;
		float bottomY = Camera.main.transform.position.y - cameraHight()/2;
		float rightX = leftX + cameraWidth();
		float topY = bottomY + cameraHight();
		
		// percX 0 is the left edge and 100 is the right edge; values outside 0..100 land off
		// screen. For example, camera x 0 and width 10 with percX 25 gives -5 + 2.5 = -2.5.
		float curX = leftX + percX/100*(rightX - leftX);
		float curY = bottomY + percY/100*(topY - bottomY);
		
		// z comes from the object, so its depth order does not change.
		return (new Vector3(curX, curY, obj.transform.position.z));
	}
	
	/// <summary>
	/// Matches the screen to the physical device orientation. Returns true only when it changed the
	/// orientation in this call. Returns false for FaceUp, FaceDown, Unknown, or when the screen
	/// already matches.
	/// </summary>
	public static bool ScreenRotationEvent() {
		if (Input.deviceOrientation == DeviceOrientation.Portrait && Screen.orientation != ScreenOrientation.Portrait) {
			Screen.orientation = ScreenOrientation.Portrait;
			return true;
		}
		
		if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown && Screen.orientation != ScreenOrientation.PortraitUpsideDown) {
			Screen.orientation = ScreenOrientation.PortraitUpsideDown;
			return true;
		}
		
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft) {
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			return true;
		}
		
		if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight) {
			Screen.orientation = ScreenOrientation.LandscapeRight;
			return true;
		}
		
		return false;
	}
	
	// Получение ориентации
	public static GameOrient ScreenOrient() {	
		
		// On mobile the reported screen orientation decides. Elsewhere the window shape decides,
		// and a square window counts as Landscape.
		if (isTouchable()) {
			if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
				return GameOrient.Portrait;
			} else {
				return GameOrient.Landscape;
			}	
		} else {
			if (Screen.height > Screen.width) {
				return GameOrient.Portrait;
			} else {
				return GameOrient.Landscape;
			}
		} 
	}
	
	// Назначить масштаб объекта пропорционально высоте камеры
	public static void SetObjScaleCameraHight(GameObject obj, float original_size) 
	{
		float camHigth = cameraHight();
		// Scales an object original_size units tall to fill the camera height. For example, height
		// 11.24 and original_size 11.36 gives about 0.99. An original_size of 0 gives infinity.
		float obj_scale_index = camHigth/original_size;
		obj.transform.localScale = new Vector3(obj_scale_index, obj_scale_index, obj_scale_index);
	}

	// Назначить масштаб объекта пропорционально ширине камеры
	public static void SetObjScaleCameraWidth(GameObject obj, float original_size) {
		float camWidth = cameraWidth();
		float obj_scale_index = camWidth/original_size;
		obj.transform.localScale = new Vector3(obj_scale_index, obj_scale_index, obj_scale_index);
	}
	
	// Определение позиции объекта по X на экране камерой без изменения масштаба объекта
	// percX 	- процент смещения по X (от левого края камеры)
	public static float objPositionCamX(float percX) {
		float leftX = Camera.main.transform.position.x - cameraWidth()/2;
		float rightX = leftX + cameraWidth();
		return leftX + percX/100*(rightX - leftX);
	}
	
	// Определение позиции объекта по Y на экране камерой без изменения масштаба объекта
	// percY	- процент смещения по Y (от нижнего края камеры)

	public static float objPositionCamY(float percY) {
		float bottomY = Camera.main.transform.position.y - cameraHight()/2;
		float topY = bottomY + cameraHight();
		return bottomY + percY/100*(topY - bottomY);
	}
	
	// Установка позиции и масштаба объекта для меню
	public static void SetMenuOrientScreen(GameObject obj)
	{
		float camHigth = cameraHight();
		// At camera height 11.36 the scale is exactly 1. For example, size 3.17 gives height 6.34
		// and a scale of about 0.56.
		float obj_scale_index = camHigth/11.36f;
		
		obj.transform.localScale = new Vector3(obj_scale_index, obj_scale_index, obj_scale_index);
		// Centres the object on the camera in x and y but keeps its own z.
		obj.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, obj.transform.position.z);
	}
	
	// Установка масштаба объекта
	public static void SetObjOrientScreen(GameObject obj)
	{
		float camHigth = cameraHight();
		float obj_scale_index = camHigth/11.36f;
		
		obj.transform.localScale = new Vector3(obj_scale_index, obj_scale_index, obj_scale_index);
	}

	public static Vector3 GetBoxScale()
	{
		GameOrient orient = ScreenOrient();
		float camWidth = cameraWidth();
		float camHigth = cameraHight();
		
		float obj_scale_index;
		// Portrait scales by camera height and landscape by camera width, both against 11.36.
		if (orient == GameOrient.Portrait) {
			obj_scale_index = camHigth/11.36f;
		} else {
			obj_scale_index = camWidth/11.36f;
		}
		
		return new Vector3(obj_scale_index, obj_scale_index, obj_scale_index);
	}

	// Определение типа устройства
	public static bool isTouchable() {
		// True on mobile platforms, which also makes ScreenOrient use the reported orientation.
		return Application.isMobilePlatform ? true : false;
	}
	
	// Добавление фотографии пользователя в общий список
	public static void AddUserPhoto(string id, Texture2D photo) {
		// Only the first photo for an id is kept; later photos for the same id are ignored.
		if (GetUserPhoto(id) == null) {
			userPhoto.Add (new UserPhoto (id, photo));
		}
	}

	// Получение фотографии пользователя в общего списка
	public static Texture2D GetUserPhoto(string id) {
		// Returns null when the id is not in the list.
		Texture2D ret = null;
		
		foreach (UserPhoto buf in userPhoto) {
			if (buf.id == id) {
				ret = buf.photo;
				break;
			}
		}	

		return ret;
	}

	// Получить спрайт из атласа по его имени
	// name_atlas - имя ссылочного файла в папке Resource (без расширения)
	// name_sprite - имя спрайта в атласе 
	public static Sprite getSpriteFromAtlas(string name_atlas, string name_sprite) {
		Sprite spr = null;
		// Loads every sprite of the atlas on each call. If several sprites share the name, the
		// last one wins; returns null when none matches.
		Sprite[] lSprites = Resources.LoadAll<Sprite>(name_atlas);
		for (int i = 0; i < lSprites.Length; i++)
		{
			if (lSprites[i].name == name_sprite)
			{
				spr = lSprites[i];
			}
			
		}
		return spr;
	}

	// Найти дочерний объект по имени объекта родительского объекта
	public static GameObject getChildObjectByName (GameObject parentobj, string namechild) {
		// Searches direct children and their children only; deeper descendants are not found.
		// Returns null for a null parent or no match.
		GameObject ret_obj = null;
		
		if (parentobj != null) {
			foreach (Transform child in parentobj.transform) {
				if (child.name == namechild) {
					ret_obj = child.gameObject;
					break;
				}
				else
				{
					foreach (Transform child2 in child.transform) {
						if (child2.name == namechild) {
							ret_obj = child2.gameObject;
							break;
						}

					}
				}
			}
		}
		
		return ret_obj;
	}
	
	public static GameObject getChildObjectFirst (GameObject parentobj) {
		// First child in transform order, or null when the parent is null or has no children.
		GameObject ret_obj = null;
		
		if (parentobj != null) {
			foreach (Transform child in parentobj.transform) {
				ret_obj = child.gameObject;
				break;
			}
		}
		
		return ret_obj;
	}

	public static void sendMessageToObject( string name_object, string name_method)
	{
		// GameObject.Find sees only active objects. When nothing is found, the message is dropped
		// without error.
		GameObject obj = GameObject.Find (name_object);
		if (obj != null) {
			obj.SendMessage(name_method);
		}
	}
	
	public static void sendMessageToObject( string name_object, string name_method, string message)
	{
		GameObject obj = GameObject.Find (name_object);
		if (obj != null) {
			obj.SendMessage(name_method, message);
		}
	}
	
	public static void sendMessageToObjectByTag( string tag_object, string name_method, string message)
	{
		GameObject obj = GameObject.FindWithTag (tag_object);
		if (obj != null) {
			obj.SendMessage(name_method, message);
		}
	}

	// Десериализация, возвращает ответ без тэгов
	public static string respDeserialize(WWW response) {
		string ret = string.Empty;
		// GetDictStrValue gives null for a missing key. Without this exact "CONTENT-TYPE" key the
		// result stays empty.
		string resptype = response.responseHeaders.GetDictStrValue("CONTENT-TYPE");
		if (resptype != null) {
			if (resptype.Contains("xml")) {
				var serializer = new XmlSerializer (typeof(getmodel));
				var stream = new System.IO.MemoryStream (response.bytes);
				var settings = new XmlReaderSettings ();
				// A null resolver keeps the reader from fetching external resources named in the
				// document.
				settings.XmlResolver = null;
				var reader = XmlReader.Create (stream, settings);
				// Deserialize throws when the root element or namespace differs from getmodel's.
				var result = serializer.Deserialize (reader) as getmodel;
				ret = result.resp;
			} else {
				// Any type without "xml" is read as a JSON object. A missing "resp" key or a
				// non-object body throws.
				var dict = Json.Deserialize (response.text) as Dictionary<string, object>;
				ret = (string)dict ["resp"];
			}
		}
		return ret;
	}
	
	// Проверка интернета, с задаваемой ссылкой
	public static bool CheckForInternetConnection()
	{
		// Blocks the calling thread. Any exception, including a timeout, yields false. Opening the
		// stream is enough; the body is never read.
		try
		{	   
			using (var client = new WebClient())
			{
				using (var stream = client.OpenRead("http://www.alrotrogames.com/coins1.html"))
				{
					return true;
				}
			}
		}
		catch
		{
			return false;
		}
	}
	
	// расчитать переднюю плоскость
	public static float zLayer (int layer) {
		// Layers 1..5 map to z -0.1..-0.5, closer to a camera at negative z such as the map camera
		// at -10. Any other layer gives 0.
		float ret = 0;
		if (layer == 1)
			ret = -0.1f;
		if (layer == 2)
			ret = -0.2f;
		if (layer == 3)
			ret = -0.3f;
		if (layer == 4)
			ret = -0.4f;
		if (layer == 5)
			ret = -0.5f;
		
		return ret;
	}
	
	// расчитать середину между координатами
	public static float GetMiddleCoord(float a, float b) {
		float ret ;
		// Every branch equals (a + b) / 2. For example, a 4 and b 2 gives 2 + 1 = 3.
		if (a == b) {
			ret = a;
		} else if (a < b) {
			ret = a + (b-a)/2;
		} else {
			ret = b + (a-b)/2;
		}
		return ret;
	}
	
	// сравнение первой позиции и второй по оси Х в диапазоне заданной разницы (обновленный метод!)
	public static bool PositionLargerX(Vector3 position1, Vector3 position2, float diff) {
		// True only when position1 is right of position2 by at least diff; diff 0 reduces to a
		// plain greater-than.
		if (position1.x > position2.x && Mathf.Abs(position1.x - position2.x) >= diff) {
			return true;
		} else {
			return false;
		}
	}
	
	// сравнение первой позиции и второй по оси Y в диапазоне заданной разницы (обновленный метод!)
	public static bool PositionLargerY(Vector3 position1, Vector3 position2, float diff) {
		if (position1.y > position2.y && Mathf.Abs(position1.y - position2.y) >= diff) {
			return true;
		} else {
			return false;
		}
	}

	// Получить объект-контроллер GameController 
	public static GameController gameController() {
		// These lookups run GameObject.Find on every call. They throw NullReferenceException when
		// the named object is absent or inactive.
		return (GameObject.Find("GameController")).GetComponent<GameController>();
	}

	public static Round currentRound() {
		return gameController().curRound.GetComponent<Round>();
	}
	
	public static GameObject gameControllerObj() {
		return (GameObject.Find("GameController"));
	}
	
	// Получить объект-контроллер DataController 
	public static DataController dataController() {
		return (GameObject.Find("DataController")).GetComponent<DataController>();
	}
	
	// Получить объект-контроллер AnalyticsController 
	public static AnalyticsController analyticsController() {
		return (GameObject.Find("AnalyticsController")).GetComponent<AnalyticsController>();
	}
	
	// Получить объект-контроллер InterfaceController 
	public static InterfaceController interfaceController() {
		return (GameObject.Find("InterfaceController")).GetComponent<InterfaceController>();
	}
	
	// Получить объект hudMoves 
	public static GameObject hudMovesObj() {
		return (GameObject.Find("Hud_moves"));
	}

	// Получить объект hudMoves 
	public static HudMoves hudMoves() {
		return (GameObject.Find("Hud_moves")).GetComponent<HudMoves>();
	}

	// Получить объект hudTarget
	public static HudTarget hudTarget() {
		return (GameObject.Find("Hud_target")).GetComponent<HudTarget>();
	}
	
	// Получить объект hudBosters
	public static HudBosters hudBosters() {
		return (GameObject.Find("Hud_boosters")).GetComponent<HudBosters>();
	}
	
	// Получить объект объект карты map
	public static Map map() {
		return (GameObject.Find("Map")).GetComponent<Map>();
	}
	
	// Получить объект объект меню hudMap
	public static HudMap hudMap(string s) {
		// Name is built as "hud_" + s; for example, s "map" looks up "hud_map".
		return (GameObject.Find("hud_"+s)).GetComponent<HudMap>();
	}

	// Проиграть изменения звука
	public static void playSound (GameObject obj){
		// Plays only when the stored sound state is exactly 1.
		if (dataController().GetSoundState() == 1 && obj != null) {
			obj.audio.Play();
		}
	}

	// Метод расширения для получения значения string по ключу из Dictionary<string, string>
	public static string GetDictStrValue(this Dictionary<string, string> dict, string key)
	{
		string ret = string.Empty;
		// TryGetValue sets ret to null on a missing key, so callers get null, not string.Empty.
		dict.TryGetValue(key,out ret);
		return ret;
	}

	// Serializes an object.
	// Сериализации
	public static void SerializeToXmlFile<T>(string namefile, T item)
	{
		// Path is persistentDataPath/namefile.xml. FileMode.Create replaces any existing file.
		System.IO.FileStream fs = new System.IO.FileStream(Application.persistentDataPath + "/" + namefile + ".xml", System.IO.FileMode.Create);
		var serializer = new XmlSerializer(typeof(T));
		serializer.Serialize(fs, item);
		fs.Close();
	}
	
	// Deserializes an xml file into an object list
	// Десериализации
	public static void DeserializeFromXmlFile<T>(string namefile, out T item)
	{
		// FileMode.Open throws when the file does not exist. The stream is closed even if
		// deserialization throws.
		System.IO.FileStream fs = new System.IO.FileStream(Application.persistentDataPath + "/" + namefile + ".xml", System.IO.FileMode.Open);
		try {
			var serializer = new XmlSerializer(typeof(T));
			item = (T)serializer.Deserialize(fs);
		} finally {
			fs.Close();
		}
	}
	
	// Random Except - получить случайное число, кроме, некоторых 
	public static int RandomExcept(int min, int max, params int[] except)
		{
		// Integer Random.Range excludes max, so results lie in min..max-1. except must leave at
		// least one value in that range, or the loop never ends.
		int number = Random.Range(min, max);
		var list = new List<int>(except);
		bool do_again =  list.Contains(number);
		while (do_again) {
			number = Random.Range(min, max);
			do_again =  list.Contains(number);
		}
		return number;
		}

	// Для отладки - перевод  в Unicode
	public static string GetUnicodeString(string str)
	       {
		byte[] bytes = Encoding.Unicode.GetBytes(str);
		string unicodeString = string.Empty;
		foreach (byte b in bytes) {
			unicodeString += string.Format("{0}{1}", "\\u", b.ToString("X"));
		}
		return unicodeString;
	}

}
