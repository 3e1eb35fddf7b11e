/*
 * Drives a sample IOComponent named "file_01": Start fills it with values, writes it and reads it
 * back, and Update counts down five seconds between calls that raise the stored level by one and
 * write again. Each method returns at once when IORoot.findIO finds nothing.
 */
using UnityEngine;
using System.Collections;
using simple;

public class IOSample : MonoBehaviour
{
	private float _waitTime = 5f;

	void Start()
	{
		write();
		read();
	}

	// Update is called once per frame
	void Update ()
	{
		_waitTime -= Time.deltaTime;
		if (_waitTime <= 0)
		{
			updateLevel();
			_waitTime = 5f;
		}
	}

	protected void updateLevel()
	{
		IOComponent comp = IORoot.findIO("file_01");
		if (comp == null)
			return;

		int level = comp.get<int>("level");

		comp.set("level",level+1);
		comp.write();

		string name = comp.get<string>("name");
		Hashtable optional = comp.get<Hashtable>("optional");

		// The cast needs the "age" entry to be a boxed int, as write stores it.
		int age =(int)optional["age"];
		Debug.Log(name+", " + level + "," + age);
		read();
	}

	protected void write()
	{
		IOComponent comp = IORoot.findIO("file_01");
		if (comp == null)
			return;


		comp.add("name","John");
		comp.add("level",4);

		Hashtable options = new Hashtable();
		options.Add("age",10);
		options.Add("gender",false);
		comp.add("optional",options);

		ArrayList list = new ArrayList();
		list.Add(5);
		list.Add(10);
		comp.add("step",list);

		comp.write();
	}

	protected void read()
	{
		IOComponent comp = IORoot.findIO("file_01");
		if (comp == null)
			return;

		comp.read();


		comp.printData("Read Data");
	}
}
