/*
 * Moves a player or replay-ghost vehicle that rides along splines or flies between them, and
 * drives its particle effects and HUD readouts. Car is a state machine with three states. InAir
 * applies gravity and casts each step's movement segment against splines, connecting to the one it
 * hits. OnSpline advances a signed distance along the current spline with gravity, fuel boost and
 * speed-keeping terms, reads input or replay data, and hands over to a neighbouring spline or back
 * to InAir. Finish stops the car. UpdatePlayer is the per-step entry: it refreshes speed effects,
 * runs the current state, updates the HUD for non-ghosts and then moves the collision sphere,
 * while OnSpline keeps the last-good snapshot that Restart respawns from.
 */
using System;
using System.Xml; //Required
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region CarFx
/// <summary>
/// A timed particle effect: switching it on starts a countdown of duration seconds, and update
/// switches it off once the countdown drops below zero.
/// </summary>
[System.Serializable]
public class FXhandler
{
    public GameObject objfx;
    public float duration = 0;
    internal float countdown;

    /// <summary>
    /// Sets the emit flag on the ParticleEmitter of each direct child of objfx, so every child must
    /// carry one.
    /// </summary>
    void emit(bool f_emit)
    {
        foreach (Transform t in objfx.transform)
            t.gameObject.GetComponent<ParticleEmitter>().emit = f_emit;
    }
    /// <summary>
    /// The getter reports active while countdown is positive. With duration 0, setting true turns
    /// the emitters on but leaves countdown at 0, so the getter reads false and update never stops
    /// them; they stay on until Emit is set false.
    /// </summary>
    public bool Emit
    {
        get { return countdown > 0; }
        set
        {
            if (value)
            {
                countdown = duration;
                emit(true);
            }
            else
            {
                emit(false);
                countdown = 0;
            }
        }
    }
    /// <summary>
    /// Called by CarFx once per game-clock iteration. Setting Emit true again before expiry
    /// restarts the countdown, which UpdatePlayer does every step for the speed effects.
    /// </summary>
    internal void update(float dt)
    {
        if (countdown > 0)
        {
            countdown = countdown - dt;
            if (countdown < 0) Emit = false;
        }
    }
}
public class CarFx : MonoBehaviour
{
    public FXhandler Jump;
    public FXhandler BigJump;
    public FXhandler Invincible;
    public FXhandler SpeedMedium;
    public FXhandler SpeedHigh;

    /// <summary>
    /// Turns every effect off and zeroes its countdown at scene start.
    /// </summary>
    void Start()
    {
        Jump.Emit = false;
        BigJump.Emit = false;
        Invincible.Emit = false;
        SpeedMedium.Emit = false;
        SpeedHigh.Emit = false;
    }
    void Update()
    {
        float dt= TimeGame.m_dt;
        // Effects advance with the same step and iteration count as the game clock, so
        // countdowns follow game time rather than frame time.
        for (int i = 0; i < TimeGame.m_iterations; ++i)
        {
            Jump.update(dt);
            BigJump.update(dt);
            Invincible.update(dt);
            SpeedMedium.update(dt);
            SpeedHigh.update(dt);
        }
    }
}
#endregion

#region Car
public class Car : FSM<Car>
{
    #region Anim

    /// <summary>
    /// The order of these values must match the order of the clips in the child Animation
    /// component, because Start pairs them by index.
    /// </summary>
    public enum ECarAnim
    {
        run,
        boost,
        hard,
        look_back,
        too_fast,
        flying,
        iwin, iloose,ricane
    };
    protected ECarAnim m_eAnim = ECarAnim.run;
    protected Animation m_subAnimation = null;
    /// <summary>
    /// Built in Start from the clip order; setting CurrentAnim to a value with no entry makes the
    /// dictionary lookup throw.
    /// </summary>
    protected Dictionary<ECarAnim, string> m_dicanim = new Dictionary<ECarAnim, string>();
    public Texture[] m_textures;

    /// <summary>
    /// Cross-fades over 0.12 s only when the value changes, so repeated assignments each step cost
    /// nothing. The initial value is run, so assigning run first does not start a fade.
    /// </summary>
    public ECarAnim CurrentAnim
    {
        get { return m_eAnim; }
        set
        {
            if (m_eAnim != value)
            {
                m_eAnim = value;
                m_subAnimation.CrossFade(m_dicanim[m_eAnim], 0.12f);
            }
        }
    }
    #endregion
    #region replay
    internal ReplayTracking m_replay_tracking = new ReplayTracking();
    #endregion

    /// <summary>
    /// Current spline and the car's position on it, as a distance along it that is converted to a
    /// cursor before sampling. The field is null while in the air.
    /// </summary>
    internal Spline_SplinePointController m_currentSpline;
    internal SplineSide m_currentSplineSide;
    internal float m_currentDistanceOnSpline;
    /// <summary>
    /// Euler angles relative to the spline orientation: y is the yaw (0 along the tangent, 180
    /// against it), z is the roll (0 above the spline, 180 below). The wanted values are targets
    /// that the actual angles ease toward.
    /// </summary>
    internal Vector3 m_eulerAnglesInSplineRef;
    internal Vector3 m_wantedEulerAnglesInSplineRef;

    internal Vector3 m_speed;

    /*
     * INTERIEUR
     */

