/*
 * Holds a level, score, table and list, logs them on start, then every five seconds a coroutine
 * raises the values and passes this component to IORoot.saveComponent; _tempLevel carries no
 * LocalSerializedAttribute mark, unlike the other fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using simple;

public class GameData : SerializedMonoBehaviour
{
	[LocalSerializedAttribute]	
	private int _level = 1;

	[LocalSerializedAttribute]
	private int _score = 100;

	[LocalSerializedAttribute]
	private Hashtable _data = new Hashtable();

	[LocalSerializedAttribute]
	private ArrayList _list = new ArrayList();

	private int _tempLevel = 1;

	void Start ()
	{
		Debug.Log ("GameData Level : " + _level);
		Debug.Log ("GameData Temp Level : " + _tempLevel);
		Debug.Log ("GameData Score : " + _score);

		StartCoroutine("runTestData");
	}

	void Update ()
	{
	
	}

	IEnumerator runTestData()
	{

		int count = 0;
		while(true)
		{
			yield return new WaitForSeconds(5f);
			_tempLevel++;
			_level++;
			_score += 10;

			// Hashtable.Add throws on a duplicate key, so the entry is added only on the first
			// pass.
			if (!_data.ContainsKey("desc"))
			{
				_data.Add("desc","oh my god!");
			}

			_list.Add(++count);

			IORoot.saveComponent(this);
		}
	}
}
