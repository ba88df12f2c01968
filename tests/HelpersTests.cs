// Job 26 (part): the effects FeuArtifice, ContainerAutoKill, Explosion, CarFx; the helpers Misc,
// Matrix2x2, Segment, Filtres and ContactTracker.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests that build scene objects call EngineHost.Reset first, so Names() sees only their own
/// objects; the matrix and segment tests use no scene at all.
/// </summary>
public class HelpersTests
{
	/// <summary>
	/// Names keeps the order EngineHost gives, and the asserts compare whole ordered lists, so a
	/// test here also checks spawn order.
	/// </summary>
	static List<string> Names()
	{
		return EngineHost.SceneObjects().Select(go => go.name).ToList();
	}

	[Fact]
	public void Fireworks_spawn_sparkles_in_turn_around_their_offset()
	{
		EngineHost.Reset();
		// Prefabs made here do not appear in Names(): after the first frame only the fireworks and
		// one clone are listed.
		GameObject a = EngineHost.CreatePrefab("spark_a"), b = EngineHost.CreatePrefab("spark_b");
		FeuArtifice fw = new GameObject("fireworks").AddComponent<FeuArtifice>();
		fw.transform.position = new Vector3(10, 0, 0);
		fw.m_Sparkles = new[] { a, b };
		fw.m_Offset = new Vector3(0, 5, 0);
		fw.m_Scale = new Vector3(2, 2, 2);
		fw.m_AveragePeriod = 0.5f;
		// The first sparkle comes on the very first frame, before any period has passed.
		EngineHost.Frame();
		Assert.Equal(new[] { "fireworks", "spark_a(Clone)" }, Names());
		// 62 frames are just over one second at 60 frames a second, so two more sparkles follow
		// the first; the prefabs are used in turn, a, b, a, and Skip(1) drops the fireworks
		// object.
		Program.Frames(62);                          // one every 0.5 s
		Assert.Equal(new[] { "spark_a(Clone)", "spark_b(Clone)", "spark_a(Clone)" }, Names().Skip(1));
		// Each sparkle is expected exactly 2 from position plus m_Offset, (10, 5, 0); 2 is the
		// value of each m_Scale component.
		foreach (GameObject s in EngineHost.SceneObjects().Skip(1))
			Assert.Equal(2, Vector3.Distance(s.transform.position, new Vector3(10, 5, 0)), 3);
	}

	[Fact]
	public void Containers_go_once_their_children_have_gone()
	{
		EngineHost.Reset();
		GameObject boom = new GameObject("boom");
		boom.AddComponent<Explosion>();
		GameObject smoke = Build.Obj("smoke", boom.transform);
		smoke.AddComponent<ContainerAutoKill>();
		GameObject puff = Build.Obj("puff", smoke.transform);
		// While puff still sits under smoke, all three objects stay.
		Program.Frames(3);
		Assert.Equal(3, Names().Count);
		// Removing the only leaf empties smoke and then boom; within three frames both are
		// expected gone.
		UnityEngine.Object.Destroy(puff);
		Program.Frames(3);
		Assert.Empty(Names());
	}

	[Fact]
	public void Car_effects_emit_for_their_duration_in_game_time()
	{
		EngineHost.Reset();
		CarFx fx = new GameObject("car").AddComponent<CarFx>();
		List<ParticleEmitter> emitters = new List<ParticleEmitter>();
		// Handlers are assigned in array order (Jump, BigJump, Invincible, SpeedMedium,
		// SpeedHigh), so emitters[i] belongs to all[i].
		FXhandler[] all = new FXhandler[5];
		for (int i = 0; i < all.Length; i++)
		{
			all[i] = new FXhandler();
			all[i].objfx = Build.Obj("fx" + i, fx.transform);
			emitters.Add(Build.Obj("emitter", all[i].objfx.transform).AddComponent<ParticleEmitter>());
		}
		fx.Jump = all[0]; fx.BigJump = all[1]; fx.Invincible = all[2]; fx.SpeedMedium = all[3]; fx.SpeedHigh = all[4];
		fx.Jump.duration = 0.5f;
		// One game tick of 1/60 s per frame: Jump's 0.5 s lasts 30 ticks.
		TimeGame.m_dt = 1f / 60;
		TimeGame.m_iterations = 1;
		EngineHost.Frame();
		Assert.All(emitters, e => Assert.False(e.emit));

		fx.Jump.Emit = true;
		fx.Invincible.Emit = true;      // no duration: on until turned off
		// 29 ticks so far, one short of the duration.
		Program.Frames(29);
		Assert.True(fx.Jump.Emit && emitters[0].emit);
		TimeGame.m_iterations = 0;      // game paused: the countdown waits
		Program.Frames(10);
		Assert.True(emitters[0].emit);
		TimeGame.m_iterations = 1;
		Program.Frames(2);
		// The 10 paused frames added no ticks; two more make 31, past 30, so Jump and its emitter
		// are off.
		Assert.False(fx.Jump.Emit || emitters[0].emit);
		Assert.True(emitters[2].emit);
		fx.Invincible.Emit = false;
		// Clearing Emit stops the emitter at once, without a frame.
		Assert.False(emitters[2].emit);
	}

