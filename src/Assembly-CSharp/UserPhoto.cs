using UnityEngine;

// Фотография пользователя FB (Base.userPhoto)
public class UserPhoto
{
	public string id;					// FBID пользователя
	public Texture2D photo;				// фотография
	
	public UserPhoto(string newid, Texture2D newphoto){
		id = newid;
		photo = newphoto;
	}
}
