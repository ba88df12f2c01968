/*
 * Race mode against a ghost car that replays an earlier recorded run. init sets up the countdown
 * timer and takes the ghost's replay from Game or loads it from disk. It then spawns both cars and
 * ties the player's car to a fresh Replay that it records into. Update detects each car crossing
 * the arrival plane: the first to arrive fixes the result, and once both have arrived a delayed
 * win or gameover follows. win saves the player's replay for later races, and resume_point and
 * resume snapshot and restore the race flags, the timer and the replay positions.
 */
using UnityEngine;

public class mode_course : mode_interface 
{
    // defined in inspector
    // attached by default in inspector:
    public GameObject m_arrivalPlane;   // a plane above which a player must be to win race (must be at track end)

    // defined in main.cs
    internal Replay m_concurrent_replay;

    internal Replay m_player_replay = new Replay();

    // internal state of mode
    private bool f_course_finie = false;
    private bool f_player_arrived = false;
    private bool f_ghost_arrived = false;
    private enum en_result { unknown, youwin, youloose };
    private en_result result = en_result.unknown;
    private Car m_ghost_car = null;

    private UIText guitemps;    // the gui text widget to display time
    
    private bool resume_player_arrived;
    private bool resume_ghost_arrived;
    private bool resume_course_finie;
    private float resume_timer;

    private en_result resume_result; 

    // public functions
    public override void init ()
    {
        base.init();
        f_course_finie = false;
        f_ghost_arrived = false;
        f_player_arrived = false;
        m_timer = gameObject.AddComponent<Timer>();
        m_timer.m_TimerStart = m_PlayTime;
        m_timer.m_TimerEnd = 0;
        m_timer.m_ClientsUpdate.Add(this);
        m_timer.m_ClientsAlarms.Add(this);
        m_timer.m_AutoStop = true;

        // find Game instance
        Game.Create();

        // get other replay (i.e. from previous screen)
        if (Game.Instance.m_other_replay != null)
        {
            m_concurrent_replay = Game.Instance.m_other_replay;
        }
        else
        {
            // try loading, silently fail
            try
            {
                // Any exception from loading leaves m_concurrent_replay null, so the race runs
                // without a ghost.
                m_concurrent_replay = Replay.load(Game.Instance.get_replay_name());
            }
            catch
            {
                m_concurrent_replay = null;
            }

        }
        
		m_main.SpawnPlayer ();
        if (m_concurrent_replay != null)
        {
            int skin = m_concurrent_replay.skin;
            
            // When the ghost uses the player's vehicle, its skin is redrawn until it differs from
            // the player's current skin.
            if(m_concurrent_replay.vehicle == Game.Instance.m_account.m_selected_perso)
            {
                while(skin == Game.Instance.m_account.m_perso_settings[Game.Instance.m_account.m_selected_perso].m_current_skin)
                {
                    int nb_skins = 3;
                    // Range with ints excludes the upper bound, so this picks 0, 1 or 2.
                    skin = UnityEngine.Random.Range(0, nb_skins);
                }
            }
            
            // load Ghost (only if replay is loaded, else no concurrent ghost)
            try 
            {
                m_main.SpawnGhost(Game.m_persoNames[m_concurrent_replay.vehicle], skin);
            }
            catch 
            {                
            }
        }



        // find vehicle num
        int char_num = 0;

        // m_playerModel must appear in Game.m_persoNames, because char_num indexes
        // m_perso_settings below and equals the array length when nothing matches.
        for (char_num = 0; char_num < Game.m_persoNames.Length; char_num++) 
        {
            if (Game.m_persoNames[char_num] == m_main.m_playerModel) 
            {
                break;
            }
        }

        // update cars content
        Car player = m_main.m_player;
        player.m_gamemode = this;
        player.m_replay_tracking.m_replay = m_player_replay;
        // The vehicle index and skin are stored in the recorded replay, and init reads them back
        // when that replay is used to spawn a ghost.
        player.m_replay_tracking.m_replay.vehicle = (sbyte)char_num;
        player.m_replay_tracking.m_replay.skin = (sbyte)Game.Instance.m_account.m_perso_settings[char_num].m_current_skin;
        player.m_isGhost = false;

        // ghost
        Car ghost = m_main.m_ghost;
    	if (ghost) 
        {
            ghost.m_gamemode = this;
            ghost.m_isGhost = true;
            // new model, init replay tracking
            ghost.m_replay_tracking.m_replay = m_concurrent_replay;
        }

        // init other member variables
        m_player_car = player;
        m_ghost_car = ghost;

        // A missing car counts as already arrived, so with no ghost the race ends as soon as the
        // player crosses.
        f_player_arrived = (m_player_car == null);
        f_ghost_arrived = (m_ghost_car == null);

        UI.check_loaded("YouWin Menu");
        UI.check_loaded("GameOver Menu");

        UI.GoPage("hud");
    }
	
