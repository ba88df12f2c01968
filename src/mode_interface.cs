using UnityEngine;

// interface of all game modes (course, challenge, online ...)
public class mode_interface : MonoBehaviour 
{
    // defined in inspector
    public float m_PlayTime = 30;  // how long user can play in this mode (in seconds)

    // defined in Main script
    protected internal Main m_main;

    /// <summary>
    /// Set by each mode's init; finish and Stars rely on the timer that init creates.
    /// </summary>
    protected Car m_player_car;

    // time remaining to reach next star category. once reached 0, game is over
    public float m_RemainingTimeForTwoStars = 10;
    /// <summary>
    /// Both are thresholds on time left, in seconds: with 10 and 20, finishing with 15 s left gives
    /// 2 stars and with 25 s left gives 3.
    /// </summary>
    public float m_RemainingTimeForAllStars = 20;

    protected Timer m_timer;

    /// <summary>
    /// Moves the car into the Finished state, stops the shared timer and closes the car's replay. A
    /// null car is ignored, which lets races without a ghost pass null.
    /// </summary>
    public void finish(Car car, bool f_win)
    {
        if (car == null)
            return;

        // exit race
        FSM_car_param_finished param = new FSM_car_param_finished();    // 'to finished' parametters
        param.f_winner = f_win;                                         // is the winner win the race ?

        car.AskForTransition(CarStatesNames.Finished, param);

        // stop timer
        m_timer.Stop();

        // end of replay
        car.RecordAction(ReplayAction.end_of_replay);

    }

    // virtual methods
    public virtual void init()
    {
        // find Main instance
        m_main = GetComponent<Main>();
    }
    public virtual void win() { }
    public virtual void gameover() { }
    public virtual void resume() { }
    public virtual void resume_point() { }

    /// <summary>
    /// With 0 s left the count is 0. Any time left gives 1, then one more for each threshold met.
    /// If a threshold is 0 or less, that star comes with the first.
    /// </summary>
    public byte Stars
    {
        get
        {
            // 0 stars : passed the finish line
            byte stars = 0;
            
            // 1st star : arrived before game over
            if (m_timer.RemainingTime > 0)
                stars++;

            // more stars if time not too close to game over
            if(m_timer.RemainingTime >= m_RemainingTimeForTwoStars)
                stars++;
            if (m_timer.RemainingTime >= m_RemainingTimeForAllStars)
                stars++;

            return stars;
        }
    }

}
