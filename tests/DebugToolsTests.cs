using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestEnv;

// Job 26 (part): the debug tools DebugIput with Main_InputManager, DebugSegment, DebugSegmentInter,
// DebugSplineInter, DebugDeathMap.
public class DebugToolsTests
{
	static int Spheres()
	{
		return EngineHost.SceneObjects().Count(go => go.name == "Sphere(Clone)" && go);
	}

	static void Touch(float x, float y, bool down)
	{
		EngineHost.SetMouse(new Vector2(x, y), down);
		EngineHost.Frame();
	}

	[Fact]
	public void DebugInputDrawsAMarkerPairWhileTheScreenIsTouched()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		Build.Box(EngineHost.CreatePrefab("Sphere"), Vector3.one);
		EngineHost.RegisterScene("debug", () =>
		{
			GameObject cam = new GameObject("Main Camera");
			cam.AddComponent<Camera>();
			cam.AddComponent<DebugIput>();
			Main_InputManager input = new GameObject("Input").AddComponent<Main_InputManager>();
			input.m_Listeners = new System.Collections.Generic.List<GameObject> { cam };
			new GameObject("DebugDeathMap").AddComponent<DebugDeathMap>();
		});
		Application.LoadLevel("debug");
		EngineHost.Frame();
		Main_InputManager inputs = Main_InputManager.Instance;
		// the death map removes itself once loaded
		Assert.Null(GameObject.Find("DebugDeathMap").GetComponent<DebugDeathMap>());
		Assert.False(inputs.IsTouchingScreen);
		Assert.Equal(0, Spheres());

		Touch(480, 320, true);
		Assert.True(inputs.IsTouchingScreen);
		Assert.Equal(new Vector2(480, 320), inputs.PressedPosition);
		Assert.Equal(2, Spheres());
		GameObject[] pair = EngineHost.SceneObjects().Where(go => go.name == "Sphere(Clone)").ToArray();
		Assert.Equal(5.3f, pair[0].transform.position.z, 3);

		// the end marker follows the finger, the start one stays
		Touch(960, 320, true);
		Assert.Equal(0f, pair[0].transform.position.x, 3);
		Assert.True(pair[1].transform.position.x > 4);
		Assert.Equal(480f * 60, inputs.TouchSpeed.x, 0);
		Assert.False(inputs.IsClick);

		// a short touch is a click; releasing removes the markers
		Touch(960, 320, false);
		Assert.True(inputs.IsClick);
		Assert.Equal(Vector2.zero, inputs.TouchSpeed);
		Assert.Equal(0, Spheres());

		// a long one is not
		Touch(100, 100, true);
		for (int i = 0; i < 20; i++)
			EngineHost.Frame();
		Touch(100, 100, false);
		Assert.False(inputs.IsClick);
		Assert.Equal(0, Spheres());
	}

	static DebugSegment Segment(string name, Vector3 start, Vector3 end)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(4, 0, 0);
		Build.Obj("Start", go.transform).transform.position = start;
		Build.Obj("End", go.transform).transform.position = end;
		return go.AddComponent<DebugSegment>();
	}

	[Fact]
	public void DebugSegmentsStayOnThePlayPlaneAndTheirCrossingsAreDrawn()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		DebugSegment s1 = Segment("seg1", new Vector3(3, 0, 0), new Vector3(-2, 10, 10));
		DebugSegment s2 = Segment("seg2", new Vector3(0, 10, 2), new Vector3(1, -2, 8));
		GameObject splineObj = new GameObject("loop");
		Spline_SplinePointController loop = splineObj.AddComponent<Spline_SplinePointController>();
		loop.SetConstructionPoints(new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 10, 10), new Vector3(0, 0, 0) });
		loop.BuildSplinePoints();
		DebugSegmentInter inter = new GameObject("inter").AddComponent<DebugSegmentInter>();
		DebugSplineInter splineInter = new GameObject("spline inter").AddComponent<DebugSplineInter>();

		// the editor's gizmo passes (it repaints: the ends reach the plane on the second pass, as the
		// segment moves after its ends), the segments first, then the tools that read them
		string log = Log(() =>
		{
			for (int i = 0; i < 2; i++)
			{
				s1.gameObject.SendMessage("OnDrawGizmos");
				s2.gameObject.SendMessage("OnDrawGizmos");
			}
			inter.gameObject.SendMessage("OnDrawGizmos");   // nothing to draw yet
			inter.segment1 = s1.gameObject;
			inter.segment2 = s2.gameObject;
			inter.gameObject.SendMessage("OnDrawGizmos");
			splineInter.segment = s2.gameObject;
			splineInter.spline = splineObj;
			splineInter.gameObject.SendMessage("OnDrawGizmos");
		});
		Assert.DoesNotContain("Error", log);
		Assert.Equal(0f, s1.transform.position.x);
		Assert.Equal(0f, s1.transform.FindChild("End").position.x);
		Segment seg = s1.GetSegment();
		Assert.Equal(new Vector2(10, 10), seg.endPoint);
		Vector2 cross = Vector2.zero;
		Assert.True(seg.DoesIntersect(s2.GetSegment(), ref cross));
		Assert.Equal(14f / 3, cross.x, 3);
		// the second segment crosses the loop twice
		Assert.Equal(2, loop.GetCursorsOfIntersectionsWithSegment(s2.GetSegment()).Count);

		// without its Start and End children a segment cannot be drawn
		GameObject bare = new GameObject("bare");
		bare.AddComponent<DebugSegment>();
		Assert.Contains("NullReferenceException", Log(() => bare.SendMessage("OnDrawGizmos")));
	}
}