    // CAN
    internal float m_canContent; // in GigaWatts
    /// <summary>
    /// Snapshot saved each OnSpline step that keeps the car on a spline; Restart reads it back.
    /// </summary>
    internal float m_lastGoodTime = 0;
    internal SplineSide m_lastGoodSide ;
    internal float m_lastGoodDistOnSpline;
    internal Spline_SplinePointController m_lastGoodSpline;
    internal Vector3 m_lastGoodPos = Vector3.zero;
    internal Vector3 m_lastGoodWantedAngles = Vector3.zero;
    internal Vector3 m_lastGoodSpeed = Vector3.zero;
    internal Quaternion m_lastGoodRot = Quaternion.identity;
    internal DebugDeathMap m_debugDeathMap;

    internal int m_coinRatio = 1;
    internal CarFx m_fx;
    internal mode_interface m_gamemode;
    internal bool m_isGhost = false;

    #region Charactéristiques

    public float m_gravityWhenFlying = 20f;
    public float m_gravityOnSpline = 20f;

    public float m_jumpImpulseSpeed = 100f;

    public float m_speedMin = 33f;
    public float m_speedAverage = 50f;
    public float m_speedMax = 200f;

    public float m_canConsommation = 0.1f; // in GigaWatts.S^-1
    public float m_canCapacity = 1f; // in GigaWatts
    public float m_canNeededContentForMaxBoost = 1f; // in GigaWatts

    public float m_canBoostAcceleration = 50f;
    public float m_KAccelerateToAverage = 1f;
    public float m_KDecelerateToAverage = 0.1f;

    public float m_masse = 1f; // in kg - à utiliser pour calculs d'énergies genre E=1/2*m*V² ou P=F.S
    public float m_rebond = 0.33f; // % d'energie restitué suite à un choc 

    public float m_rotationSpeedAroundSpline = 1f; // in degree.s^-1
    public float m_rotationSpeedToTurnBack = 1f; // in degree.s^-1
    internal int m_coins;
    internal int m_artefacts = 0;
    internal int m_bigartefacts = 0;
    /// <summary>
    /// Seconds of remaining invulnerability, counted down in OnSpline for the player only.
    /// </summary>
    internal float m_invulnerability_counter = 0;

    public bool m_invincibleMode = false;
    #endregion

    #region collider
    /// <summary>
    /// The collision sphere, with its centre kept in local space and converted to world space after
    /// each update.
    /// </summary>
    internal Vector3 m_collider_globalcenter;
    internal Vector3 m_collider_localcenter;
    internal float m_collider_radius;
    public Transform m_GraphicMesh;
    #endregion

    /// <summary>
    /// Centre of the graphic mesh bounds in the car's local space, with radius equal to half the
    /// bounds height. Without bounds the radius is 0, and collidesWith then reports nothing, since
    /// a squared distance is never below 0.
    /// </summary>
    void compute_collider()
    {
        Bounds b;
        if (Misc.get_bounds(m_GraphicMesh, out b))
        {
            m_collider_localcenter = transform.InverseTransformPoint(b.center);
            m_collider_radius = b.extents.y;
        }
        else
        {
            m_collider_localcenter = Vector3.zero;
            m_collider_radius = 0;
        }
    }
    /// <summary>
    /// Must run after the transform moves; UpdatePlayer calls it after the state update.
    /// </summary>
    void update_collider()
    {
        m_collider_globalcenter = transform.TransformPoint(m_collider_localcenter);
    }
    /// <summary>
    /// The sphere touches the box when the squared distance from the box to the sphere centre is
    /// below the squared radius.
    /// </summary>
    public bool collidesWith(Bounds box)
    {
        return box.SqrDistance(m_collider_globalcenter) < m_collider_radius * m_collider_radius;
    }


    /// <summary>
    /// When no DebugDeathMap object exists, Find returns null and GetComponent throws; the catch
    /// leaves the field null, and every later use checks it first.
    /// </summary>
    void Awake()
    {
        m_currentSpline = null;
        m_speed = Vector3.zero;
        compute_collider();
        try { m_debugDeathMap = GameObject.Find("DebugDeathMap").GetComponent<DebugDeathMap>(); }
        catch { m_debugDeathMap = null; }
    }

    /// <summary>
    /// The states must be added before the first transition. A car given a spline in the editor
    /// snaps onto it; otherwise it starts falling.
    /// </summary>
    void Start()
    {
        m_fx = gameObject.GetComponentInChildren<CarFx>();
        try { m_gamemode = Main.Instance.GetComponent<mode_interface>(); }
        catch { }
        int i = 0;
        m_subAnimation = GetComponentInChildren<Animation>();
        // Maps the clips to enum values by their order in the Animation component: the first clip
        // becomes run, the second boost, and so on.
        foreach (AnimationState state in m_subAnimation)
        {
            m_dicanim.Add((ECarAnim)i, state.name);
            ++i;
        }
        AddState(new CarStateInAir(this, CarStatesNames.InAir));
        AddState(new CarStateOnSpline(this, CarStatesNames.OnSpline));
        AddState(new CarStateFinish(this, CarStatesNames.Finished));
        if (m_currentSpline)
            ConnectToSpline();
        else
            DoStateTransition(CarStatesNames.InAir);
    }

    /// <summary>
    /// Copies the hit spline, side and distance, then snaps the car onto the spline.
    /// </summary>
    public void ConnectToSpline(SplineCollision col)
    {
        SetSplineInfo(col);
        ConnectToSpline();
    }

