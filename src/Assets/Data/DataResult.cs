using System.Collections.Generic;

// Результат запроса к DataController (локальный XML или сервер), передаётся в ServDelegate
public class DataResult
{
	public string resp;										// ответ сервера / "true"
	public int energy_count;								// количество жизней
	public string energy_date;								// дата энергии
	public int coins_count;									// количество монет
	public int score;										// очки уровня, 0 - уровень не пройден
	public List<int> scores = new List<int> ();				// очки по всем левелам
	public int partscore;									// часть файла очков (Scores, Scores2, Scores3)
	public int[] booster_count = new int[10];				// количество бустеров по номеру бустера
	public string[] booster_date = new string[10];			// даты бустеров по номеру бустера
	public string location_active;							// локация открыта "true"/"false"
	public string location_date;							// дата открытия локации
	public string location_key1;							// ключи локации: "0" - нет ключа, иначе FBID друга
	public string location_key2;
	public string location_key3;
}
