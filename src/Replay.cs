/*
 * Records game events as compact time-stamped entries, with spline names stored as integer ids,
 * and saves or loads them as encrypted binary keyed by the file name. Spline ids are indexes into
 * splines; spline_dico is not serialized and is rebuilt after loading. A replay becomes read only
 * once end_of_replay is recorded or after loading; then add ignores calls and new spline names
 * throw, until clear.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Storage;

/// <summary>
/// a serializable object containing a replay and all it's bits
/// </summary>
[Serializable]
public class Replay
{

    private void post_load()
    {
        // Each name gets its list index as its id. A duplicate name makes Add throw, which
        // load_from_bytes turns into a null result.
        spline_dico = new Dictionary<string, int>();
        foreach (string s in splines)
        {
            spline_dico.Add(s, spline_dico.Keys.Count);
        }
    }

	// mode lecture seule pour permettre le rewind
	public bool f_invincible = false;
	/// <summary>
	/// Being non-serialized, it comes back false from deserialization, so load_from_bytes sets it
	/// afterwards.
	/// </summary>
	[NonSerialized]
	protected bool f_read_only = false;

    public sbyte vehicle = -1;
    public sbyte skin = -1;
    
    public List<ReplayEvent> events = new List<ReplayEvent>();
    public List<string> splines = new List<string>();
    [NonSerialized]
    public Dictionary<string, int> spline_dico = new Dictionary<string, int>();

    public int get_spline_id(string name)
    {
        // A null or empty name marks an event off any spline.
        if (string.IsNullOrEmpty(name))
        {
            return -1;
        }

        if (!spline_dico.ContainsKey(name))
        {
			if (f_read_only)
			{
				throw new UnityException("ce replay est read only");
			}
            // A new name gets the next index and is added to both collections together, so every
            // id stays equal to its position in splines.
            spline_dico.Add(name, splines.Count);
            splines.Add(name);
        }
        return spline_dico[name];
    }

    public void clear()
    {
		f_read_only = false;
        events = new List<ReplayEvent>();
        spline_dico.Clear();
        splines.Clear();
    }

    public void add(ReplayAction action, string spline, float spline_pos, float spline_speed, Vector3 pos)
    {
		if (f_read_only)
		{
			return;
		}

        // supprime des doublons
        if (action == ReplayAction.spline_point && events.Count > 0)
        {
            ReplayEvent prev = events[events.Count - 1];
            if (prev.spline_id != -1)
            {
                // si c'est un mouvement de tangage, comprimme dans le temps
                // on ne conserve que une donnée / 200 ms
                ushort now = (ushort)(TimeGame.m_time * 100);
                // Thinning applies only when the previous event lies on a spline. For example,
                // prev.time 1050 and now 1065 give 15, so the new point is dropped.
                if (now - prev.time < 20)
                {
                    return;
                }
            }
        }
        if (action == ReplayAction.air_point && events.Count > 0)
        {
            ReplayEvent prev = events[events.Count - 1];
            // This is the mirror case: air points are thinned only after an event that is off any
            // spline.
            if (prev.spline_id == -1)
            {
                // si c'est un mouvement de tangage, comprimme dans le temps
                // on ne conserve que une donnée / 200 ms
                ushort now = (ushort)(TimeGame.m_time * 100);
                if (now - prev.time < 20)
                {
                    return;
                }
            }
        }

        if (!string.IsNullOrEmpty(spline))
        {
            Spline_SplinePointController spline_obj = GameObject.Find(spline).GetComponent<Spline_SplinePointController>();
            // A position past the spline length is only logged; the event is still recorded.
            if (spline_pos > spline_obj.Length)
            {
                Debug.LogError("entrée erronee");
            }

        }

        Debug.Log("record=" + action.ToString());

        ReplayEvent evt = new ReplayEvent();
        // Stamps are hundredths of a second in a ushort, which holds at most 65535, about 655 s of
        // game time.
        evt.time = (ushort)(TimeGame.m_time * 100);
        evt.action = action; 
        evt.spline_id = get_spline_id(spline);
        if (evt.spline_id >= 0)
        {
            // Values are scaled by 8, so spline_pos 12.5 stores 100. On a spline the two fields
            // hold position and speed along it; off a spline they hold world z and height y.
            evt.pos = spline_pos * 8;
            evt.speed_alt = spline_speed * 8;
        }
        else
        {
            evt.pos = pos.z * 8;
            evt.speed_alt = pos.y * 8;
        }

        events.Add(evt);

        if (action == ReplayAction.end_of_replay)
        {
            // Ending the recording locks the replay, so later add calls are ignored.
            f_read_only = true;
        }
    }

	/// <summary>
	/// supprime tous les évenements à partir du temps courant
	/// lors du ralenti, le replay est en readonly
	/// </summary>
	public void rewind()
	{
		ushort now = (ushort)(TimeGame.m_time * 100);
		events.RemoveAll(
			delegate(ReplayEvent e)
			{
				// Only events strictly before now survive: with now 1200, stamps 1200 and later
				// are removed.
				return e.time >= now;
			});
	}

    public static Replay load(string filename)
    {
        try
        {
            // Any read or decode failure gives null instead of an exception.
            byte[] raw = File.ReadAllBytes(filename);
			return load_from_bytes(filename, raw);
        }
        catch
        {
            return null;
        }
    }

    public void save(string filename)
    {
        File.WriteAllBytes(filename, save_to_bytes(filename));
    }

    public static Replay load_from_bytes(string filename, byte[] data)
    {
        try
        {
            // The key is the lower-case file name without folder or extension; save_to_bytes
            // derives it the same way, so both must see the same name.
            string filesimple = Path.GetFileNameWithoutExtension(filename).ToLower();
            byte[] decrypted = Crypto.Decrypt(data, filesimple);
            Replay r = (Replay)BinaryStorage.FromBytes(decrypted);
            r.post_load();
			// Loaded replays start read only.
			r.f_read_only = true;
            return r;
        }
        catch
        {
        }
		return null;
    }

    public byte[] save_to_bytes(string filename)
    {
        string filesimple = Path.GetFileNameWithoutExtension(filename).ToLower();
        byte[] raw = BinaryStorage.ToBytes(this);
        byte[] encrypted = Crypto.Encrypt(raw, filesimple);
        return encrypted;
    }
}