    public void SetSplineInfo(SplineCollision col)
    {
        m_currentSpline = col.spline;
        m_currentSplineSide = col.splineSide;
        m_currentDistanceOnSpline = col.distanceOnSpline;
    }

    /// <summary>
    /// Puts the car on the spline point, facing 0 if its forward agrees with the tangent and 180
    /// otherwise, with roll 0 above and 180 below. It sets the current angles equal to the targets
    /// so there is no easing, then enters OnSpline, whose OnEnter repeats this placement.
    /// </summary>
    public void ConnectToSpline()
    {
        float c = m_currentSpline.DistanceToCursor(m_currentDistanceOnSpline);
        Vector3 t = m_currentSpline.GetTangent(c);
        transform.position = m_currentSpline.GetPointOnSegment(c);
        m_wantedEulerAnglesInSplineRef.x = 0;
        m_wantedEulerAnglesInSplineRef.y = Vector3.Dot(t, transform.forward) >= 0 ? 0 : 180;
        m_wantedEulerAnglesInSplineRef.z = m_currentSplineSide == SplineSide.Above ? 0 : 180;
        m_eulerAnglesInSplineRef = m_wantedEulerAnglesInSplineRef;
        DoStateTransition(CarStatesNames.OnSpline);
    }
    /// <summary>
    /// Duration 0 keeps the invincible effect on with no countdown to stop it. Ghost replays are
    /// flagged so they show the same mode.
    /// </summary>
    public void SetInvinvible()
    {
        m_fx.Invincible.duration = 0f;
        m_fx.Invincible.Emit = true;
        m_invincibleMode = true;
        if (m_replay_tracking != null && m_replay_tracking.m_replay != null)
            m_replay_tracking.m_replay.f_invincible = true;

    }
    /// <summary>
    /// Respawns from the last-good snapshot at 1.5 × m_speedMax, unless a positive revival speed
    /// overrides it, in the direction of the last saved speed. For example, m_speedMax 200 gives
    /// 300. A zero saved speed normalises to zero, so the car restarts still.
    /// </summary>
    public void Restart()
    {
        if (m_debugDeathMap && !m_isGhost)
            m_debugDeathMap.end_pos(transform.position);
        float speed = 1.5f * m_speedMax;
        if (Main.Instance.m_RevivalSpeed > 0)
            speed = Main.Instance.m_RevivalSpeed;
        transform.rotation = m_lastGoodRot;
        // The 3-unit lift is replaced when OnSpline's OnEnter places the car back on the spline
        // point.
        transform.position = m_lastGoodPos + 3 * Vector3.up;
        m_speed = speed * m_lastGoodSpeed.normalized;
        m_currentDistanceOnSpline = m_lastGoodDistOnSpline;
        m_currentSpline = m_lastGoodSpline;
        m_currentSplineSide = m_lastGoodSide;
        m_wantedEulerAnglesInSplineRef = m_lastGoodWantedAngles;
        m_eulerAnglesInSplineRef = m_lastGoodWantedAngles;
        DoStateTransition(CarStatesNames.OnSpline);
    }

    /// <summary>
    /// A ghost first advances its replay and adds the replayed pill gain to its fuel, so the state
    /// update below sees the replayed values.
    /// </summary>
    public void UpdatePlayer()
    {
        if (m_isGhost)
        {
            m_replay_tracking.update();
            m_canContent += m_replay_tracking.m_pillgain;
        }
        if (m_fx != null)
        {
            // Speed bands: above m_speedAverage the high effect, above m_speedMin the medium one,
            // otherwise neither. With the defaults 33 and 50, a speed of 40 shows the medium
            // effect.
            if (m_speed.magnitude > m_speedAverage)
            {

                m_fx.SpeedHigh.Emit = true;
                m_fx.SpeedMedium.Emit = false;
            }
            else if (m_speed.magnitude > m_speedMin)
            {
                m_fx.SpeedHigh.Emit = false;
                m_fx.SpeedMedium.Emit = true;
            }
            else
            {
                m_fx.SpeedHigh.Emit = false;
                m_fx.SpeedMedium.Emit = false;
            }
        }
        // Runs the current state before the HUD and the collider, so both reflect this step's
        // movement.
        UpdateFSM();
        if (!m_isGhost)
            HudUpdate();
        update_collider();
    }

    /// <summary>
    /// Replaces the velocity rather than adding to it, scaled by 1/m_masse: a mass of 2 halves the
    /// booster impulse.
    /// </summary>
    public void NotifyCrossedByBooster(Booster booster)
    {
        m_speed = 1 / m_masse * booster.GetImpulseSpeed();
        CurrentAnim = ECarAnim.look_back;
    }

    void OnTriggerEnter(Collider collider)
    {
        Obstacle obstacle = null;
        for (Transform t = collider.transform; t != null; t = t.parent)
        {
            obstacle = t.gameObject.GetComponent<Obstacle>();
            if (obstacle != null) break;
        }
    }

