/*
 * Keeps small pieces of game state in separate XML files under Application.persistentDataPath:
 * energy, coins, per-level scores, sound and music flags, booster counts, advertising parameters,
 * URLs and banners, an engagement timestamp, extra named parameters and location records. Each
 * file is created with defaults the first time it is read or written. Most setters read the
 * current values, close the reader, reload the document, clear the root, rebuild its children and
 * write it back with File.CreateText. Methods taking a ServDelegate hand their result back in a
 * DataResult; the coroutines ending in Serv post a comma-joined paramstr form field with WWW and
 * report through the same callback. SetScore starts one of them when FB.IsLoggedIn is true, and
 * energy changes reschedule a local notification.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class DataController : MonoBehaviour
{
	/// <summary>
	/// Callback that each ServDelegate-taking method invokes once with its result. Local methods
	/// call it synchronously; Serv coroutines call it only after their request has finished.
	/// </summary>
	public delegate void ServDelegate (DataResult servresp);

	private void Start ()
	{
	}
		
	private void Update ()
	{
	}

	#region Energy

	/// <summary>
	/// Writes a fresh Energy.xml with count 5 and the current time as its date, replacing any file
	/// at that path. In the shown code it is called only when the file is missing.
	/// </summary>
	public void CreateEnergyXml ()
	{
		string path = Application.persistentDataPath + "/Energy.xml";

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("energy"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement count;
		count = doc.CreateElement ("count");
		// 5 is also the upper bound that SetEnergyCount clamps to, so a new file starts full.
		count.InnerText = (5).ToString ();
		root.AppendChild (count);

		XmlElement date;
		date = doc.CreateElement ("date");
		// The date is stored as DateTime.Now.ToString() in the current culture. SetEnergyCount and
		// GetEnergyCount read it back only as plain text and never parse it.
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		doc.Save (path);
	}

	/// <summary>
	/// Adds count_plus to the stored energy (a negative value spends it), clamps the sum to 0..5
	/// and rewrites count and date. It then calls the callback and reschedules the refill
	/// notification from the new count.
	/// </summary>
	public void SetEnergyCount (int count_plus, ServDelegate sdelegate)
	{
		string path = Application.persistentDataPath + "/Energy.xml";

		if (!File.Exists (path)) {
			CreateEnergyXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("count");
		// Item(0) takes the first count element; the file is expected to hold exactly one.
		int count = int.Parse (nodes.Item (0).InnerText);

		XmlNodeList nodes_date = doc.GetElementsByTagName ("date");
		string dt = nodes_date.Item (0).InnerText;

		// The date is reset to now only when a full count of 5 starts to drop, or when a count
		// below 5 gains; otherwise the stored date is carried over. Example: count 5 with
		// count_plus -1 stamps now, while count 3 with count_plus -1 keeps the old date.
		if ((count == 5 && count_plus < 0) || (count < 5 && count_plus > 0)) {
			dt = System.DateTime.Now.ToString (); 
		}
		// Closing the reader releases the file before it is loaded again and then truncated by
		// File.CreateText below.
		reader.Close ();

		// The result is clamped to 0..5. Example: count 4 with count_plus 3 gives 7, stored as 5;
		// count 1 with count_plus -2 gives -1, stored as 0.
		int countnew = count + count_plus;
		if (countnew < 0) {
			countnew = 0;
		}
		if (countnew >= 5) {
			countnew = 5;
		}

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		// RemoveAll drops both children, so count and date must both be re-added. Later reads rely
		// on Item(0) of each tag being present.
		root.RemoveAll ();
		XmlElement newcount; 
		newcount = doc1.CreateElement ("count");
		newcount.InnerText = countnew.ToString ();
		root.AppendChild (newcount);

		XmlElement date;
		date = doc1.CreateElement ("date");
		date.InnerText = dt;
		root.AppendChild (date);

		// File.CreateText truncates the file, so the saved document fully replaces the old
		// contents.
		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();

		DataResult sdata = new DataResult ();
		sdata.resp = "true";

		// resp is always "true" here, and the callback runs before the notification is
		// rescheduled.
		sdelegate (sdata);


		// Existing local notifications are cleared first, so only one refill notification is
		// pending at a time. This needs an object named PushController carrying a
		// PushNotificationsAndroid component in the scene.
		PushNotificationsAndroid push = GameObject.Find ("PushController").GetComponent<PushNotificationsAndroid> ();
		push.clearLocalNotifications ();
		// Each missing point counts 15 minutes, in seconds. GetEnergyCountXml rereads the file
		// just written, so the clamped count is used. Example: stored count 3 gives (5 - 3) * 15 *
		// 60 = 1800 seconds; at 5 the delay is 0 and nothing is scheduled.
		int timer_delay = (5 - GetEnergyCountXml ()) * 15 * 60; 
		if (timer_delay > 0) {
			push.scheduleLocalNotification ("Your lives are now recharged. Enjoy!", timer_delay);
		}
	}

	//пример запроса на сервер
	IEnumerator SetEnergyCountServ ( int count, ServDelegate sdelegate)
	{
		// paramstr is a leading constant followed by Base.idGame, FB.UserId, the count and the
		// current time, all comma-joined. The raw response text goes back in resp without parsing.
		var form = new WWWForm ();
		string par = "9" + "," + Base.idGame + "," + FB.UserId + "," + count + "," + System.DateTime.Now.ToString ();
		form.AddField ("paramstr", par);
		// Create a download object
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;

		DataResult sdata = new DataResult ();
		sdata.resp = connect.text;

		sdelegate (sdata);
	}

	/// <summary>
	/// Returns only the stored energy count, creating the default file (count 5) if it is missing.
	/// Unlike GetEnergyCount it does not touch Base or call a callback.
	/// </summary>
	public int GetEnergyCountXml ()
	{
		string path = Application.persistentDataPath + "/Energy.xml";

		if (!File.Exists (path)) {
			CreateEnergyXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("count");
		int count = int.Parse (nodes.Item (0).InnerText);

		reader.Close ();

		return count;
	}

	/// <summary>
	/// Reads count and date from Energy.xml, copies them into Base.count_energy and
	/// Base.date_energy, and passes the same values in the DataResult.
	/// </summary>
	public void GetEnergyCount (ServDelegate sdelegate)
	{
		string path = Application.persistentDataPath + "/Energy.xml";

		if (!File.Exists (path)) {
			CreateEnergyXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("count");
		int count = int.Parse (nodes.Item (0).InnerText);
		XmlNodeList nodesdate = doc.GetElementsByTagName ("date");
		string dt = nodesdate.Item (0).InnerText;

		reader.Close ();

		Base.count_energy = count;
		Base.date_energy = dt;

		DataResult sdata = new DataResult ();
		sdata.energy_count = Base.count_energy;
		sdata.energy_date = Base.date_energy;

		sdelegate (sdata);
	}

	//пример запроса на сервер
	IEnumerator GetEnergyCountServ ( ServDelegate sdelegate)
	{
		// paramstr is a leading constant, Base.idGame, FB.UserId and the current time.
		var form = new WWWForm ();
		string par = "8" + "," + Base.idGame + "," + FB.UserId + "," + System.DateTime.Now.ToString ();
		form.AddField ("paramstr", par);
		// Create a download object
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;

		// The reply is decoded by Base.respDeserialize and split on commas into count and date.
		// Any exception, including a short or non-numeric reply, sets Base to a count of 0 and a
		// fixed date string before the callback runs.
		try {
			string resp = Base.respDeserialize (connect);

			string[] energy = resp.Split (new char[]{ ',' });
			Base.count_energy = int.Parse (energy [0]);
			Base.date_energy = energy [1];
		} catch {
			Base.count_energy = 0;
			Base.date_energy = "1/1/2001 12:50:00 AM";
		}

		DataResult sdata = new DataResult ();
		sdata.energy_count = Base.count_energy;
		sdata.energy_date = Base.date_energy;

		sdelegate (sdata);
	}
	#endregion

	#region Coins

	/// <summary>
	/// Coins live in Vv.xml as a single count element starting at 5, with no date element.
	/// </summary>
	public void CreateCoinsXml ()
	{
		string path = Application.persistentDataPath + "/Vv.xml";

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("energy"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement count;
		count = doc.CreateElement ("count");
		count.InnerText = (5).ToString ();
		root.AppendChild (count);

		doc.Save (path);
	}

	public void SetCoinsCount (int count_plus, ServDelegate sdelegate)
	{
		string path = Application.persistentDataPath + "/Vv.xml";

		if (!File.Exists (path)) {
			CreateCoinsXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument

		XmlNodeList nodes = doc.GetElementsByTagName ("count");
		int count = int.Parse (nodes.Item (0).InnerText);
		reader.Close ();

		// Unlike energy, the coin total is neither clamped nor date-stamped; the stored value is
		// simply count + count_plus. Example: stored 5 with count_plus -7 writes -2.
		int countnew = count + count_plus;
		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		// RemoveAll leaves the root empty, and only the new count element is put back.
		root.RemoveAll ();
		XmlElement newcount; 
		newcount = doc1.CreateElement ("count");
		newcount.InnerText = countnew.ToString ();
		root.AppendChild (newcount);

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();

		DataResult sdata = new DataResult ();
		sdata.resp = "true";

		sdelegate (sdata);
	}

	//пример запроса на сервер
	IEnumerator SetCoinsCountServ ( int count, ServDelegate sdelegate)
	{
		// paramstr is a leading constant, Base.idGame, FB.UserId and the count, with no timestamp.
		// The raw response is returned in resp.
		var form = new WWWForm ();
		string par = "11" + "," + Base.idGame + "," + FB.UserId + "," + count;
		form.AddField ("paramstr", par);
		// Create a download object
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;

		DataResult sdata = new DataResult ();
		sdata.resp = connect.text;

		sdelegate (sdata);
	}

	/// <summary>
	/// Passes the stored coin count in coins_count; Base is not updated here, unlike
	/// GetEnergyCount.
	/// </summary>
	public void GetCoinsCount (ServDelegate sdelegate)
	{
		string path = Application.persistentDataPath + "/Vv.xml";

		if (!File.Exists (path)) {
			CreateCoinsXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("count");
		int count = int.Parse (nodes.Item (0).InnerText);

		reader.Close ();

		DataResult sdata = new DataResult ();
		sdata.coins_count = count;


		sdelegate (sdata);
	}

	//пример запроса на сервер
	IEnumerator GetCoinsCountServ ( ServDelegate sdelegate)
	{
		var form = new WWWForm ();
		string par = "10" + "," + Base.idGame + "," + FB.UserId;
		form.AddField ("paramstr", par);
		// Create a download object
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;

		DataResult sdata = new DataResult ();
		// The first comma-separated field is parsed as the coin count; any failure reports 0.
		try {
			string resp = Base.respDeserialize (connect);

			string[] coins = resp.Split (new char[]{ ',' });
			sdata.coins_count = int.Parse (coins [0]);
		} catch {
			sdata.coins_count =  0;
		}
			
		sdelegate (sdata);

	}	
	#endregion

	#region Scores
	/// <summary>
	/// Builds a score file whose levels element holds 100 level elements, all 0. Scores.xml,
	/// Scores2.xml and Scores3.xml each hold one block of 100 levels with this layout.
	/// </summary>
	public void CreateScoreXml (string path)
	{
		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument

		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ

		XmlElement root;
		root = doc.CreateElement ("score"); // Создадим корневой элемент документа
		doc.AppendChild (root);

		XmlElement rootscore;
		rootscore = doc.CreateElement ("levels");
		root.AppendChild (rootscore);

		for (int i = 0; i < 100; i++) {
			XmlElement newscore;
			newscore = doc.CreateElement ("level");
			newscore.InnerText = (0).ToString ();

			rootscore.AppendChild (newscore);
		}

		doc.Save (path);
	}

	/// <summary>
	/// Always saves locally first. When FB.IsLoggedIn is true, the callback comes later from
	/// SetScoreServ with the server text; otherwise it is called at once with resp "true".
	/// </summary>
	public void SetScore (int levelnum, int scorenew, ServDelegate sdelegate)
	{
		SetScoreXml (levelnum, scorenew);

		if (FB.IsLoggedIn) {
			//адаптация к серверным данным
			StartCoroutine (SetScoreServ (levelnum, scorenew, sdelegate));
		} else {
			DataResult sdata = new DataResult ();
			sdata.resp = "true";

			sdelegate (sdata);
		}
	}

	//пример запроса на сервер
	IEnumerator SetScoreServ (int levelnum, int scorenew, ServDelegate sdelegate)
	{
		// Create a form object for sending high score data to the server
		var form = new WWWForm ();
		// Sends a leading constant, Base.idGame, FB.UserId, the level number and the score to
		// Base.SMGurl. The raw response goes back in resp.
		string par = "2" + "," + Base.idGame.ToString () + "," + FB.UserId + "," + levelnum + "," + scorenew;
		form.AddField ("paramstr", par);
		// Create a download object
		var connect = new WWW (Base.SMGurl, form);

		yield return connect;

		DataResult sdata = new DataResult ();
		sdata.resp = connect.text;

		sdelegate (sdata);
	}

	/// <summary>
	/// Keeps the best score for each level. Levels up to 100 use Scores.xml, 101-200 use
	/// Scores2.xml and 201-300 use Scores3.xml, and the slot inside the file is (levelnum - 1) %
	/// 100. Example: levelnum 150 picks Scores2.xml slot 49; levelnum 1 picks Scores.xml slot 0.
	/// </summary>
	public void SetScoreXml (int levelnum, int scorenew)
	{
		//scores
		List<string> scorelist = new List<string> ();
		string path = string.Empty;
		if (levelnum <= 100) {
			path = Application.persistentDataPath + "/Scores.xml";
		} else if (levelnum >= 101 && levelnum <= 200) {
			path = Application.persistentDataPath + "/Scores2.xml";
		} else if (levelnum >= 201 && levelnum <= 300) {
			path = Application.persistentDataPath + "/Scores3.xml";
		}

		if (!File.Exists (path)) {
			CreateScoreXml (path);
		}

		XmlReader reader1 = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (reader1);// загружаем его содержимое в XmlDocument
		// Every level value is copied out as a string first, because the root is cleared before
		// the new document is built.
		XmlNodeList nodesscore = doc1.GetElementsByTagName ("level");
		for (int i = 0; i < nodesscore.Count; i++) {
			scorelist.Add (nodesscore.Item (i).InnerText);
		}

		reader1.Close ();


		XmlDocument doc2 = new XmlDocument ();
		doc2.Load (path);

		XmlElement root = doc2.DocumentElement; 
		root.RemoveAll ();

		XmlElement rootscore;
		rootscore = doc2.CreateElement ("levels");

		// Rewrites every level in the original order. Only the target slot can change, and only
		// when scorenew is strictly greater: stored 1200 with scorenew 900 or 1200 stays 1200,
		// while scorenew 1500 stores 1500.
		for (int i = 0; i < scorelist.Count; i++) {
			var newscore = doc2.CreateElement ("level");
			int scrnew;
			if (i == (levelnum - 1) % 100 && scorenew > int.Parse (scorelist [i])) {
				scrnew = scorenew;
			} else {
				scrnew = int.Parse (scorelist [i]);
			}
			newscore.InnerText = scrnew.ToString ();

			rootscore.AppendChild (newscore);
		}
		// The new levels element is attached only after its children are added. The number of
		// slots stays whatever the file already had.
		root.AppendChild (rootscore);

		StreamWriter writer1 = File.CreateText (path);
		doc2.Save (writer1);
		writer1.Close ();

	}

	public void GetScore (int levelnum, ServDelegate sdelegate)
	{
		DataResult sdata = new DataResult ();
		// Reads from the local file only, through GetScoreXml, and passes the result in score.
		sdata.score = GetScoreXml (levelnum);

		sdelegate (sdata);
	}

	//пример запроса на сервер
	IEnumerator GetScoreServ ( int levelnum, ServDelegate sdelegate)
	{
		var form = new WWWForm ();
		string par = "3" + "," + Base.idGame.ToString () + "," + FB.UserId + "," + levelnum;
		form.AddField ("paramstr", par);
		// Create a download object
		var connect = new WWW (Base.SMGurl, form);

		yield return connect;
			
		DataResult sdata = new DataResult (); 
		try {
			// The first comma-separated field is taken as the score; any failure reports 0.
			string resp = Base.respDeserialize (connect);

			string[] scores = resp.Split (new char[]{ ',' });
			sdata.score = int.Parse (scores [0]);
		} catch {
			sdata.score = 0;
		}
	

		sdelegate (sdata);
	}



	/// <summary>
	/// Uses the same file choice and (levelnum - 1) % 100 slot as SetScoreXml. Returns 0 when the
	/// slot index is beyond the number of level elements.
	/// </summary>
	public int GetScoreXml (int levelnum)
	{
		int score = 0;
		string path = string.Empty;
		if (levelnum <= 100) {
			path = Application.persistentDataPath + "/Scores.xml";
		} else if (levelnum >= 101 && levelnum <= 200) {
			path = Application.persistentDataPath + "/Scores2.xml";
		} else if (levelnum >= 201 && levelnum <= 300) {
			path = Application.persistentDataPath + "/Scores3.xml";
		}

		if (!File.Exists (path)) {
			CreateScoreXml (path);
		}

		XmlReader reader1 = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (reader1);// загружаем его содержимое в XmlDocument
		XmlNodeList nodesscore = doc1.GetElementsByTagName ("level");
		for (int i = 0; i < nodesscore.Count; i++) {
			if (i == (levelnum - 1) % 100) {
				score = int.Parse (nodesscore.Item (i).InnerText);
				break;
			}
		}

		reader1.Close ();

		return score;
	}

	/// <summary>
	/// part 1, 2 or 3 selects the files for levels 1-100, 101-200 and 201-300. The values are
	/// appended to sdata.scores in file order, so index i holds level (part - 1) * 100 + i + 1.
	/// Example: part 2, index 0 is level 101.
	/// </summary>
	public void GetScores (int part, ServDelegate sdelegate)
	{
		DataResult sdata = new DataResult ();

		string path = string.Empty;
		if (part == 1) {
			path = Application.persistentDataPath + "/Scores.xml";
		} else if (part == 2) {
			path = Application.persistentDataPath + "/Scores2.xml";
		} else if (part == 3) {
			path = Application.persistentDataPath + "/Scores3.xml";
		}

		if (!File.Exists (path)) {
			CreateScoreXml (path);
		}

		XmlReader reader1 = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (reader1);// загружаем его содержимое в XmlDocument
		XmlNodeList nodesscore = doc1.GetElementsByTagName ("level");
		for (int i = 0; i < nodesscore.Count; i++) {
			sdata.scores.Add (int.Parse (nodesscore.Item (i).InnerText));

		}
		sdata.partscore = part;
		reader1.Close ();

		sdelegate (sdata);
	}

	//пример запроса на сервер
	IEnumerator GetScoresServ ( int part, ServDelegate sdelegate)
	{
		var form = new WWWForm ();
		// Here part comes before FB.UserId in paramstr, while the other requests put the user id
		// third.
		string par = "4" + "," + Base.idGame.ToString () + "," + part + "," + FB.UserId;
		form.AddField ("paramstr", par);
		// Create a download object
		var connect = new WWW (Base.SMGurl, form);

		yield return connect;

		DataResult sdata = new DataResult ();

		// Each comma-separated value is parsed into sdata.scores in order. If one fails, the
		// exception is swallowed, keeping the values parsed so far and leaving partscore unset.
		try {
			string resp = Base.respDeserialize (connect);

			string[] scores = resp.Split (new char[]{ ',' });
			int count = scores.Length;
			for (int i = 0; i < count; i++) {
				sdata.scores.Add (int.Parse (scores [i]));
			}
			sdata.partscore = part;
		} catch {
		}
			
		sdelegate (sdata);
	}
	#endregion

	#region Settings

	/// <summary>
	/// Settings.xml starts with sound and music both set to 1.
	/// </summary>
	public void CreateSettingsXml ()
	{
		string path = Application.persistentDataPath + "/Settings.xml";

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("settings"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement sound;
		sound = doc.CreateElement ("sound");
		sound.InnerText = (1).ToString ();
		root.AppendChild (sound);

		XmlElement music;
		music = doc.CreateElement ("music");
		music.InnerText = (1).ToString ();
		root.AppendChild (music);

		doc.Save (path);
	}


	public int GetMusicState ()
	{
		string path = Application.persistentDataPath + "/Settings.xml";

		if (!File.Exists (path)) {
			CreateSettingsXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("music");
		// The flag is returned as stored, with no range check.
		int musicstate = int.Parse (nodes.Item (0).InnerText);

		reader.Close ();

		return musicstate;
	}

	public int GetSoundState ()
	{
		string path = Application.persistentDataPath + "/Settings.xml";

		if (!File.Exists (path)) {
			CreateSettingsXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("sound");
		int soundstate = int.Parse (nodes.Item (0).InnerText);

		reader.Close ();

		return soundstate;
	}




	/// <summary>
	/// The root is cleared, so the current sound value is read first with GetSoundState and written
	/// back after the new music value. SetSoundState mirrors this. The readers find elements by tag
	/// name, so the child order does not matter to them.
	/// </summary>
	public void SetMusicState (int state)
	{
		string path = Application.persistentDataPath + "/Settings.xml";
		if (!File.Exists (path)) {
			CreateSettingsXml ();
		}


		int sound = GetSoundState ();

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement music; 
		music = doc1.CreateElement ("music");
		music.InnerText = state.ToString ();
		root.AppendChild (music);

		XmlElement newsound; 
		newsound = doc1.CreateElement ("sound");
		newsound.InnerText = sound.ToString ();
		root.AppendChild (newsound);

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();
	}



	public void SetSoundState (int state)
	{
		string path = Application.persistentDataPath + "/Settings.xml";
		if (!File.Exists (path)) {
			CreateSettingsXml ();
		}


		// The music value must be captured before RemoveAll, or it would be lost when the settings
		// file is rebuilt.
		int musicstate = GetMusicState ();

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement music; 
		music = doc1.CreateElement ("music");
		music.InnerText = musicstate.ToString ();
		root.AppendChild (music);
		XmlElement sound; 
		sound = doc1.CreateElement ("sound");
		sound.InnerText = state.ToString ();
		root.AppendChild (sound);

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();
	}
	#endregion

	#region Booster

	/// <summary>
	/// Each booster number has its own file; for example, num_booster 2 uses Booster2.xml. A new
	/// file starts with count 1 and the current time.
	/// </summary>
	public void CreateBoosterXml (int num_booster)
	{
		string name = "/Booster" + num_booster.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("booster"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement count;
		count = doc.CreateElement ("count");
		count.InnerText = (1).ToString ();
		root.AppendChild (count);

		XmlElement date;
		date = doc.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		doc.Save (path);
	}




	/// <summary>
	/// count is added to the stored value, not assigned, and is not clamped. Example: stored 1 with
	/// count -1 becomes 0; with count 2 it becomes 3. The date is set to now on every call.
	/// </summary>
	public void SetBoosterCount (int num_booster, int count, ServDelegate sdelegate)
	{
		string name = "/Booster" + num_booster.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		if (!File.Exists (path)) {
			CreateBoosterXml (num_booster);
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument

		XmlNodeList nodes = doc.GetElementsByTagName ("count");
		int cnt = int.Parse (nodes.Item (0).InnerText);
		reader.Close ();

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement newcount; 
		newcount = doc1.CreateElement ("count");
		newcount.InnerText = (cnt + count).ToString ();
		root.AppendChild (newcount);

		XmlElement date;
		date = doc1.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();

		DataResult sdata = new DataResult ();
		sdata.resp = "true";

		sdelegate (sdata);
	}

	IEnumerator SetBoosterCountServ ( int num_booster, int count, ServDelegate sdelegate)
	{
		// paramstr is a leading constant, Base.idGame, FB.UserId, the booster number, count and
		// the current time. The raw response is returned in resp.
		var form = new WWWForm ();

		string par = "17" + "," + Base.idGame + "," + FB.UserId + "," + num_booster + "," + count + "," + System.DateTime.Now.ToString ();
		form.AddField ("paramstr", par);
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;

		DataResult sdata = new DataResult ();
		sdata.resp = connect.text;

		sdelegate (sdata);
	}



	public void GetBoosterCount (int num_booster, ServDelegate sdelegate)
	{
		string name = "/Booster" + num_booster.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		if (!File.Exists (path)) {
			CreateBoosterXml (num_booster);
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("count");
		int count = int.Parse (nodes.Item (0).InnerText);

		XmlNodeList nodesDate = doc.GetElementsByTagName ("date");
		string dt = nodesDate.Item (0).InnerText;

		reader.Close ();

		// The values go into Base.booster_count and Base.booster_date at index num_booster as well
		// as into the result. num_booster must therefore be a valid index for those arrays and for
		// the DataResult ones.
		Base.booster_count [num_booster] = count;
		Base.booster_date [num_booster] = dt;

		DataResult sdata = new DataResult ();

		sdata.booster_count [num_booster] = count;
		sdata.booster_date [num_booster] = dt;

		sdelegate (sdata);
	}


	IEnumerator GetBoosterCountServ (int num_booster, ServDelegate sdelegate)
	{
		var form = new WWWForm ();

		string par = "16" + "," + Base.idGame + "," + FB.UserId + "," + num_booster + "," + System.DateTime.Now.ToString ();
		form.AddField ("paramstr", par);
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;
			
		// Expects "count,date" after Base.respDeserialize. On any failure this booster's entry in
		// Base falls back to count 0 and a fixed date string, and the callback receives those
		// values.
		try {
			string resp = Base.respDeserialize (connect);

			string[] booster = resp.Split (new char[]{ ',' });
			Base.booster_count [num_booster] = int.Parse (booster [0]);
			Base.booster_date [num_booster] = booster [1];
		} catch {
			Base.booster_count [num_booster] = 0;
			Base.booster_date [num_booster] = "1/1/2001 12:50:00 AM";
		}
			
		DataResult sdata = new DataResult ();

		sdata.booster_count [num_booster] = Base.booster_count [num_booster];
		sdata.booster_date [num_booster] = Base.booster_date [num_booster];

		sdelegate (sdata);
	}
	#endregion

	#region Adv
	/// <summary>
	/// The default param is "50,2,4,50,50", except places 1, 2 and 3, which get "100,4,100". The
	/// string is stored as is and never parsed here.
	/// </summary>
	public void createAdvXml (int num_place)
	{//Params by default "50,2,4,50,50"
		string name = "/Adv" + num_place.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("adv"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement newparam;
		newparam = doc.CreateElement ("param");
		string param = "50,2,4,50,50";
		if (num_place == 1) {
			param = "100,4,100";
		}
		if (num_place == 2) {
			param = "100,4,100";
		}
		if (num_place == 3) {
			param = "100,4,100";
		}
		newparam.InnerText = param;
		root.AppendChild (newparam);

		XmlElement date;
		date = doc.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		doc.Save (path);
	}

	/// <summary>
	/// Stores the given param string unchanged and stamps the date with now, so getAdvDate reports
	/// when the parameters were last set or created.
	/// </summary>
	public void setAdvParams (int num_place, string param)
	{
		string name = "/Adv" + num_place.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		if (!File.Exists (path)) {
			createAdvXml (num_place);
		}

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement newparam; 
		newparam = doc1.CreateElement ("param");
		newparam.InnerText = param;
		root.AppendChild (newparam);

		XmlElement date;
		date = doc1.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();
	}

	/// <summary>
	/// Returns the date text of the given place's Adv file, creating the file with defaults first
	/// if it is missing.
	/// </summary>
	public string getAdvDate (int num_place)
	{
		string param = string.Empty;

		string name = "/Adv" + num_place.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		if (!File.Exists (path)) {
			createAdvXml (num_place);
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("date");
		param = nodes.Item (0).InnerText;
		reader.Close ();

		return param;
	}

	/// <summary>
	/// Returns the raw comma-separated param string; it is not split here.
	/// </summary>
	public string getAdvParams (int num_place)
	{
		string param = string.Empty;

		string name = "/Adv" + num_place.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		if (!File.Exists (path)) {
			createAdvXml (num_place);
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("param");
		param = nodes.Item (0).InnerText;
		reader.Close ();

		return param;
	}

	/// <summary>
	/// AdvSelf files are kept apart from the Adv ones and hold a single param, "1,100" by default,
	/// plus a creation date.
	/// </summary>
	public void createAdvSelfXml (int num_place)
	{//Params by default "1,100"
		string name = "/AdvSelf" + num_place.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("adv"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement param;
		param = doc.CreateElement ("param");
		string paramstr = "1,100";
		param.InnerText = paramstr;
		root.AppendChild (param);

		XmlElement date;
		date = doc.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		doc.Save (path);
	}

	/// <summary>
	/// Replaces the AdvSelf param string as given and stamps the date with now.
	/// </summary>
	public void setAdvSelfParams (int num_place, string param)
	{
		string name = "/AdvSelf" + num_place.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		if (!File.Exists (path)) {
			createAdvSelfXml (num_place);
		}

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement newparam; 
		newparam = doc1.CreateElement ("param");
		newparam.InnerText = param;
		root.AppendChild (newparam);

		XmlElement date;
		date = doc1.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();
	}

	public string getAdvSelfParams (int num_place)
	{
		string param = string.Empty;

		string name = "/AdvSelf" + num_place.ToString () + ".xml";
		string path = Application.persistentDataPath + name;

		if (!File.Exists (path)) {
			createAdvSelfXml (num_place);
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("param");
		param = nodes.Item (0).InnerText;
		reader.Close ();

		return param;
	}
	#endregion

	#region AdvUrls
	/// <summary>
	/// AdvUrl.xml starts with one url element nested under levels, so idgame 1 in getAdvUrl reads
	/// it.
	/// </summary>
	public void createAdvUrlXml ()
	{
		string path = Application.persistentDataPath + "/AdvUrl.xml";

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("adv"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement root_nums;
		root_nums = doc.CreateElement ("levels");
		root.AppendChild (root_nums);
		XmlElement param;
		param = doc.CreateElement ("url");
		param.InnerText = "market://details?id=com.belvanor.candysplashmaniase";
		root_nums.AppendChild (param);

		doc.Save (path);
	}

	/// <summary>
	/// Rebuilds the list with one url element per array entry, in array order, under a urls
	/// element. An empty array leaves no url elements, so getAdvUrl then returns string.Empty.
	/// </summary>
	public void setAdvUrl (string[] urls)
	{
		string path = Application.persistentDataPath + "/AdvUrl.xml";

		if (!File.Exists (path)) {
			createAdvUrlXml ();
		}

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement rooturl;
		rooturl = doc1.CreateElement ("urls");
		root.AppendChild (rooturl);
		for (int i = 0; i < urls.Length; i++) {
			XmlElement newparam; 
			newparam = doc1.CreateElement ("url");
			newparam.InnerText = urls [i];
			rooturl.AppendChild (newparam);
		}

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();
	}

	/// <summary>
	/// idgame is 1-based: idgame 2 returns the second url element in document order, and any idgame
	/// outside 1..count returns string.Empty. GetElementsByTagName finds url elements under either
	/// levels or urls, so both the default and the rewritten layouts are read.
	/// </summary>
	public string getAdvUrl (int idgame)
	{
		string url = string.Empty;

		string path = Application.persistentDataPath + "/AdvUrl.xml";

		if (!File.Exists (path)) {
			createAdvUrlXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("url");

		for (int i = 0; i < nodes.Count; i++) {
			if (i == (idgame - 1)) {
				url = nodes.Item (i).InnerText;
				break;
			}
		}
		reader.Close ();

		return url;
	}
	#endregion

	#region AdvBanners
	/// <summary>
	/// AdvBanners.xml starts with one banner element holding a file name.
	/// </summary>
	public void createAdvBannersXml ()
	{
		string path = Application.persistentDataPath + "/AdvBanners.xml";

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("adv"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement root_nums;
		root_nums = doc.CreateElement ("banners");
		root.AppendChild (root_nums);
		XmlElement param;
		param = doc.CreateElement ("banner");
		param.InnerText = "ad_candy.png";
		root_nums.AppendChild (param);

		doc.Save (path);
	}

	/// <summary>
	/// Replaces all banner entries with the given names in array order; an empty array leaves none.
	/// </summary>
	public void setAdvBanners (string[] banners)
	{
		string path = Application.persistentDataPath + "/AdvBanners.xml";

		if (!File.Exists (path)) {
			createAdvBannersXml ();
		}

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement rooturl;
		rooturl = doc1.CreateElement ("banners");
		root.AppendChild (rooturl);
		for (int i = 0; i < banners.Length; i++) {
			XmlElement newparam; 
			newparam = doc1.CreateElement ("banner");
			newparam.InnerText = banners [i];
			rooturl.AppendChild (newparam);
		}

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();
	}

	/// <summary>
	/// Same 1-based lookup as getAdvUrl: idgame n returns the nth banner element, or string.Empty
	/// when out of range.
	/// </summary>
	public string getAdvBanners (int idgame)
	{
		string url = string.Empty;

		string path = Application.persistentDataPath + "/AdvBanners.xml";

		if (!File.Exists (path)) {
			createAdvBannersXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("banner");

		for (int i = 0; i < nodes.Count; i++) {
			if (i == (idgame - 1)) {
				url = nodes.Item (i).InnerText;
				break;
			}
		}
		reader.Close ();

		return url;
	}
	#endregion

	#region Engagement
	/// <summary>
	/// Engagement.xml holds an empty param and a date; only the date is ever read back.
	/// </summary>
	public void createEngagementXml ()
	{
		string path = Application.persistentDataPath + "/Engagement.xml";

		XmlDocument doc = new XmlDocument ();// создадим объект XmlDocument	
		XmlDeclaration xmldecl;// создадим заголовок XML документа
		xmldecl = doc.CreateXmlDeclaration ("1.0", "utf-8", null);
		doc.AppendChild (xmldecl); // добавляем заголовок в документ
		XmlElement root;
		root = doc.CreateElement ("engagement"); // Создадим корневой элемент документа
		doc.AppendChild (root);
		XmlElement newparam;
		newparam = doc.CreateElement ("param");
		string param = string.Empty;
		newparam.InnerText = param;
		root.AppendChild (newparam);

		XmlElement date;
		date = doc.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		doc.Save (path);
	}

	/// <summary>
	/// Returns the stored date string, which stays the file's creation time until setEngagementDate
	/// runs.
	/// </summary>
	public string getEngagementDate ()
	{
		string param = string.Empty;

		string path = Application.persistentDataPath + "/Engagement.xml";

		if (!File.Exists (path)) {
			createEngagementXml ();
		}

		XmlReader reader = XmlReader.Create (path);// открываем наш документ как XmlReader
		XmlDocument doc = new XmlDocument ();
		doc.Load (reader);// загружаем его содержимое в XmlDocument
		XmlNodeList nodes = doc.GetElementsByTagName ("date");
		param = nodes.Item (0).InnerText;
		reader.Close ();

		return param;
	}

	/// <summary>
	/// Resets param to empty and stamps the date with now.
	/// </summary>
	public void setEngagementDate ()
	{
		string path = Application.persistentDataPath + "/Engagement.xml";

		if (!File.Exists (path)) {
			createEngagementXml ();
		}

		XmlDocument doc1 = new XmlDocument ();
		doc1.Load (path);
		XmlElement root = doc1.DocumentElement; 
		root.RemoveAll ();
		XmlElement newparam; 
		newparam = doc1.CreateElement ("param");
		newparam.InnerText = string.Empty;
		root.AppendChild (newparam);

		XmlElement date;
		date = doc1.CreateElement ("date");
		date.InnerText = System.DateTime.Now.ToString ();
		root.AppendChild (date);

		StreamWriter writer1 = File.CreateText (path);
		doc1.Save (writer1);
		writer1.Close ();
	}
	#endregion



	#region AddParams
	/// <summary>
	/// The default extra parameters are two name/value pairs stored as strings and written through
	/// Base.SerializeToXmlFile under the name AddParams.
	/// </summary>
	public void CreateAddParamsXml ()
	{
		AdditionalParameters addparams = new AdditionalParameters ();
		AddParam param = new AddParam ("adv_from_level", "5");
		addparams.paramlist.Add (param);
		param = new AddParam ("engagement_from_level", "10");
		addparams.paramlist.Add (param);

		Base.SerializeToXmlFile<AdditionalParameters> ("AddParams", addparams);
	}

	/// <summary>
	/// Returns the value of the first entry whose name matches exactly with ==, so the match is
	/// case-sensitive; an unknown name returns string.Empty. Existence is checked at AddParams.xml
	/// under persistentDataPath, while reading goes through Base.DeserializeFromXmlFile with the
	/// name only.
	/// </summary>
	public string GetAddParam (string name)
	{
		string path = Application.persistentDataPath + "/AddParams.xml";

		if (!File.Exists (path)) {
			CreateAddParamsXml ();
		}

		AdditionalParameters addparams = new AdditionalParameters ();
		Base.DeserializeFromXmlFile<AdditionalParameters> ("AddParams", out addparams);

		foreach (AddParam addparam in addparams.paramlist) {
			if (addparam.name == name) {
				return addparam.value;
			}
		}



		return string.Empty;
	}

	#endregion

	#region Locations

	/// <summary>
	/// Writes a new, empty Locations object through Base under the name Locations.
	/// </summary>
	public void CreateLocationsXml ()
	{
		Locations locations = new Locations ();

		Base.SerializeToXmlFile<Locations> ("Locations", locations);
	}

	/// <summary>
	/// With num &gt; 0 this updates every record carrying that num, or appends a new record if none
	/// match. With num of 0 or less it overwrites the last record, and does nothing when the list
	/// is empty. Example: with records 1 and 2, num 3 appends, num 2 updates record 2, and num 0
	/// also updates record 2.
	/// </summary>
	public void SetLocation (int num, string active, string date, string key1, string key2, string key3, ServDelegate sdelegate)
	{

		string path = Application.persistentDataPath + "/Locations.xml";

		if (!File.Exists (path)) {
			CreateLocationsXml ();
		}

		Locations locations = new Locations ();
		Base.DeserializeFromXmlFile<Locations> ("Locations", out locations);

		bool ischanged = false;

		if (num > 0) {
			foreach (LocationData loc in locations.locationsData) {
				if (loc.num == num) {
					ischanged = true;
					loc.active = active;
					loc.dateopen = date;
					loc.key1 = key1;
					loc.key2 = key2;
					loc.key3 = key3;
				}
			}
		} else {
			if (locations.locationsData.Count > 0) {
				LocationData loc = locations.locationsData [locations.locationsData.Count - 1];

				ischanged = true;
				loc.active = active;
				loc.dateopen = date;
				loc.key1 = key1;
				loc.key2 = key2;
				loc.key3 = key3;
			}
		}

		if (!ischanged && num > 0) {
			locations.locationsData.Add (new LocationData (num, active, date, key1, key2, key3));
		}





		Base.SerializeToXmlFile<Locations> ("Locations", locations);

		DataResult sdata = new DataResult ();

		// The callback gets an empty DataResult, and only after the whole list has been saved.
		sdelegate (sdata);
	}



	IEnumerator SetLocationServ (int num, string active, string date, string key1, string key2, string key3, ServDelegate sdelegate)
	{
		// Sends all location fields comma-joined after a leading constant, Base.idGame and
		// FB.UserId. The response is not read, and the callback gets an empty DataResult.
		var form = new WWWForm ();

		string par = "21" + "," + Base.idGame + "," + FB.UserId + "," + num + "," + active + "," + date + "," + key1 + "," + key2 + "," + key3;
		form.AddField ("paramstr", par);
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;

		DataResult sdata = new DataResult ();
		sdelegate (sdata);
	}



	/// <summary>
	/// Defaults stand in when no record matches: active "false", a fixed date string and keys "0".
	/// With num &gt; 0 the last matching record wins if several share the same num; with num of 0
	/// or less the last record in the list is read.
	/// </summary>
	public void GetLocation (int num, ServDelegate sdelegate)
	{
		string path = Application.persistentDataPath + "/Locations.xml";

		if (!File.Exists (path)) {
			CreateLocationsXml ();
		}

		Locations locations = new Locations ();
		string active = "false";
		string date = "1/1/2099 1:00:00 PM";
		string key1 = "0";
		string key2 = "0";
		string key3 = "0";
		Base.DeserializeFromXmlFile<Locations> ("Locations", out locations);
		if (num > 0) {
			foreach (LocationData loc in locations.locationsData) {
				if (loc.num == num) {
					active = loc.active;
					date = loc.dateopen.ToString ();
					key1 = loc.key1;
					key2 = loc.key2;
					key3 = loc.key3;
				}
			}
		} else {
			if (locations.locationsData.Count > 0) {
				LocationData loc = locations.locationsData [locations.locationsData.Count - 1];
				active = loc.active;
				date = loc.dateopen.ToString ();
				key1 = loc.key1;
				key2 = loc.key2;
				key3 = loc.key3;
			}
		}
		DataResult sdata = new DataResult ();

		sdata.location_active = active;
		sdata.location_date = date;
		sdata.location_key1 = key1;
		sdata.location_key2 = key2;
		sdata.location_key3 = key3;
		sdelegate (sdata);
	}

	IEnumerator GetLocationServ (int num, ServDelegate sdelegate)
	{
		var form = new WWWForm ();

		string par = "22" + "," + Base.idGame + "," + FB.UserId + "," + num;
		form.AddField ("paramstr", par);
		var connect = new WWW ("https://bridarel.com/serv/api/gserv", form);

		yield return connect;
		DataResult sdata = new DataResult ();
		try {
			string resp = Base.respDeserialize (connect);

			// Expects five comma-separated fields in order: active, date, key1, key2, key3. Any
			// failure, including fewer than five fields, yields the same defaults GetLocation
			// uses.
			string[] locstr = resp.Split (new char[]{ ',' });
			sdata.location_active = locstr [0];
			sdata.location_date = locstr [1];
			sdata.location_key1 = locstr [2];
			sdata.location_key2 = locstr [3];
			sdata.location_key3 = locstr [4];
		} catch {
			sdata.location_active = "false";
			sdata.location_date = "1/1/2099 1:00:00 PM";
			sdata.location_key1 = "0";
			sdata.location_key2 = "0";
			sdata.location_key3 = "0";
		}

		sdelegate (sdata);
	}
	#endregion

}
