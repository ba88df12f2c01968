// Stand-in for the engine's legacy Animation: its clip states by name and the one playing; nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        internal AnimationClip m_clip;
        internal string m_name;

        public string name
        {
            get { return m_name; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationClip> m_clips = new List<AnimationClip>();
        [SerializeField] List<string> m_names = new List<string>();
        string m_playing;  // the state CrossFade last started
        List<AnimationState> m_states;  // built from the clips on first use, so clones get their own

        List<AnimationState> States()
        {
            if (m_states == null)
            {
                m_states = new List<AnimationState>();
                for (int i = 0; i < m_names.Count; i++)
                    m_states.Add(NewState(m_clips[i], m_names[i]));
            }
            return m_states;
        }

        static AnimationState NewState(AnimationClip clip, string name)
        {
            AnimationState state = new AnimationState();
            state.m_clip = clip;
            state.m_name = name;
            return state;
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState state in States())
                if (state.m_name == name)
                    return state;
            return null;
        }

        // Adds a state (or replaces the clip of the state) of that name.
        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_names.IndexOf(newName);
            if (i < 0)
            {
                m_names.Add(newName);
                m_clips.Add(clip);
                if (m_states != null)
                    m_states.Add(NewState(clip, newName));
            }
            else
            {
                m_clips[i] = clip;
                if (m_states != null)
                    m_states[i].m_clip = clip;
            }
        }

        public void CrossFade(string animation, float fadeLength)
        {
            if (Find(animation) == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return;
            }
            // Only the name is kept; nothing plays or fades, unlike the engine, which blends to
            // the clip over fadeLength seconds.
            m_playing = animation;
        }

        public IEnumerator GetEnumerator()
        {
            return States().GetEnumerator();
        }
    }
}
