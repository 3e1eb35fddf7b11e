/*
 * Logs a user name, age and gender at start, then overwrites all three and passes this component
 * to IORoot.saveComponent.
 */
using UnityEngine;
using simple;



public class UserInfo : SerializedMonoBehaviour
{

	[LocalSerializedAttribute]
	private string _userName = "John";

	[LocalSerializedAttribute]
	private int _age = 18;

	[LocalSerializedAttribute]
	private int _gender = 1;

	void Start ()
	{
		Debug.Log ("UserInfo UserName : " + _userName);
		Debug.Log ("UserInfo Age : " + _age);
		Debug.Log ("UserInfo Gender : " + _gender);

		_userName = "Steive";
		_age = 30;
		_gender = 0;

		IORoot.saveComponent(this);
	}

	void Update () {
	
	}
}
