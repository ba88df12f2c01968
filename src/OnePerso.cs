using System;
using UnityEngine;

/// <summary>
/// for to have the fields available in the inspector
/// </summary>
[Serializable]
public class OnePersoUI
{
    public UnityEngine.Texture[] skins;
}

/// <summary>
/// for to have the fields available in the inspector
/// </summary>
[Serializable]
public class OnePersoState
{
	public string name;
	public int current_skin;
	/// <summary>
	/// Serialized so each character's lock state and chosen skin can be edited in the inspector.
	/// </summary>
	public bool f_unlocked;
}