	[Fact]
	public void Misc_angles_snaps_conversions_and_lookups()
	{
		Assert.Equal(355, Misc.MoveTowardsAngle(350, 10, 5));
		// The step of 30 is larger than the 20 degrees left, so the result stops at 10 rather than
		// overshooting.
		Assert.Equal(10, Misc.MoveTowardsAngle(350, 10, 30));
		Assert.Equal(95, Misc.MoveTowardsAngle(100, -80, 5));   // exactly 180 below: turns down
		// Results lie in (-180, 180]: -180 maps to 180, and 550 - 720 = -170.
		Assert.Equal(180, Misc.WrapAngle(-180));
		Assert.Equal(-170, Misc.WrapAngle(550));
		Assert.Equal(330, Misc.GetAngle0To360(-30));
		Assert.Equal(3, Misc.Snap(2.6f, new float[] { 1, 2, 3 }));
		// 1.6 is nearer 2, yet the weight 4 on 1 makes 1 win.
		Assert.Equal(1, Misc.Snap(1.6f, new float[] { 1, 2 }, new float[] { 4, 1 }));
		// 1.0f is 0x3F800000 in IEEE 754; the string lists its bytes lowest first.
		Assert.Equal("0000803F", Misc.ConvertFloatToHexString(1f));
		Assert.Equal(-2.5f, Misc.ConvertHexStringToFloat(Misc.ConvertFloatToHexString(-2.5f)));
		// Vector2 x goes to z and y stays y, so (1, 2) becomes (0, 2, 1), and the reverse reads
		// (z, y).
		Assert.Equal(new Vector3(0, 2, 1), Misc.ToVector3(new Vector2(1, 2)));
		Assert.Equal(new Vector2(3, 2), Misc.ToVector2(new Vector3(1, 2, 3)));
		// A 90 degree turn about z sends local -y to world +x.
		Assert.Equal(TransformAxis.invY, Misc.GetClosestAxisToVector(Quaternion.Euler(0, 0, 90), Vector3.right));
		Assert.Equal(-1, Misc.Compare(float.NaN, 0));

		// The first argument is where forward ends up, the second where up ends up.
		Quaternion q = Misc.AxesToQuaternion(Vector3.right, Vector3.back);
		Assert.True(q * Vector3.forward == Vector3.right && q * Vector3.up == Vector3.back);
		Vector3 axis = new Vector3(0, 3, 4);
		// For (0, 3, 4) the result is perpendicular and has the same length, 5.
		Vector3 perp = Misc.GetPerpendicularVector(ref axis);
		Assert.Equal(0, Vector3.Dot(perp, axis), 4);
		Assert.Equal(5, perp.magnitude, 4);

		EngineHost.Reset();
		GameObject root = new GameObject("root");
		GameObject mid = Build.Obj("mid", root.transform), leaf = Build.Obj("leaf", mid.transform);
		Build.Box(mid, new Vector3(2, 2, 2));
		Build.Box(leaf, new Vector3(2, 2, 2)).transform.position = new Vector3(10, 0, 0);
		Assert.Equal(mid.GetComponent<MeshRenderer>(), Misc.GetParentOfType<MeshRenderer>(leaf.transform));
		Assert.Null(Misc.GetParentOfType<MeshRenderer>(mid.transform));   // itself not checked
		AudioSource sound = leaf.AddComponent<AudioSource>();
		Assert.Null(Misc.GetComponentInChildren<AudioSource>(root.transform, 1));   // depth 1: direct children
		Assert.Equal(sound, Misc.GetComponentInChildren<AudioSource>(root.transform, 2));
		Bounds bounds;
		// mid's box spans x -1..1 and leaf's 9..11, so the union has center x 5 and extent 6; y
		// and z stay within ±1.
		Assert.True(Misc.get_bounds(root.transform, out bounds));
		Assert.Equal(new Vector3(5, 0, 0), bounds.center);
		Assert.Equal(new Vector3(6, 1, 1), bounds.extents);
		// An object with no renderer gives false.
		Assert.False(Misc.get_bounds(new GameObject("empty").transform, out bounds));
	}

