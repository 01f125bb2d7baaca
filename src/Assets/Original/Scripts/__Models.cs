/*
 * Defines plain data holders. A Group carries an id, a name dictionary and a dictionary of Prefab
 * objects, and each Prefab carries an id, a name dictionary and archive, data and thumb strings.
 * The constructors store the given references as they are, and the properties expose them
 * read-only, so the dictionaries can still be changed by anyone holding them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Group
{
	private string _id;
	public string Id {
		get {
			return _id;
		}
	}
	private Dictionary<string,string> _name;
	public Dictionary<string,string> Name {
		get {
			return _name;
		}
	}
	private Dictionary<string,Prefab> _prefabs;
	public Dictionary<string,Prefab> Prefabs {
		get {
			return _prefabs;
		}
	}
	
	/// <summary>
	/// No argument is checked or copied, so null values are kept as given.
	/// </summary>
	public Group(string pId, Dictionary<string,string> pName, Dictionary<string,Prefab> pPrefabs)
	{
		_id = pId;
		_name = pName;
		_prefabs = pPrefabs;
	}
}
public class Prefab
{
	private string _id;
	public string Id {
		get {
			return _id;
		}
	}
	private Dictionary<string,string> _name;
	public Dictionary<string,string> Name {
		get {
			return _name;
		}
	}
	private string _archive;
	public string Archive {
		get {
			return _archive;
		}
	}
	private string _data;
	public string Data {
		get {
			return _data;
		}
	}
	private string _thumb;
	public string Thumb {
		get {
			return _thumb;
		}
	}
	
	public Prefab(string pId, Dictionary<string,string> pName, string pArchive, string pData, string pThumb)
	{
		_id = pId;
		_name = pName;
		_archive = pArchive;
		_data = pData;
		_thumb = pThumb;
	}
}
public class Prefabs
{
	public Prefabs()
	{
	}
}