    /// <summary>
    /// Records only for a non-ghost with an active replay. On a spline it stores the spline name,
    /// distance and speed along the tangent; in the air it stores a null name and zeros with the
    /// world position.
    /// </summary>
    public void RecordAction(ReplayAction rpa)
    {
        if (m_replay_tracking != null && !m_isGhost && m_replay_tracking.m_replay != null)
        {
            if (m_currentSpline != null)
            {
                float dist = m_currentDistanceOnSpline;
                float cursor = m_currentSpline.DistanceToCursor(dist);

                Vector3 t = m_currentSpline.GetTangent(cursor);
                // Signed speed along the tangent, negative when the car moves toward distance 0.
                float v = Vector3.Dot(m_speed, t);
                m_replay_tracking.m_replay.add(rpa, m_currentSpline.name, dist, v, transform.position);
            }
            else
                m_replay_tracking.m_replay.add(rpa, null, 0, 0, transform.position);
        }
    }

    /// <summary>
    /// HUD widgets are looked up by name on first use and cached.
    /// </summary>
    private UIText guiscore;
    private UIText guitemps;
    private UIText guiartefacts;
    private UIText guiartefactstot;
    private UIImage guiJaugeFront;
    private UIText guiSpeed;
    private UIText guiMessage;
    private UIBaseItem guiArtefact;

    public void HudUpdate()
    {
        if (guiscore == null) guiscore = GameObject.Find("score").GetComponent<UIText>();
        if (guitemps == null) guitemps = GameObject.Find("temps").GetComponent<UIText>();
        if (guiartefacts == null) guiartefacts = GameObject.Find("num_artefacts").GetComponent<UIText>();
        if (guiartefactstot == null) guiartefactstot = GameObject.Find("tot_artefacts").GetComponent<UIText>();
        if (guiMessage == null) guiMessage = GameObject.Find("message hud").GetComponent<UIText>();
        if (guiArtefact == null) guiArtefact = UI.Item("artefact");
        // Format sections for positive, negative and zero values: 12345 shows grouped, and
        // negative and zero values both show 0.
        guiscore.m_text = string.Format("{0:#,#;0;0}", m_coins);
        guiartefacts.m_text = string.Format("{0}", m_artefacts);
        mode_interface gm = Main.Instance.GetComponent<mode_interface>();
        if (gm is mode_challenge)
        {
            mode_challenge mode = gm as mode_challenge;
            guiartefactstot.m_text = string.Format("/{0}", mode.m_NumberOfArtifactsToFinish);
            guiArtefact.enabled = true;

        }
        else
        {
            guiArtefact.enabled = false;
            // In modes other than challenge, the total-artefacts label is blanked and its icon
            // hidden.
            guiartefactstot.m_text = string.Format(" ", m_artefacts);
        }
        if (!guiJaugeFront)
            guiJaugeFront = UI.Item("jauge_front") as UIImage;

        // The fuel gauge is 240 pixels at full capacity; content 0.5 with capacity 1 gives 120.
        guiJaugeFront.m_imageRect.width = (int)((240 * m_canContent / m_canCapacity));
        if (!guiSpeed)
            guiSpeed = UI.Item("speed") as UIText;
        guiSpeed.m_text = ((int)m_speed.magnitude).ToString();
    }
}
#endregion
#region STATE: Car/InAir

/*
 *  InAir
 */

internal class CarStateInAir : FSM_State<Car>
{
    /// <summary>
    /// Seconds left before the fall sound plays, reset to 2 on each entry to the air.
    /// </summary>
    float m_falling_countdown = 0f;
    public CarStateInAir(Car car, string name): base(car, name) { }

    /// <summary>
    /// Clearing the spline marks the car as airborne for other code and for the jump path.
    /// </summary>
    public override void OnEnter(FSM_StateParams parameters)
    {
        m_fsm.m_currentSpline = null;
        m_fsm.CurrentAnim = Car.ECarAnim.flying;
        UI.Item<UIText>("message hud").m_text = string.Empty;
        m_falling_countdown = 2f;
    }

    /// <summary>
    /// Falling below y = 0 ends the game before any movement is applied.
    /// </summary>
    public override void OnUpdate()
    {
        float dt = TimeGame.m_dt;

        if (m_fsm.transform.position.y < 0)
        {
            Main.Instance.GameOver();
            return;
        }

        if (m_fsm.m_debugDeathMap && !m_fsm.m_isGhost)
            m_fsm.m_debugDeathMap.fly_pos(m_fsm.transform.position);

        m_fsm.RecordAction(ReplayAction.air_point);

        // Decrease/Increase speed from gravity
        Vector3 gravityUnit = CollisionManager.Instance.ComputeGravity(m_fsm.transform.position);
        // Gravity direction comes from the collision manager at the current position, scaled by
        // m_gravityWhenFlying.
        m_fsm.m_speed += m_fsm.m_gravityWhenFlying * dt * gravityUnit;

        // Move
        Vector3 endPoint = m_fsm.transform.position + m_fsm.m_speed * dt;
        // A ghost's end point is pulled toward the replayed position by 10·dt of the gap, which is
        // 20% at dt 0.02.
        if (m_fsm.m_isGhost)
            endPoint += 10 * (m_fsm.m_replay_tracking.m_pos - endPoint) * dt;
        Segment movement = new Segment(m_fsm.transform.position, endPoint);

        // Test if it collided during frame
        SplineCollision splineCol = new SplineCollision();
        // End margin: twice the distance covered this step, capped at 5. At speed 100 and dt 0.02
        // it is 4.
        float delta = Mathf.Min(m_fsm.m_speed.magnitude * 2f * dt, 5f);
        // && binds tighter than ||, so the car keeps flying when nothing is hit, or when the hit
        // lies within the margin of a spline end that has no neighbour on that side. This stops it
        // from catching the open tip of a spline.
        if (!CollisionManager.Instance.SegmentCastFast(movement, ref splineCol) || (splineCol.distanceOnSpline <= delta && splineCol.spline.PreviousSpline == null || splineCol.distanceOnSpline >= splineCol.spline.Length - delta && splineCol.spline.NextSpline == null))
        {
            // The look direction removes 66% of the velocity's gravity component, so the nose dips
            // less than the real trajectory; m_speed itself is unchanged.
            float p1 = Vector3.Dot(m_fsm.m_speed, gravityUnit);
            Vector3 newSpeed = m_fsm.m_speed - 0.66f * p1 * gravityUnit;
            m_fsm.transform.LookAt(m_fsm.transform.position + newSpeed, -gravityUnit);
            m_fsm.transform.position = Misc.ToVector3(movement.endPoint);
            // The fall sound plays once, when the countdown reaches zero.
            if (m_falling_countdown > 0)
            {
                m_falling_countdown -= dt;
                if (m_falling_countdown <= 0)
                {
                    m_falling_countdown = 0f;
                    if (m_fsm.audio)
                        m_fsm.audio.Play();
                }
            }
        }
        else
        {
            m_fsm.ConnectToSpline(splineCol);
        }
    }
}
#endregion
#region STATE: Car/Finish

