using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 23: spline authoring (Spline_SplinePointController, Pickable, SplineElement, CollisionManager).
public class SplineTests
{
	static Vector3 P(float y, float z) { return new Vector3(0, y, z); }

	// as the editor does: a spline object under its parent, its points set, then built
	static Spline_SplinePointController Spline(string name, GameObject parent, params Vector3[] points)
	{
		Spline_SplinePointController s = Build.Obj(name, parent.transform).AddComponent<Spline_SplinePointController>();
		s.SetConstructionPoints(points);
		s.BuildSplinePoints();
		return s;
	}

	static CollisionManager Manager(GameObject splines, GameObject elements)
	{
		CollisionManager cm = new GameObject("CollisionManager").AddComponent<CollisionManager>();
		cm.m_splinesGameObject = splines;
		cm.m_splineElementsGameObject = elements;
		cm.Init();
		return cm;
	}

	static GameObject Fresh(string root)
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		return new GameObject(root);
	}

	[Fact]
	public void LevelSplinesAreBuiltConnectedMeshedAndFoundByTheCollisionManager()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		EngineHost.RegisterScene("level", () =>
		{
			GameObject splines = new GameObject("Splines");
			Spline("A", splines, P(0, 0), P(0, 10), P(5, 20), P(5, 30));
			Spline("B", splines, P(5, 30), P(5, 40), P(0, 50));
			GameObject elements = new GameObject("Elements");
			Booster booster = Build.Obj("booster", elements.transform).AddComponent<Booster>();
			booster.m_spline = splines.transform.FindChild("A").GetComponent<Spline_SplinePointController>();
			booster.m_distanceOnSpline = 8;
			CollisionManager manager = new GameObject("CollisionManager").AddComponent<CollisionManager>();
			manager.m_splinesGameObject = splines;
			manager.m_splineElementsGameObject = elements;
		});
		Application.LoadLevel("level");
		EngineHost.Frame();
		Spline_SplinePointController a = GameObject.Find("A").GetComponent<Spline_SplinePointController>();
		Spline_SplinePointController b = GameObject.Find("B").GetComponent<Spline_SplinePointController>();
		a.AutoConnect();
		b.AutoConnect();
		a.CreateMeshTextured();
		CollisionManager cm = CollisionManager.Instance;
		cm.Init();

		Assert.Same(b, a.NextSpline);
		Assert.Same(a, b.PreviousSpline);
		Assert.Null(a.PreviousSpline);
		Mesh mesh = a.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(a.m_spline_points.Length * 5, mesh.vertices.Length);
		Assert.Equal((a.m_spline_points.Length - 1) * 24, mesh.triangles.Length);
		Assert.InRange(a.renderer.bounds.max.z, 30f, 31.1f);
		// a rider dropped above z = 5 lands on A, about 5 along it
		SplineCollision col = new SplineCollision();
		Assert.True(cm.SegmentCastFast(new Segment(P(10, 5), P(-10, 5)), ref col));
		Assert.Same(a, col.spline);
		Assert.InRange(col.distanceOnSpline, 5f, 5.1f);
		Assert.Equal("booster", Assert.Single(a.GetCrossedElements(0, 10)).name);
	}

	[Fact]
	public void BuildSplinePointsRefinesCurvesAndCursorsMapToDistances()
	{
		GameObject root = Fresh("Splines");
		Spline_SplinePointController line = Spline("line", root, P(0, 0), P(0, 10));
		Spline_SplinePointController curve = Spline("curve", root, P(0, 0), P(0, 10), P(10, 10), P(10, 20));

		Assert.Equal(10f, line.Length, 3);
		Assert.True(curve.m_spline_points.Length > 4);
		Assert.True(curve.Length > 10 + 10 + 10 - 0.5f);
		// distance and cursor are each other's inverse; a negative distance is the start
		float cursor = curve.DistanceToCursor(17);
		Assert.Equal(17f, curve.CursorToDistance(cursor), 3);
		Assert.Equal(0f, curve.DistanceToCursor(-3));
		// the nearest cursor of a point off the line, and back from (cursor, side offset)
		Vector3 near = line.GetNearestCursor(P(2, 4));
		Assert.Equal(2f, near.z, 3);
		Assert.Equal(-2f, near.y, 3);
		Vector3 back = line.WorldPosFromCursor(new Vector2(near.x, near.y));
		Assert.Equal(2f, back.y, 3);
		Assert.Equal(4f, back.z, 3);
		Quaternion q = line.GetOrientation(near.x);
		Assert.Equal(1f, Vector3.Dot(q * Vector3.forward, Vector3.forward), 3);
		// points in a straight line: an angle at every point, even where rounding puts the cosine above 1
		Spline_SplinePointController straight = Spline("straight", root, P(0, 0), P(0.7f, 1.3f), P(7.7f, 14.3f));
		Assert.DoesNotContain(straight.m_spline_points, p => float.IsNaN(p.angle));
	}

	[Fact]
	public void AutoConnectLinksMatchingEndsLoopsAndClearsOldLinks()
	{
		GameObject root = Fresh("Splines");
		Spline_SplinePointController a = Spline("A", root, P(0, 0), P(0, 10), P(0, 20));
		Spline_SplinePointController b = Spline("B", root, P(0, 20), P(0, 30), P(0, 40));
		Spline_SplinePointController c = Spline("C", root, P(9, 50), P(5, 45), P(0, 40));
		Spline_SplinePointController loop = Spline("loop", root, P(20, 0), P(20, 10), P(30, 10), P(20, 0));
		foreach (Spline_SplinePointController s in new[] { a, b, c, loop })
			s.AutoConnect();

		Assert.Same(b, a.m_spline_after);
		Assert.True(a.m_spline_after_use_start);
		Assert.Same(a, b.m_spline_before);
		Assert.False(b.m_spline_before_use_start);
		// end to end
		Assert.Same(c, b.m_spline_after);
		Assert.False(b.m_spline_after_use_start);
		Assert.Same(b, c.m_spline_after);
		// a loop is its own neighbour, but has no previous or next spline
		Assert.Same(loop, loop.m_spline_before);
		Assert.Same(loop, loop.m_spline_after);
		Assert.Null(loop.NextSpline);
		Assert.Null(loop.PreviousSpline);

		// moved away, B loses both links, and so do its old neighbours
		b.SetConstructionPoints(new[] { P(0, 100), P(0, 110) });
		b.AutoConnect();
		Assert.Null(b.m_spline_before);
		Assert.Null(b.m_spline_after);
		Assert.Null(a.m_spline_after);
		Assert.Null(c.m_spline_after);
	}

	[Fact]
	public void PickablesKeepTheirPlaceWhenTheSplineIsRebuilt()
	{
		GameObject root = Fresh("Splines");
		Spline_SplinePointController s = Spline("S", root, P(0, 0), P(0, 10), P(0, 20));
		GameObject coin = Build.Obj("coin", s.transform);
		coin.AddComponent<Coin>();
		coin.transform.position = P(-1, 12);
		Coin free = new GameObject("free").AddComponent<Coin>();
		free.transform.position = P(3, 3);

		Pickable p = Assert.Single(s.get_pickables());
		Assert.Same(s, p.m_spline);
		p.push_spline_distance();
		Assert.Equal(12f, p.m_splinecoordinates.x, 3);
		// more points: cursors change, the distance along the spline does not
		s.SetConstructionPoints(new[] { P(0, 0), P(0, 5), P(0, 10), P(0, 15), P(0, 20) });
		s.BuildSplinePoints();
		coin.transform.position = Vector3.zero;
		p.restore_spline_distance();
		Assert.Equal(-1f, coin.transform.position.y, 3);
		Assert.Equal(12f, coin.transform.position.z, 3);

		p.push_spline_cursor();
		coin.transform.position = Vector3.zero;
		p.restore_spline_cursor();
		Assert.Equal(12f, coin.transform.position.z, 3);
		// without a spline nothing moves
		free.push_spline_distance();
		free.restore_spline_distance();
		Assert.Equal(P(3, 3), free.transform.position);
	}

	[Fact]
	public void SplineElementsSitAtTheirDistanceAndAreCrossedInMoveOrder()
	{
		GameObject root = Fresh("Splines");
		Spline_SplinePointController s = Spline("S", root, P(0, 0), P(0, 10), P(0, 20));
		GameObject elements = new GameObject("Elements");
		Booster back = Build.Obj("back", elements.transform).AddComponent<Booster>();
		back.m_spline = s;
		back.m_distanceOnSpline = 4;
		back.m_impulseSpeedNorm = -2;
		Obstacle obstacle = Build.Obj("obstacle", elements.transform).AddComponent<Obstacle>();
		obstacle.m_spline = s;
		obstacle.m_distanceOnSpline = 15;
		Manager(root, elements);

		// the editor's gizmo pass snaps the element onto its spline
		back.gameObject.SendMessage("OnDrawGizmos");
		Assert.Equal(P(0, 4), back.transform.position);
		Assert.Equal(-1f, Vector3.Dot(back.transform.forward, Vector3.forward), 3);
		Assert.Equal(-2f, back.GetImpulseSpeed().z, 3);

		Assert.Equal(new[] { "back", "obstacle" }, s.GetCrossedElements(0, 20).ConvertAll(e => e.name));
		Assert.Equal(new[] { "obstacle", "back" }, s.GetCrossedElements(20, 0).ConvertAll(e => e.name));
		// the start of a move is not crossed again, its end is
		Assert.Equal("obstacle", Assert.Single(s.GetCrossedElements(4, 15)).name);
		s.RemoveElement(obstacle);
		Assert.Empty(s.GetCrossedElements(5, 20));
	}

	[Fact]
	public void CastsGravityAndNearbySearchFollowTheSplines()
	{
		GameObject root = Fresh("Splines");
		Spline_SplinePointController low = Spline("low", root, P(0, 0), P(0, 20));
		Spline_SplinePointController high = Spline("high", root, P(10, 0), P(10, 20));
		Spline_SplinePointController loop = Spline("loop", root, P(30, 0), P(30, 10), P(40, 10), P(30, 0));
		CollisionManager cm = Manager(root, new GameObject("Elements"));

		// every crossing, nearest first, with the side the cast comes from
		List<SplineCollision> cols = cm.SegmentCast(new Segment(P(5, 10), P(-5, 10)));
		Assert.Equal(SplineSide.Below, Assert.Single(cols).splineSide);
		cols = cm.SegmentCast(new Segment(P(-5, 10), P(15, 10)));
		Assert.Equal(new[] { "low", "high" }, cols.ConvertAll(c => c.spline.name));
		Assert.Equal(SplineSide.Above, cols[0].splineSide);
		Assert.Equal(15f, cols[1].distanceOnSegment, 3);
		Assert.Equal(10f, cols[1].distanceOnSpline, 3);
		// along the rails' direction too: the loop is crossed twice, at its distances along the cast
		cols = cm.SegmentCast(new Segment(P(35, -5), P(35, 15)));
		Assert.Equal(2, cols.Count);
		Assert.True(cols.TrueForAll(c => Mathf.Abs(c.distanceOnSegment - 5 - c.spline.GetPointOnSegment(c.spline.DistanceToCursor(c.distanceOnSpline)).z) < 0.01f));
		// a loop is crossed twice by one line; the fast cast keeps one hit
		Assert.Equal(2, loop.GetCursorsOfIntersectionsWithSegment(new Segment(P(50, 6), P(20, 6))).Count);
		SplineCollision col = new SplineCollision();
		Assert.True(cm.SegmentCastFast(new Segment(P(50, 6), P(20, 6)), ref col));
		Assert.Same(loop, col.spline);
		// a cast that misses, and a zero-length one, leave the result as it was
		Assert.False(cm.SegmentCastFast(new Segment(P(5, 25), P(5, 28)), ref col));
		Assert.False(cm.SegmentCastFast(new Segment(P(5, 5), P(5, 5)), ref col));
		Assert.Same(loop, col.spline);
		Assert.Empty(cm.SegmentCast(new Segment(P(5, 5), P(5, 5))));

		// gravity leans towards the nearer spline
		Assert.True(cm.ComputeGravity(P(1, 10)).y < -0.9f);
		Assert.True(cm.ComputeGravity(P(9, 10)).y > 0.9f);

		// nearby: within margin + radius and along the tangent (either way)
		Spline_SplinePointController found;
		float dist;
		Assert.True(cm.FindSplineNearby(P(1.5f, 7), Vector3.back, 1, out found, out dist));
		Assert.Same(low, found);
		Assert.Equal(7f, dist, 3);
		Assert.False(cm.FindSplineNearby(P(1.5f, 7), Vector3.up, 1, out found, out dist));
		Assert.False(cm.FindSplineNearby(P(3, 7), Vector3.forward, 1, out found, out dist));
		Assert.Null(found);
	}
}