	void Update () 
    {
        Car car = null;
        Vector3 pos = Vector3.zero;

        if (!f_player_arrived)
        {
            car = m_player_car;

            // The car position is taken into the arrival plane's local space, and a negative local
            // y counts as crossing.
            pos = m_arrivalPlane.transform.InverseTransformPoint(car.transform.position);

            if (pos.y < 0)
            {
                // Only the first car to arrive sets the result, and the player is checked before
                // the ghost, so if both cross in the same frame the player wins.
                if (result == en_result.unknown)
                    result = en_result.youwin;

                f_player_arrived = true;

                finish(car, result == en_result.youwin);
            }
        }

        if (!f_ghost_arrived)
        {
            car = m_ghost_car;

            pos = m_arrivalPlane.transform.InverseTransformPoint(car.transform.position);

            // The ghost also counts as arrived when its replay tracking reports m_isStopping.
            if (pos.y < 0 || m_ghost_car.m_replay_tracking.m_isStopping)
            {
                if (result == en_result.unknown)
                    result = en_result.youloose;

                f_ghost_arrived = true;

                // The ghost's finish flag is true when the result is youloose, which means the
                // ghost won.
                finish(car, result == en_result.youloose);
            }
        }

        // f_course_finie makes the message and the delayed win or gameover happen once, three
        // seconds after both cars are in.
        if ((!f_course_finie) && f_ghost_arrived && f_player_arrived)
        {
            f_course_finie = true;

            // display message
            if (result == en_result.youwin)
            {
                UI.Item<UIText>("message hud").m_text = "YOU WIN";

                Instantiate(Resources.Load("fx/Feu Artifice"), m_player_car.transform.position, Quaternion.identity);

                Invoke("win", 3);
            }
            else
            {
                UI.Item<UIText>("message hud").m_text = "YOU LOOSE";

                Invoke("gameover", 3);
            }
        }
	}

    void OnTimerAlarm()
    {
        gameover();

    }
    void OnTimerUpdate(float newtime)
    {
        if(guitemps == null)
        {
            guitemps = GameObject.Find("temps").GetComponent<UIText>();
        }

        // display time
        float timeSec = newtime;
        float seconds = Mathf.Repeat(timeSec, 60);
        // The cast truncates toward zero, which matches a floor for non-negative times: 125.5 s
        // gives minute 2 and seconds 5.5, shown as 02:05.50.
        int minute = (int)(timeSec / 60);
        guitemps.m_text = string.Format("{0:00}:{1:00.00}", minute, seconds);
    }

    public override void gameover()
    {
        // Setting f_course_finie and youloose first keeps Update from scheduling another end
        // message, and finish returns at once for a null ghost.
        f_course_finie = true;
        result = en_result.youloose;

        finish(m_player_car, false);
        finish(m_ghost_car, true);

        UI.GoPage("GameOver Menu");
        UI.Page("GameOver Menu").audio.Play();
    }
    public override void win()
    {
        // save replay (overwrites old one if any)
        m_player_replay.save(Game.Instance.get_replay_name());

        finish(m_player_car, true);
        finish(m_ghost_car, false);

        UI.Item<MenuYouWin>("YouWin Menu").f_allow_count = true;
        UI.GoPage("YouWin Menu");
    }

    public override void resume()
    {
        // restore everything !
        f_player_arrived = resume_player_arrived;
        // These values come from the last resume_point; without one they hold their defaults of
        // false, false, false and unknown.
        f_ghost_arrived = resume_ghost_arrived;
        f_course_finie = resume_course_finie;
        result = resume_result;

        m_player_car.Restart();
        m_timer.ResumeAt(resume_timer);

        // rewind all replay buffers

        // player
        if (m_main.m_player != null && m_main.m_player.m_replay_tracking != null
            && m_main.m_player.m_replay_tracking.m_replay != null)
        {
            // The player's buffer is rewound through the Replay itself, while the ghost's tracking
            // component is rewound and its position and speed are then copied onto the car.
            m_main.m_player.m_replay_tracking.m_replay.rewind();
        }

        // ghost
        if (m_main.m_ghost != null && m_main.m_ghost.m_replay_tracking != null)
        {
            m_main.m_ghost.m_replay_tracking.rewind();
            m_main.m_ghost.transform.position = m_main.m_ghost.m_replay_tracking.m_pos;
            m_main.m_ghost.m_speed = m_main.m_ghost.m_replay_tracking.m_speed;
        }

        // restart _321GO for camera
        _321GO go = FindObjectOfType(typeof(_321GO)) as _321GO;
        if (go)
        {
            go.Start();
        }
    }

    public override void resume_point()
    {
        resume_player_arrived = f_player_arrived;
        resume_ghost_arrived = f_ghost_arrived;
        resume_course_finie = f_course_finie;

        resume_timer = m_timer.EllapsedTime;

        resume_result = result;

    }
}
