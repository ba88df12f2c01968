/*
 * Achievement data and a modal dialog. AchievementData keeps one persistent instance whose
 * achievements array supplies titles to Game's achievement callback. DialogBox instantiates a
 * dialog prefab, fills up to three text lines, optionally shows an animated wait image and yes/no
 * buttons, and reports the answer to a named object by message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ----------------------
// PAPAYA

[SerializableAttribute]
public class MyPPYAchievement
{
	public int id;
	public bool secret;
	public bool unlock;
	public string title;
	public string description;
};

public class AchievementData : MonoBehaviour
{
	/// <summary>
	/// The first instance to wake is kept and survives scene loads, and later instances destroy
	/// their own game object.
	/// </summary>
	private static AchievementData me = null;
	public Texture[] icons;

	public MyPPYAchievement[] achievements;

	public static AchievementData Instance
	{
		get { return me; }
	}

	void Awake()
	{
		if (me == null)
		{
			DontDestroyOnLoad(gameObject);
			me = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}
}

public class DialogBox : MonoBehaviour
{
	void Start()
	{
		Apply();
	}

	/*  the result are :
	+----------------------------------------+
	| ligne 1                                |
	| ligne 2                                |
	| ligne 3                 waiting .......|
	| 12345678901234567890123456789012345678 |
	+----------------------------------------+
	with waiting drawn by an UIimage with an animation of 4 frames.

	              Yes     No
	*/

	private string m0;
	private string m1;
	private string m2;

	private string callback_obj;
	private string callback_routine;

	private bool f_anim;
	private bool f_question;

	private UIImage m_wait;

	/// <summary>
	/// Called from Start, which runs after Dialog has filled the fields, so the texts and flags are
	/// already in place.
	/// </summary>
	public void Apply()
	{
		m_wait = UI.SubItem<UIImage>(gameObject, "wait");
		m_wait.enabled = f_anim;

		UI.SubItem<UIImage>(gameObject, "yes").enabled = f_question;
		UI.SubItem<UIImage>(gameObject, "no").enabled = f_question;

		UI.SubItem<UIText>(gameObject, "ligne 1").m_text = m0;
		UI.SubItem<UIText>(gameObject, "ligne 2").m_text = m1;
		UI.SubItem<UIText>(gameObject, "ligne 3").m_text = m2;
	}

	void Update()
	{
		UIRootItem ui_root = gameObject.GetComponent<UIRootItem>();

		// A released yes or no button sends true or false to callback_routine on the object named
		// callback_obj, then destroys the dialog. If that object is not found, the exception is
		// swallowed and the dialog still closes.
		foreach (UIBaseItem item in ui_root.m_released)
		{
			switch (item.name)
			{
				case "yes":
					try
					{
						GameObject.Find(callback_obj).SendMessage(callback_routine, true, SendMessageOptions.DontRequireReceiver);
					}
					catch
					{
					}
					Close();
					return;
				case "no":
					try
					{
						GameObject.Find(callback_obj).SendMessage(callback_routine, false, SendMessageOptions.DontRequireReceiver);
					}
					catch
					{
					}
					Close();
					return;
			}
		}

		if (f_anim)
		{
			// The wait image shows k frames of 64 pixels each, with k stepping from 0 to 3 once
			// per second; at 2.7 seconds it is 128 wide.
			int k = (int)(Time.time % 4);
			m_wait.m_imageRect.width = 64 * k;
		}
	}

	static Dictionary<string, int> ag;

	/// <summary>
	/// Returns the filled component, with null messages turned into empty strings.
	/// </summary>
	public static DialogBox Dialog(string msg0, string msg1, string msg2, bool f_anim, bool f_question, string obj_name, string obj_callback)
	{

		GameObject go = (GameObject)(GameObject.Instantiate(UnityEngine.Resources.Load("z_Error")));
		DialogBox react = go.GetComponentInChildren<DialogBox>();
		react.m0 = msg0 ?? string.Empty;
		react.m1 = msg1 ?? string.Empty;
		react.m2 = msg2 ?? string.Empty;
		react.f_anim = f_anim;
		react.f_question = f_question;
		react.callback_obj = obj_name;
		react.callback_routine = obj_callback;
		return react;
	}

	public void Close()
	{
		GameObject.Destroy(gameObject);
	}

}