	[Fact]
	public void Matrix_inverts_and_solves_unless_singular()
	{
		Matrix2x2 m = new Matrix2x2();
		m.elements[0, 0] = 2; m.elements[1, 0] = 1;   // row 0: 2 1
		m.elements[0, 1] = 1; m.elements[1, 1] = 3;   // row 1: 1 3
		// 2 × 3 - 1 × 1 = 5.
		Assert.Equal(5, m.GetDeterminant());
		Matrix2x2 inv = null;
		Assert.True(m.IsInversible(ref inv));
		// ToString prints the identity, so the inverse is exact here.
		Assert.Equal("((1,0), (0,1))", (m * inv).ToString());
		Vector2 x = Vector2.zero;
		// The solution is a = 1, b = 2: 2 + 2 = 4 and 1 + 6 = 7.
		Assert.True(Matrix2x2.CanSolve(m, new Vector2(4, 7), ref x));   // 2a+b=4, a+3b=7
		Assert.True(x == new Vector2(1, 2));

		// The rows are now (2, 1) and (1, 0.5); the determinant 2 × 0.5 - 1 × 1 is 0.
		m.elements[1, 1] = 0.5f;                      // rows proportional
		x = new Vector2(9, 9);
		Assert.False(Matrix2x2.CanSolve(m, Vector2.one, ref x));
		// A failed solve leaves x as it was.
		Assert.True(x == new Vector2(9, 9));
	}

	[Fact]
	public void Segments_cross_only_within_both_lengths()
	{
		Segment s = new Segment(new Vector2(0, 0), new Vector2(4, 0));
		Vector2 hit = Vector2.zero;
		Assert.True(s.DoesIntersect(new Segment(new Vector2(1, -1), new Vector2(1, 1)), ref hit));
		Assert.True(hit == new Vector2(1, 0));
		Assert.False(s.DoesIntersect(new Segment(new Vector2(5, -1), new Vector2(5, 1)), ref hit));   // beyond the end
		Assert.False(s.DoesIntersect(new Segment(new Vector2(1, 0.5f), new Vector2(1, 2)), ref hit));  // other one too short
		Assert.False(s.DoesIntersect(new Segment(new Vector2(0, 1), new Vector2(4, 1)), ref hit));     // parallel

		// x is dropped: 2D points are (z, y), and the length is √(9 + 16) = 5.
		Segment fromWorld = new Segment(new Vector3(7, 0, 0), new Vector3(7, 3, 4));   // in the z-y plane
		Assert.Equal(5, fromWorld.length, 4);
		Assert.True(fromWorld.endPoint == new Vector2(4, 3));
		Assert.True(fromWorld.GetSegmentVector3() == new Vector3(0, 3, 4));
		// √2 is the distance from (3, 1) to the end point (2, 0).
		Vector3 uv = new Segment(Vector2.zero, new Vector2(2, 0)).GetDistancesUV(new Vector2(3, 1));
		Assert.True(uv == new Vector3(2, -1, Mathf.Sqrt(2)));
		Assert.Equal(-1, s.GetPointPositionOnSegment(new Vector2(-1, 5)));
	}

	[Fact]
	public void Contact_tracker_follows_the_finger_speed()
	{
		EngineHost.Reset();
		ContactTracker t = new ContactTracker();
		t.first(new Vector2(100, 100));
		// 20 frames of +10 px give 300; at 60 frames a second, 10 px a frame is 600 px/s.
		for (int i = 1; i <= 20; i++)
		{
			EngineHost.Frame();
			t.next(new Vector2(100 + 10 * i, 100));   // 600 px/s
			t.next(new Vector2(999, 999));            // same instant: ignored
		}
		Assert.True(t.Pos == new Vector2(300, 100));
		Assert.Equal(600, t.Speed.x, 0);
		Assert.Equal(0, t.Speed.y, 3);

		// the low-pass filter moves a third of the way each 1/60 s (tau 0.05 s)
		Filtres.PasseBas pb = new Filtres.PasseBas();
		pb.reset(Vector2.zero);
		EngineHost.Frame();
		// One frame since reset: 30 × 1/3 = 10.
		pb.set(new Vector2(30, 0));
		Assert.Equal(10, pb.output.x, 3);
		// a frame longer than tau reaches the input, no further
		for (int i = 0; i < 9; i++)
			EngineHost.Frame();
		// Nine frames are 0.15 s, three times tau; an unclamped step would reach 10 + 3 × 20 = 70,
		// but the output stops at the input, 30.
		pb.set(new Vector2(30, 0));
		Assert.Equal(30, pb.output.x, 3);
	}
}
