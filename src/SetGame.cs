/*
 * Keeps game-wide flags in static int fields with get/set pairs, and stores the current round,
 * per-level scores, energy and sound/music settings in small XML files under
 * Application.persistentDataPath. Each file-backed getter or setter first creates its file with
 * default values if the file is missing, then reads it through XmlDocument. Each file-backed
 * setter reloads the file, clears the root element's children, rebuilds them from current values
 * and overwrites the file. Setters that change one value in a file holding two first read the
 * other value through the matching getter, so that value survives the rewrite. setRoundNum keeps
 * the in-memory round and Curround.xml in step.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System;
using System.Collections.Generic;

public class SetGame{
	
	/// <summary>
	/// These flags start at 0 and live only in memory; nothing here saves them, so they reset
	/// whenever the class is reloaded.
	/// </summary>
	static int cameraMove,
				acceptGame,
				stateDelete,
				shot,
				stateGame,
				stateMove,
				roundNum,
				moveDown,
				complexAction,
				gameCycle;
	/// <summary>
	/// Only getCountLevels reads this. Scores.xml is always created with 100 level slots whatever
	/// this value is, so a level above 100 has no score slot and getScore returns 0 for it.
	/// </summary>
	static int countLevels = 30; // Change this number for adding new levels
	
	public static void setGameCycle(int state) {
		gameCycle = state;
	}
	public static int getGameCycle() {
		return gameCycle;
	}
	
	public static void setComplexAction(int state) {
		complexAction = state;
	}
	public static int getComplexAction() {
		return complexAction;
	}
	
	public static void setShot(int state) {
		shot = state;
	}
	public static int getShot() {
		return shot;
	}
	
	public static void setStateDelete(int state) {
		stateDelete = state;
	}
	public static int getStateDelete() {
		return stateDelete;
	}
	
	public static void setAcceptGame(int state) {
		acceptGame = state;
	}
	public static int getAcceptGame() {
		return acceptGame;
	}
	
	public static void setCameraMove(int state) {
		cameraMove = state;
	}
	public static int getCameraMove() {
		return cameraMove;
	}
	
	public static void setStateGame(int state) {
		stateGame = state;
	}
	public static int getStateGame() {
		return stateGame;
	}
	public static int getCountLevels() {
		return countLevels;
	}
	
	public static void setStateMove(int state) {
		stateMove = state;
	}
	public static int getStateMove() {
		return stateMove;
	}
	
	public static void setRoundNum(int num) {
		// Each call also writes Curround.xml to disk through setCurRound, so the file always
		// matches the last value set here.
		roundNum = num;
		setCurRound(num);
	}
	public static int getRoundNum() {
		return roundNum;
	}
	
	public static void setMoveDown(int num) {
		moveDown = num;
	}
	public static int getMoveDown() {
		return moveDown;
	}
	
	// Create xml file with current round
	public static void createCurRoundXml() {
		// Writes round 1 and replaces any existing file; the code shown calls it only when the
		// file does not exist.
		string filename = Application.persistentDataPath + "/Curround.xml";

		// Create new xml
		XmlDocument xmlDocum = new XmlDocument();
		XmlDeclaration xmldecl = xmlDocum.CreateXmlDeclaration("1.0", "utf-8", null);
		xmlDocum.AppendChild(xmldecl);
		XmlElement curroundElement = xmlDocum.CreateElement("curround");
		xmlDocum.AppendChild(curroundElement);

		XmlElement roundElement = xmlDocum.CreateElement("round");
		roundElement.InnerText = 1.ToString();
		curroundElement.AppendChild(roundElement);

		// Save
		xmlDocum.Save(filename);
	}
	
	// Save current round
	public static void setCurRound(int curr) {
		// Uses the same path and root element as createCurRoundXml, so a missing file is first
		// seeded with round 1 and then overwritten with curr.
		string filename = Application.persistentDataPath + "/Curround.xml";	
		if (!File.Exists(filename)) {	
			createCurRoundXml();
		}
		
		// Remove all data from xml
		XmlDocument newDocum = new XmlDocument();
		newDocum.Load(filename);
		XmlElement rootElement = newDocum.DocumentElement;
		// Clears the old round element but keeps the root "curround" element, so the new round
		// becomes its only child.
		rootElement.RemoveAll();
		
		XmlElement roundElement = newDocum.CreateElement("round");
		roundElement.InnerText = curr.ToString();
		rootElement.AppendChild(roundElement);		
		// File.CreateText truncates the file, so the saved document fully replaces the old
		// content.
		StreamWriter writer = File.CreateText(filename);
		newDocum.Save(writer);		
		writer.Close();
	}
	
	// Get current round
	public static int getCurRound() {
		string filename = Application.persistentDataPath + "/Curround.xml";	
		if (!File.Exists(filename)) {	
			createCurRoundXml();
		}
		XmlReader xmlReader = XmlReader.Create(filename);
		XmlDocument xmlDocum = new XmlDocument();
		xmlDocum.Load(xmlReader);
		XmlNodeList xnList = xmlDocum.GetElementsByTagName("round");
		// Reads only the first round element; int.Parse throws if the text is not an integer.
		int rounditem = int.Parse(xnList.Item(0).InnerText);
		xmlReader.Close();
		return rounditem;
	}
	
	// Create xml file with levels
	public static void createScoreXml() {
		string filename = Application.persistentDataPath + "/Scores.xml";

		// Create new xml
		XmlDocument xmlDocum = new XmlDocument();
		XmlDeclaration xmldecl = xmlDocum.CreateXmlDeclaration("1.0", "utf-8", null);
		xmlDocum.AppendChild(xmldecl);
		XmlElement scoreElement = xmlDocum.CreateElement("score");
		xmlDocum.AppendChild(scoreElement);

		XmlElement levelsElement = xmlDocum.CreateElement("levels");
		scoreElement.AppendChild(levelsElement);

		// Seeds 100 slots, each with score 0; setScore never adds slots, so this count caps how
		// many levels can hold a score.
		for(int i = 0; i < 100; i++) {
			// Adding levels on datafile
			XmlElement levelElement = xmlDocum.CreateElement("level");
			levelElement.InnerText = 0.ToString();
			levelsElement.AppendChild(levelElement);
		}
		// Save
		xmlDocum.Save(filename);
	}

	// Set score on levelnum
	public static void setScore(int levelnum, int scorenew) {
		// levelnum is 1-based and maps to slot index levelnum - 1. For example, levelnum 3 with
		// scorenew 50 sets the third level element to 50 and copies every other slot unchanged.
		// The new score always replaces the old one, even if it is lower. If levelnum is outside
		// 1..slot count, no slot matches and the file is rewritten unchanged.
		int score;
		List<string> levels = new List<string>();
		string filename = Application.persistentDataPath + "/Scores.xml";		
		if (!File.Exists(filename)) {		
			createScoreXml();
		}
		XmlReader xmlReader = XmlReader.Create(filename);
		XmlDocument xmlDocum = new XmlDocument();
		xmlDocum.Load(xmlReader);

		// Get all records to list and if level name is already exist
		// change level score
		XmlNodeList xnList = xmlDocum.GetElementsByTagName("level");
		for ( int i = 0; i < xnList.Count; i++) {
			levels.Add(xnList.Item(i).InnerText);
		}
		// The reader must be closed before File.CreateText reopens the same file for writing
		// below.
		xmlReader.Close();

		// Remove all data from xml
		XmlDocument newDocum = new XmlDocument();
		newDocum.Load(filename);
		XmlElement rootElement = newDocum.DocumentElement;
		// Clears the old "levels" element; a fresh one is built and appended after the loop.
		rootElement.RemoveAll();

		// Create new levels element
		XmlElement levelsElement = newDocum.CreateElement("levels");

		// Adding old levels and new level on datafile
		for(int i = 0; i < levels.Count; i++) {
			XmlElement levelElement = newDocum.CreateElement("level");
			if (i == levelnum - 1){
				score = scorenew;
			} else {
				// Old values are parsed and written back as text, so a slot with non-numeric text
				// makes int.Parse throw and stops the save.
				score = int.Parse(levels[i]);
			}
			levelElement.InnerText = score.ToString();
			levelsElement.AppendChild(levelElement);
		}
		
		rootElement.AppendChild(levelsElement);
		
		StreamWriter writer = File.CreateText(filename);
		newDocum.Save(writer);		
		writer.Close();
	}
	
	// Get score of levelnum
	public static int getScore(int levelnum) {
		// Stays 0 when levelnum is below 1 or beyond the last slot, the same value an unplayed
		// level holds.
		int scoreitem = 0;
		string filename = Application.persistentDataPath + "/Scores.xml";	
		if (!File.Exists(filename)) {	
			createScoreXml();
		}
		XmlReader xmlReader = XmlReader.Create(filename);
		XmlDocument xmlDocum = new XmlDocument();
		xmlDocum.Load(xmlReader);
		XmlNodeList xnList = xmlDocum.GetElementsByTagName("level");
		for ( int i = 0; i < xnList.Count; i++) {
			if (i == levelnum - 1) {
				scoreitem = int.Parse(xnList.Item(i).InnerText);
				break;
			}
		}
		xmlReader.Close();
		return scoreitem;
	}
	
	// Create xml file with energy
	public static void createEnergyXml() {
		string filename = Application.persistentDataPath + "/Energy.xml";
		
		// Create new xml
		XmlDocument xmlDocum = new XmlDocument();
		XmlDeclaration xmldecl = xmlDocum.CreateXmlDeclaration("1.0", "utf-8", null);
		xmlDocum.AppendChild(xmldecl);
		XmlElement energyElement = xmlDocum.CreateElement("energy");
		xmlDocum.AppendChild(energyElement);

		XmlElement countElement = xmlDocum.CreateElement("count");
		// A new energy file starts with 5 energy.
		countElement.InnerText = 5.ToString();
		energyElement.AppendChild(countElement);

		XmlElement dateElement = xmlDocum.CreateElement("date");
		// DateTime.Now.ToString() uses the current culture's format, so the stored text can differ
		// between devices.
		dateElement.InnerText = System.DateTime.Now.ToString();
		energyElement.AppendChild(dateElement);

		// Save
		xmlDocum.Save(filename);
	}

	// Save energy count
	public static void setEnergyCount(int count_plus) {
		string filename = Application.persistentDataPath + "/Energy.xml";
		if (!File.Exists(filename)) {	
			createEnergyXml();
		}

		// count_plus is a delta, not a new total. For example, a stored 5 with count_plus -1 saves
		// 4. No bounds are applied, so the count can go below 0. Both values are read before the
		// file is cleared, so the date stays the same.
		int count = getEnergyCount() + count_plus;
		string date = getEnergyDate();
			
		// Remove all data from xml
		XmlDocument newDocum = new XmlDocument();
		newDocum.Load(filename);
		XmlElement rootElement = newDocum.DocumentElement;
		rootElement.RemoveAll();
		
		XmlElement countElement = newDocum.CreateElement("count");
		countElement.InnerText = count.ToString();
		rootElement.AppendChild(countElement);	

		XmlElement dateElement = newDocum.CreateElement("date");
		dateElement.InnerText = date;
		rootElement.AppendChild(dateElement);
		
		StreamWriter writer = File.CreateText(filename);
		newDocum.Save(writer);		
		writer.Close();
	}
	
	// Get count of energy
	public static int getEnergyCount() {
		string filename = Application.persistentDataPath + "/Energy.xml";
		if (!File.Exists(filename)) {	
			createEnergyXml();
		}
		XmlReader xmlReader = XmlReader.Create(filename);
		XmlDocument xmlDocum = new XmlDocument();
		xmlDocum.Load(xmlReader);
		XmlNodeList xnList = xmlDocum.GetElementsByTagName("count");
		int count = int.Parse(xnList.Item(0).InnerText);
		xmlReader.Close();
		return count;
	}

	// Save date of energy
	public static void setEnergyDate() {
		string filename = Application.persistentDataPath + "/Energy.xml";
		if (!File.Exists(filename)) {	
			createEnergyXml();
		}

		// Keeps the stored count and stamps only the current time, unlike setEnergyCount, which
		// keeps the date.
		int count = getEnergyCount();
		string date = System.DateTime.Now.ToString();
			
		// Remove all data from xml
		XmlDocument newDocum = new XmlDocument();
		newDocum.Load(filename);
		XmlElement rootElement = newDocum.DocumentElement;
		rootElement.RemoveAll();
		
		XmlElement countElement = newDocum.CreateElement("count");
		countElement.InnerText = count.ToString();
		rootElement.AppendChild(countElement);	

		XmlElement dateElement = newDocum.CreateElement("date");
		dateElement.InnerText = date;
		rootElement.AppendChild(dateElement);
		
		StreamWriter writer = File.CreateText(filename);
		newDocum.Save(writer);		
		writer.Close();
	}
	
	// Get date of energy
	public static string getEnergyDate() {
		string filename = Application.persistentDataPath + "/Energy.xml";
		if (!File.Exists(filename)) {	
			createEnergyXml();
		}
		XmlReader xmlReader = XmlReader.Create(filename);
		XmlDocument xmlDocum = new XmlDocument();
		xmlDocum.Load(xmlReader);
		XmlNodeList xnList = xmlDocum.GetElementsByTagName("date");
		// Returns the raw text as stored, in the culture format from when it was written.
		string date = xnList.Item(0).InnerText;
		xmlReader.Close();
		return date;
	}

	// Create xml file with settings
	public static void createSettingsXml() {
		string filename = Application.persistentDataPath + "/Settings.xml";
		
		// Create new xml
		XmlDocument xmlDocum = new XmlDocument();
		XmlDeclaration xmldecl = xmlDocum.CreateXmlDeclaration("1.0", "utf-8", null);
		xmlDocum.AppendChild(xmldecl);

		XmlElement settingsElement = xmlDocum.CreateElement("settings");
		xmlDocum.AppendChild(settingsElement);

		XmlElement soundElement = xmlDocum.CreateElement("sound");
		// Sound and music both start at 1.
		soundElement.InnerText = 1.ToString();
		settingsElement.AppendChild(soundElement);	

		XmlElement musicElement = xmlDocum.CreateElement("music");
		musicElement.InnerText = 1.ToString();
		settingsElement.AppendChild(musicElement);

		// Save
		xmlDocum.Save(filename);
	}

	// Load and save settings
	public static int getMusicState() {
		string filename = Application.persistentDataPath + "/Settings.xml";
		if (!File.Exists(filename)) {	
			createSettingsXml();
		}
		XmlReader xmlReader = XmlReader.Create(filename);
		XmlDocument xmlDocum = new XmlDocument();
		xmlDocum.Load(xmlReader);
		XmlNodeList xnList = xmlDocum.GetElementsByTagName("music");
		int state = int.Parse(xnList.Item(0).InnerText);
		xmlReader.Close();
		return state;
	}
	public static int getSoundState() {
		string filename = Application.persistentDataPath + "/Settings.xml";
		if (!File.Exists(filename)) {	
			createSettingsXml();
		}
		XmlReader xmlReader = XmlReader.Create(filename);
		XmlDocument xmlDocum = new XmlDocument();
		xmlDocum.Load(xmlReader);
		XmlNodeList xnList = xmlDocum.GetElementsByTagName("sound");
		int state = int.Parse(xnList.Item(0).InnerText);
		xmlReader.Close();
		return state;
	}

	public static void setMusicState(int state) {
		string filename = Application.persistentDataPath + "/Settings.xml";
		if (!File.Exists(filename)) {	
			createSettingsXml();
		}

		// Sound is read before the root is cleared so it can be written back unchanged.
		int sound_state = getSoundState();
			
		// Remove all data from xml
		XmlDocument newDocum = new XmlDocument();
		newDocum.Load(filename);
		XmlElement rootElement = newDocum.DocumentElement;
		rootElement.RemoveAll();
		
		// The rewrite puts music before sound, the reverse of createSettingsXml; the getters find
		// each value by tag name, so the order does not matter.
		XmlElement musicElement = newDocum.CreateElement("music");
		musicElement.InnerText = state.ToString();
		rootElement.AppendChild(musicElement);	

		XmlElement soundElement = newDocum.CreateElement("sound");
		soundElement.InnerText = sound_state.ToString();
		rootElement.AppendChild(soundElement);
		
		StreamWriter writer = File.CreateText(filename);
		newDocum.Save(writer);		
		writer.Close();
	}
	public static void setSoundState(int state) {
		string filename = Application.persistentDataPath + "/Settings.xml";
		if (!File.Exists(filename)) {	
			createSettingsXml();
		}

		// Music is read before clearing for the same reason setMusicState reads sound first.
		int music_state = getMusicState();
			
		// Remove all data from xml
		XmlDocument newDocum = new XmlDocument();
		newDocum.Load(filename);
		XmlElement rootElement = newDocum.DocumentElement;
		rootElement.RemoveAll();
		
		XmlElement musicElement = newDocum.CreateElement("music");
		musicElement.InnerText = music_state.ToString();
		rootElement.AppendChild(musicElement);	

		XmlElement soundElement = newDocum.CreateElement("sound");
		soundElement.InnerText = state.ToString();
		rootElement.AppendChild(soundElement);
		
		// Replaces the whole file, holding only the music and sound values built above.
		StreamWriter writer = File.CreateText(filename);
		newDocum.Save(writer);		
		writer.Close();
	}
}
