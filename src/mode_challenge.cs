/*
 * Challenge game mode in which the player must collect a set number of artefacts before a
 * countdown from m_PlayTime reaches zero. init creates a Timer that reports to this component on
 * each update and on its alarm. Update watches the artefact count, and OnTimerAlarm ends the game.
 * The win comes three seconds after the goal is met, and resume_point and resume save and restore
 * the timer position.
 */
using UnityEngine;

public class mode_challenge : mode_interface
{
    private bool f_finished;
    private UIText guitemps;

    private float resume_timer;

    // defined in inspector
    public int m_NumberOfArtifactsToFinish = 1;  

    // Use this for initialization
    public override void init ()
    {
        base.init();
        m_main.SpawnPlayer ();
        m_timer = gameObject.AddComponent<Timer>();
        m_timer.m_TimerStart = m_PlayTime;
        m_timer.m_TimerEnd = 0;
        m_timer.m_ClientsUpdate.Add(this);
        m_timer.m_ClientsAlarms.Add(this);
        m_timer.m_AutoStop = true;

        Car player = m_main.m_player;
        player.m_gamemode = this;
        player.m_replay_tracking.m_replay = null;

        player.m_isGhost = false;

        m_player_car = player;

        UI.check_loaded("YouWin Menu");
        UI.check_loaded("GameOver Menu");

        UI.GoPage("hud");
    }

    void Update()
    {
        // f_finished stops the finish, the fireworks and the delayed win from repeating every
        // frame once the goal is met.
        if(!f_finished)
        {
            if(m_player_car.m_artefacts >= m_NumberOfArtifactsToFinish)
            {
                finish(m_player_car, true);
                Instantiate(Resources.Load("fx/Feu Artifice"), m_player_car.transform.position, Quaternion.identity);

                Invoke("win", 3);
                f_finished = true;
            }
        }
    }

    void OnTimerUpdate(float newtime)
    {
        if(guitemps == null)
        {
            guitemps = GameObject.Find("temps").GetComponent<UIText>();
        }

        // display time
        float timeSec = newtime;
        // Splits the time into minutes and seconds: 125.5 gives seconds 5.5 and minute 2, shown as
        // 02:05.50.
        float seconds = Mathf.Repeat(timeSec, 60);
        int minute = Mathf.FloorToInt((timeSec - seconds) / 60);
        guitemps.m_text = string.Format("{0:00}:{1:00.00}", minute, seconds);
    }

    void OnTimerAlarm()
    {
        gameover();
    }

    public override void gameover ()
    {

        finish(m_player_car, false);

        UI.GoPage("GameOver Menu");
        UI.Page("GameOver Menu").audio.Play();
    }
    public override void win ()
    {
        finish(m_player_car, true);

        UI.Item<MenuYouWin>("YouWin Menu").f_allow_count = true;
        UI.GoPage("YouWin Menu");
    }

    public override void resume()
    {
        m_player_car.Restart();
        // resume_timer stays 0 until resume_point has stored the elapsed time.
        m_timer.ResumeAt(resume_timer);

        // restart _321GO for camera
        _321GO go = FindObjectOfType(typeof(_321GO)) as _321GO;
        if (go)
        {
            go.Start();
        }
    }

    public override void resume_point()
    {
        resume_timer = m_timer.EllapsedTime;

    }
}