/// <summary>
/// Passed when entering Finish; OnEnter casts to this type, so other parameter types throw and null
/// fails on the field read.
/// </summary>
public class FSM_car_param_finished : FSM_StateParams
{
    public bool f_winner = false;
}

internal class CarStateFinish : FSM_State<Car>
{
    public CarStateFinish(Car car, string name) : base(car, name) {}

    public override void OnEnter(FSM_StateParams parameters)
    {
        // Chooses the win or lose animation and stops the car.
        FSM_car_param_finished p = (FSM_car_param_finished)parameters;
        if (!p.f_winner)
            m_fsm.CurrentAnim = Car.ECarAnim.iloose;
        else
            m_fsm.CurrentAnim = Car.ECarAnim.iwin;
        m_fsm.m_speed = Vector3.zero;
    }
}
#endregion
#region STATE: Car/OnSpline

internal class CarStateOnSpline : FSM_State<Car>
{
    public CarStateOnSpline(Car car, string name) : base(car, name) { }

    /// <summary>
    /// Places the car on the spline and sets its facing and roll as ConnectToSpline does, then
    /// keeps the speed magnitude but turns it along the tangent.
    /// </summary>
    public override void OnEnter(FSM_StateParams parameters)
    {
        UI.Item<UIText>("message hud").m_text = string.Empty;
        float cursor = m_fsm.m_currentSpline.DistanceToCursor(m_fsm.m_currentDistanceOnSpline);
        m_fsm.transform.position = m_fsm.m_currentSpline.GetPointOnSegment(cursor);
        Vector3 tangent = m_fsm.m_currentSpline.GetTangent(cursor);
        m_fsm.m_wantedEulerAnglesInSplineRef.x = 0;
        m_fsm.m_wantedEulerAnglesInSplineRef.y = Vector3.Dot(tangent, m_fsm.transform.forward) >= 0 ? 0 : 180;
        m_fsm.m_wantedEulerAnglesInSplineRef.z = m_fsm.m_currentSplineSide == SplineSide.Above ? 0 : 180;
        m_fsm.m_eulerAnglesInSplineRef = m_fsm.m_wantedEulerAnglesInSplineRef;

        // Mathf.Sign(0) is 1, so a velocity perpendicular to the tangent, for example (0,-10,0)
        // against tangent (1,0,0), becomes (10,0,0).
        float sign = Mathf.Sign(Vector3.Dot(m_fsm.m_speed, tangent));
        m_fsm.m_speed = sign * m_fsm.m_speed.magnitude * tangent;
        m_fsm.CurrentAnim = Car.ECarAnim.run;
        m_fsm.RecordAction(ReplayAction.reception_point);
    }

