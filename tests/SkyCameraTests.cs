using System.Linq;
using UnityEngine;
using Xunit;

// Job 24: sky and camera (SkyOrtho, CameraPlayer, CameraGhost, Landscape, SkyRoot).
public class SkyCameraTests
{
	static Material Mat(string name, int w, int h)
	{
		Material m = new Material();
		m.name = name;
		m.mainTexture = Build.Blank(name, w, h);
		return m;
	}

	// a sky as the editor makes it: a 512 x 256 part of its texture, two cloud materials, three clouds
	static SkyOrtho Sky()
	{
		SkyOrtho sky = new GameObject("Sky").AddComponent<SkyOrtho>();
		sky.m_SkyBackgroundMaterial = Mat("sky", 512, 1024);
		sky.m_SkyBackgroundTextureRect = new Rect(0, 0, 512, 256);
		sky.m_cloudMaterials = new[] { Mat("cloud 0", 64, 32), Mat("cloud 1", 128, 64) };
		sky.m_cloudinfo.Add(new CloudInfo { position = new Vector3(0, 0.5f, 1), id_material = 0, layer = CloudLayerId.Zero });
		sky.m_cloudinfo.Add(new CloudInfo { position = new Vector3(0, -0.5f, 2), id_material = 1, layer = CloudLayerId.Zero });
		sky.m_cloudinfo.Add(new CloudInfo { position = new Vector3(0, 0.2f, 3), id_material = 1, layer = CloudLayerId.One });
		sky.create_background_mesh();
		sky.create_cloud_meshes(CloudLayerId.Zero);
		return sky;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.001f, "(" + actual.x + ", " + actual.y + ", " + actual.z + ")");
	}

	static int Count(string name)
	{
		return EngineHost.SceneObjects().Count(go => go.name == name && go);
	}

	[Fact]
	public void InALevelTheCameraFollowsTheRunnerAndTheSkyFollowsTheCamera()
	{
		TestEnv.Fresh();
		Program.Boot();
		Program.Run("wait 15");
		foreach (string command in new[] { "click play", "click click mode 1", "click click planet 1" })
			Program.Run(command);
		Assert.Equal("scene: 001_001_g | page: hud", Program.Run("click level1"));
		GameObject ghostView = new GameObject("Ghost Camera");
		ghostView.AddComponent<CameraGhost>();
		Program.Run("wait 4");

		Camera cam = Camera.main;
		Car car = Main.Instance.m_player;
		SkyOrtho sky = GameObject.Find("Sky").GetComponent<SkyOrtho>();
		Vector3 p = cam.transform.position;
		Assert.True(cam.GetComponent<CameraPlayer>().m_active);
		Assert.NotNull(car.m_currentSpline);
		Assert.Equal(-50f, p.x, 2);   // the level's offset from the runner
		Assert.InRange(p.z - car.transform.position.z, -15f, 15f);
		Assert.True(p.y >= cam.orthographicSize);
		// on a rail the view is 30 to 45 wide with speed, over the 1.5 aspect
		Assert.InRange(cam.orthographicSize, 20f, 30f);
		Near(new Vector3(-900, p.y, p.z), sky.m_back_object.transform.position);
		Assert.Equal(cam.orthographicSize, sky.m_back_object.transform.localScale.y);
		// outside the editor the ghost's camera switches itself off
		Assert.False(ghostView.active);

		// the pause page stops the camera
		Program.Run("click pause");
		p = cam.transform.position;
		Program.Run("wait 1");
		Assert.Equal(p, cam.transform.position);
	}

	[Fact]
	public void SkyMeshesAreBuiltFromTheTextureRectAndTheCloudList()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		SkyOrtho sky = Sky();
		SkyRoot root = sky.gameObject.AddComponent<SkyRoot>();

		// the background: a quad as wide as the texture rect's ratio, mapped on that rect
		Mesh back = sky.m_back_object.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(new[] { new Vector3(0, -1, -2), new Vector3(0, 1, -2), new Vector3(0, -1, 2), new Vector3(0, 1, 2) }, back.vertices);
		Assert.Equal(new Vector2(1, 0.25f), back.uv[3]);
		Assert.Equal("sky", sky.m_back_object.GetComponent<MeshRenderer>().material.mainTexture.name);

		// layer Zero: a quad per cloud, sized by its texture, one sub-mesh per material, and three copies
		// tiling it up and to the side
		GameObject zero = sky.m_LayerObjects[0];
		Mesh clouds = zero.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(8, clouds.vertices.Length);
		Assert.Equal(new Vector3(0, 0.375f, 0.75f), clouds.vertices[0]);
		Assert.Equal(new Vector3(0, -0.25f, 2.5f), clouds.vertices[7]);
		Assert.Equal(2, clouds.subMeshCount);
		Assert.Equal(2, zero.GetComponent<MeshRenderer>().materials.Length);
		Assert.Equal(new[] { new Vector3(0, 2, 0), new Vector3(0, 2, 4), new Vector3(0, 0, 4) },
			zero.transform.Cast<Transform>().Select(t => t.localPosition).ToArray());

		// rebuilding the layer being edited replaces it
		sky.create_cloud_meshes(CloudLayerId.Zero);
		Assert.Equal(1, Count("Zero"));
		Assert.Equal(3, Count("Zero(Clone)"));
		sky.create_background_mesh();
		Assert.Equal(1, Count("background"));

		// the sky root's box holds them all (on its first frame)
		EngineHost.Frame();
		Assert.Equal(new Vector3(0, -1, -2), root.m_box.min);
		Assert.Equal(new Vector3(0, 2.625f, 6.5f), root.m_box.max);

		// building another layer leaves the edited one, and rebuilding it replaces it
		sky.create_cloud_meshes(CloudLayerId.One);
		sky.create_cloud_meshes(CloudLayerId.One);
		Assert.Equal(new[] { 1, 1 }, new[] { Count("Zero"), Count("One") });
	}

	[Fact]
	public void CameraSettingsMoveTheBackgroundAndScrollTheCloudLayers()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		SkyOrtho sky = Sky();
		sky.m_EditionLayerId = CloudLayerId.One;
		sky.create_cloud_meshes(CloudLayerId.One);
		sky.m_back_object = null;   // found again by name

		sky.set_camera_settings(new Vector3(0, 30, 500), 20);
		Assert.Equal(new Vector3(-900, 30, 500), sky.m_back_object.transform.position);
		Assert.Equal(new Vector3(20, 20, 20), sky.m_back_object.transform.localScale);
		// layers follow the camera at 1/3 and 2/3 of its moves, wrapped by their tile (400 x 200)
		Near(new Vector3(-10, 10.2f, 170), sky.m_LayerObjects[0].transform.position);
		Near(new Vector3(-800, 20.1f, 335), sky.m_LayerObjects[1].transform.position);
		Assert.Equal(new Vector3(100, 100, 100), sky.m_LayerObjects[1].transform.localScale);

		// without layer objects nothing moves
		sky.m_LayerObjects = null;
		sky.set_camera_settings(Vector3.zero, 5);
		Assert.Equal(new Vector3(-900, 30, 500), sky.m_back_object.transform.position);
	}

	[Fact]
	public void LandscapeSnapsItsPatternToTheGridNearTheCamera()
	{
		TestEnv.Fresh();
		EngineHost.Reset();
		Landscape land = new GameObject("Landscape").AddComponent<Landscape>();
		land.UpdateLanscape();   // no pattern: nothing to do
		land.m_landscapePattern = new GameObject("pattern");

		land.transform.position = new Vector3(0, 80, 250);
		land.UpdateLanscape();
		Assert.Equal(new Vector3(-60, 0, 120), land.m_landscapePattern.transform.position);
		// cells are counted towards zero
		land.transform.position = new Vector3(0, -30, -30);
		land.UpdateLanscape();
		Assert.Equal(new Vector3(-60, -58, -120), land.m_landscapePattern.transform.position);
	}
}