    /// <summary>
    /// Moves the car one step along the spline. It builds an acceleration along the tangent, reads
    /// jump and side switch from input or replay, then either leaves into the air or resolves
    /// spline ends, saves the last-good snapshot, places and rotates the car, and picks an
    /// animation.
    /// </summary>
    public override void OnUpdate()
    {
        float dt = TimeGame.m_dt;

        Spline_SplinePointController spline = m_fsm.m_currentSpline;
        Vector3 tangent = spline.GetTangent(spline.DistanceToCursor(m_fsm.m_currentDistanceOnSpline));
        // A direction perpendicular to both the world x axis and the tangent, used as the jump
        // direction.
        Vector3 normal = Vector3.Cross(Vector3.right, tangent);
        // +1 when the car faces along the tangent and -1 against it. signedSpeed puts the speed
        // magnitude in the facing direction.
        float carOrientationSign = Mathf.Sign(Vector3.Dot(m_fsm.transform.forward.normalized, tangent));
        // gravityT is the share of downward gravity along the tangent, from -1 to 1; gravityNT is
        // its size on slopes.
        float gravityT = Vector3.Dot(Vector3.down, tangent);
        float gravityNT = Mathf.Abs(gravityT);
        float speedMagnitude = m_fsm.m_speed.magnitude;

        float signedSpeed = carOrientationSign * speedMagnitude;
        float acceleration = 0f;

        // Manage CAN
        m_fsm.m_canContent = Mathf.Clamp(m_fsm.m_canContent, 0, m_fsm.m_canCapacity);
        // Fuel drives boost in proportion up to the needed content. With needed 1 and content
        // 0.25, the factor is 0.25, giving boost 12.5 at the default acceleration and burning
        // 0.025·dt.
        float canFactor = Mathf.Clamp01(Mathf.InverseLerp(0.0f, m_fsm.m_canNeededContentForMaxBoost, m_fsm.m_canContent)); // 1 when enough fuel, 0 when out
        float boostAcceleration = m_fsm.m_canBoostAcceleration * canFactor;
        m_fsm.m_canContent = Mathf.Max(m_fsm.m_canContent - canFactor * m_fsm.m_canConsommation * dt, 0);

        // With the default boost acceleration of 50, the boost animation needs content above 0.04
        // of the needed amount.
        bool boosting = boostAcceleration > 2; // to force car animation boost
        
        // Better movement
        float accelerateToAverage = m_fsm.m_KAccelerateToAverage * (m_fsm.m_speedAverage - m_fsm.m_speedMin) * Mathf.Clamp01(Mathf.InverseLerp(m_fsm.m_speedAverage, m_fsm.m_speedMin, speedMagnitude));
        // Pull-up is full below m_speedMin and fades to 0 at m_speedAverage; with the defaults,
        // speed 41.5 gets 8.5. Drag starts at average and reaches -K at m_speedMax; speed 125 gets
        // -0.05.
        float decelerateToAverage = -m_fsm.m_KDecelerateToAverage * Mathf.Clamp01(Mathf.InverseLerp(m_fsm.m_speedAverage, m_fsm.m_speedMax, speedMagnitude));

        // Go up above
        float upboost = 0.0f;
        // Extra push only while climbing: its factor is 2 at or below 0.8 × m_speedMin and 0 at or
        // above 1.2 × m_speedMin, which is 26.4 and 39.6 with the defaults.
        if (m_fsm.transform.forward.y > 0)
        {
            float upboostFac = 2f * Mathf.Clamp01(Mathf.InverseLerp(m_fsm.m_speedMin * 1.2f, m_fsm.m_speedMin * 0.8f, speedMagnitude));
            upboost = upboostFac * gravityNT * m_fsm.m_gravityOnSpline;
        }

        // Gravity acts along the tangent whatever the facing; the other terms act in the facing
        // direction.
        acceleration += m_fsm.m_gravityOnSpline * gravityT;
        acceleration += carOrientationSign * (upboost + accelerateToAverage + boostAcceleration + decelerateToAverage);

        // Clamped to ±m_speedMax before moving; the SpeedUp spline type can raise it further
        // below.
        signedSpeed = Mathf.Clamp(signedSpeed + acceleration * dt, -m_fsm.m_speedMax, m_fsm.m_speedMax);

        float previousDistance = m_fsm.m_currentDistanceOnSpline;
        m_fsm.m_currentDistanceOnSpline += signedSpeed * dt;
        // A ghost's distance is pulled toward the replay position, measured along the tangent.
        if (m_fsm.m_isGhost)
            m_fsm.m_currentDistanceOnSpline += 10 * Vector3.Dot(m_fsm.m_replay_tracking.m_pos - m_fsm.transform.position, tangent) * dt;

        bool jumping = false;
        bool reverse = false;
        // GetButtonDown reports only presses that began this frame. The pressed direction is
        // compared with the car's up, so "up" means jump on either side of the spline.
        if (!m_fsm.m_isGhost)
        {
            // récuperation des "flow"
            int vertical = 0; int horizonatl = 0;
            if (Input.GetButtonDown("Left")) horizonatl--;
            if (Input.GetButtonDown("Right")) horizonatl++;
            if (Input.GetButtonDown("Up")) vertical++;
            if (Input.GetButtonDown("Down")) vertical--;

            // enregistre la direction
            Vector3 direction = new Vector3(0, vertical, horizonatl);
            float sens = Vector3.Dot(m_fsm.transform.up, direction);
            if (sens > 0.1f) jumping = true;
            else if (sens < -0.1f) reverse = true;

            // récupère une action de saut/switch pillule sur les contrôles visuels
            UIRootItem hud = GameObject.Find("hud").GetComponent<UIRootItem>();
            // HUD buttons pressed this frame can also trigger a jump or a side switch, or use the
            // held pill.
            foreach (UIBaseItem control in hud.m_just_pressed)
            {
                switch (control.name)
                {
                    case "saut":
                        control.audio.Play();
                        jumping = true;
                        break;
                    case "reverse":
                        control.audio.Play();
                        reverse = true;
                        break;
                    case "bulle basse": // test all pills here
                        HUD h = GameObject.Find("hud").GetComponent<HUD>();
                        switch (h.CurrentAmmo)
                        {
                            case AmmoType.BulletTime: break;
                            case AmmoType.Invulnerability:
                                m_fsm.m_invulnerability_counter = Globals.m_invulnerability_duration;
                                break;
                            case AmmoType.RocketJump: jumping = true; break;
                            case AmmoType.TimeBonus:
                                Timer t = Main.Instance.GetComponent<Timer>();
                                // A counting-down timer gains the bonus time; a counting-up timer
                                // has it subtracted.
                                if (t.IsCountDown) t.CurrentTime += Globals.m_timebonus_value;
                                else t.CurrentTime -= Globals.m_timebonus_value;
                                break;
                            case AmmoType.Revival: break;
                            default: break;
                        }
                        break;
                    default: break;
                }
            }

            // vérifie et décrémente l'invulnérabilité
            if (m_fsm.m_invulnerability_counter > 0f)
            {
                // When the counter ends, the invincible effect is switched off unless the
                // permanent invincible mode is on.
                m_fsm.m_invulnerability_counter -= dt;
                if (m_fsm.m_invulnerability_counter <= 0f)
                {
                    m_fsm.m_invulnerability_counter = 0f;
                    if (!m_fsm.m_invincibleMode)
                        m_fsm.m_fx.Invincible.Emit = false;
                }
            }
        }
        else if (m_fsm.m_gamemode)
        {
            // Ghosts take jump and side switch from the replay, and only when a game mode
            // component was found.
            jumping = m_fsm.m_replay_tracking.m_isJumping;
            reverse = (m_fsm.m_currentSplineSide == SplineSide.Above && m_fsm.m_replay_tracking.m_isGoingBelow) || (m_fsm.m_currentSplineSide == SplineSide.Below && m_fsm.m_replay_tracking.m_isGoingAbove);
        }

        if (jumping)
        {
            m_fsm.RecordAction(ReplayAction.jump);
            if (m_fsm.m_fx != null)
                m_fsm.m_fx.BigJump.Emit = true;
            // The impulse goes along +normal above the spline and -normal below it.
            if (m_fsm.m_currentSplineSide == SplineSide.Above)
                m_fsm.m_speed += m_fsm.m_jumpImpulseSpeed * normal;
            else
                m_fsm.m_speed -= m_fsm.m_jumpImpulseSpeed * normal;

            m_fsm.m_currentSpline = null;
            // The car moves one step along the new velocity before InAir takes over; the spline
            // was cleared just above.
            m_fsm.transform.position += m_fsm.m_speed * dt;
            m_fsm.DoStateTransition(CarStatesNames.InAir);
        }
        else
        {
            // Distance outside [0, Length] means the car passed an end: below 0 leads to the
            // spline before, beyond Length to the spline after.
            if (m_fsm.m_currentDistanceOnSpline >= m_fsm.m_currentSpline.Length || m_fsm.m_currentDistanceOnSpline <= 0)
            {
                Spline_SplinePointController currentSpline = m_fsm.m_currentSpline;
                // With no neighbour, the car drops into the air without saving a last-good
                // snapshot.
                Spline_SplinePointController nextSpline = (m_fsm.m_currentDistanceOnSpline <= 0) ? currentSpline.m_spline_before : currentSpline.m_spline_after;
                if (!nextSpline)
                {
                    m_fsm.DoStateTransition(CarStatesNames.InAir);
                    return;
                }
                else if (nextSpline == currentSpline)
                { // Handle circuits
                    // A spline that links to itself is a loop: length 100 turns distance 103 into
                    // 3 and -2 into 98.
                    m_fsm.m_currentDistanceOnSpline = Mathf.Repeat(m_fsm.m_currentDistanceOnSpline, currentSpline.Length);
                    // previousDistance is rebuilt from the wrapped value so the yaw check below
                    // does not read the wrap as a turn back.
                    previousDistance = m_fsm.m_currentDistanceOnSpline - signedSpeed * dt;
                }
                else
                {
                    // x of the nearest cursor is the position along the next spline; the sign of y
                    // decides the side.
                    Vector3 virtualCursor = nextSpline.GetNearestCursor(m_fsm.transform.position);
                    float c = virtualCursor.x;
                    m_fsm.m_currentDistanceOnSpline = nextSpline.CursorToDistance(c);
                    m_fsm.m_currentSpline = nextSpline;
                    // Speed, yaw and roll are reset for the new spline's tangent with no easing.
                    m_fsm.m_currentSplineSide = virtualCursor.y >= 0 ? SplineSide.Above : SplineSide.Below;

                    tangent = nextSpline.GetTangent(c);
                    carOrientationSign = Mathf.Sign(Vector3.Dot(m_fsm.transform.forward.normalized, tangent));
                    signedSpeed = carOrientationSign * Mathf.Abs(signedSpeed);
                    previousDistance = m_fsm.m_currentDistanceOnSpline - signedSpeed * dt;

                    spline = m_fsm.m_currentSpline;
                    m_fsm.m_wantedEulerAnglesInSplineRef.x = 0;
                    m_fsm.m_wantedEulerAnglesInSplineRef.y = carOrientationSign >= 0 ? 0 : 180;
                    m_fsm.m_wantedEulerAnglesInSplineRef.z = m_fsm.m_currentSplineSide == SplineSide.Above ? 0 : 180;
                    m_fsm.m_eulerAnglesInSplineRef = m_fsm.m_wantedEulerAnglesInSplineRef;
                }
            }

            // Sauvegarde le dernier bon moment
            m_fsm.m_lastGoodPos = m_fsm.transform.position;
            // The transform still holds last step's placement here; the new position is set
            // further down.
            m_fsm.m_lastGoodRot = m_fsm.transform.rotation;
            m_fsm.m_lastGoodWantedAngles = m_fsm.m_wantedEulerAnglesInSplineRef;
            m_fsm.m_lastGoodSpeed = m_fsm.m_speed;
            m_fsm.m_lastGoodTime = TimeGame.m_time;
            m_fsm.m_lastGoodDistOnSpline = m_fsm.m_currentDistanceOnSpline;
            m_fsm.m_lastGoodSpline = m_fsm.m_currentSpline;
            m_fsm.m_lastGoodSide = m_fsm.m_currentSplineSide;
            if (m_fsm.m_gamemode)
                m_fsm.m_gamemode.resume_point();
            if (m_fsm.m_debugDeathMap && !m_fsm.m_isGhost)
                m_fsm.m_debugDeathMap.start_pos(m_fsm.transform.position);

            switch (spline.m_Type)
            {
                // Drag grows with the cube of the speed and is capped at 1/dt so one step can
                // remove all of it at most. Speed 100 at dt 0.02 loses 5·100·0.02, which is 10.
                case SplineType.SlowDown: signedSpeed -= Mathf.Min(5 * signedSpeed * signedSpeed / (100 * 100), 1 / dt) * signedSpeed * dt; break;
                // Adds 0.6 × m_speedMax per second in the current direction, with zero counting as
                // forward, clamped to ±2 × m_speedMax. For m_speedMax 200 that is 120 per second
                // up to 400.
                case SplineType.SpeedUp: signedSpeed += (Mathf.Sign(signedSpeed) * 0.6f) * m_fsm.m_speedMax * dt; signedSpeed = Mathf.Clamp(signedSpeed, -2 * m_fsm.m_speedMax, 2 * m_fsm.m_speedMax); break;
            }

            float finalCursor = spline.DistanceToCursor(m_fsm.m_currentDistanceOnSpline);
            Vector3 finalPosition = spline.GetPointOnSegment(finalCursor);
            // The car rides m_radius off the spline centre line, on its own up side.
            finalPosition += m_fsm.transform.up * spline.m_radius;
            m_fsm.m_speed = tangent * signedSpeed;
            m_fsm.transform.position = finalPosition;

            // Soft rotation around Y
            Quaternion splineOrientation = m_fsm.m_currentSpline.GetOrientation(finalCursor);

            // Look away when turn back
            if (m_fsm.m_currentDistanceOnSpline > previousDistance)
            {
                // The yaw target follows the actual motion: 0 when the distance grew, 180 when it
                // shrank, unchanged when it stayed the same.
                m_fsm.m_wantedEulerAnglesInSplineRef.y = 0;
            }
            else if (m_fsm.m_currentDistanceOnSpline < previousDistance)
            {
                m_fsm.m_wantedEulerAnglesInSplineRef.y = 180;
            }
            // 1/m_rotationSpeedToTurnBack is the fraction of the gap closed each step: 1 snaps at
            // once, 4 closes 25%.
            m_fsm.m_eulerAnglesInSplineRef.y = Mathf.Lerp(m_fsm.m_eulerAnglesInSplineRef.y, m_fsm.m_wantedEulerAnglesInSplineRef.y, 1 / m_fsm.m_rotationSpeedToTurnBack);

            // Soft rotation around Z
            if (reverse)
            {
                // Switching side flips the roll target; the roll then eases at the rate of
                // 1/m_rotationSpeedAroundSpline.
                if (m_fsm.m_currentSplineSide == SplineSide.Above)
                {
                    m_fsm.m_currentSplineSide = SplineSide.Below;
                    m_fsm.m_wantedEulerAnglesInSplineRef.z = 180;
                }
                else
                {
                    m_fsm.m_currentSplineSide = SplineSide.Above;
                    m_fsm.m_wantedEulerAnglesInSplineRef.z = 0;
                }
                
                // Side changes are recorded only while the game mode is enabled; otherwise a plain
                // spline point is recorded.
                if (m_fsm.m_gamemode && m_fsm.m_gamemode.enabled)
                    m_fsm.RecordAction(m_fsm.m_currentSplineSide == SplineSide.Above ? ReplayAction.side_up : ReplayAction.side_down);
            }
            else
            {
                m_fsm.RecordAction(ReplayAction.spline_point);
            }
            m_fsm.m_eulerAnglesInSplineRef.z = Mathf.Lerp(m_fsm.m_eulerAnglesInSplineRef.z, m_fsm.m_wantedEulerAnglesInSplineRef.z, 1 / m_fsm.m_rotationSpeedAroundSpline);

            // Apply rotation to foots
            m_fsm.transform.rotation = splineOrientation * Quaternion.Euler(m_fsm.m_eulerAnglesInSplineRef);
        }

        // Change colored engine burst
        speedMagnitude = m_fsm.m_speed.magnitude;
        // Animation from the final speed, which includes the jump impulse. Above m_speedMax,
        // reachable on SpeedUp splines, it shows too_fast; below the midpoint of minimum and
        // average (41.5 with the defaults) it shows hard; then boost when fuel boost exceeds 2;
        // otherwise run.
        if (speedMagnitude > m_fsm.m_speedMax)
            m_fsm.CurrentAnim = Car.ECarAnim.too_fast;
        else if (speedMagnitude < (m_fsm.m_speedAverage + m_fsm.m_speedMin) / 2f)
            m_fsm.CurrentAnim = Car.ECarAnim.hard;
        else if (boosting)
            m_fsm.CurrentAnim = Car.ECarAnim.boost;
        else
            m_fsm.CurrentAnim = Car.ECarAnim.run;
    }
}
#endregion
