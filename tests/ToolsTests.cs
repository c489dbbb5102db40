/*
 * Covers three tools: the version label with its update check, UI colouring from a fixed palette
 * and transparency scale, and light probe and spawn point generation from a baked nav mesh. The
 * version test serves a fake store page from a local HttpListener and points WWW_HOST at it. It
 * restores the console, the package version and the environment in a finally block, so later tests
 * start clean. Generator installs a 20 by 20 floor of two triangles as the baked nav mesh and
 * returns a new generator. The probe tests configure that generator before each Generate call.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class ToolsTests : Play
{
	[Fact]
	public void VersionShowsThePackageAndOffersANewerOne()
	{
		// VersionInfo keeps a private static HasRun flag. Resetting it through reflection lets the
		// check run again in the same test process.
		typeof(VersionInfo).GetField("HasRun", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		HttpListener store = new HttpListener();
		// Random.Next excludes its upper bound, so the port falls between 20000 and 59999.
		int port = new System.Random().Next(20000, 60000);
		store.Prefixes.Add("http://127.0.0.1:" + port + "/");
		store.Start();
		// Only one request is answered. The callback writes a page whose softwareVersion is 1.10,
		// then closes the response.
		store.BeginGetContext(result =>
		{
			HttpListenerContext context = store.EndGetContext(result);
			byte[] page = System.Text.Encoding.UTF8.GetBytes("<div itemprop=\"softwareVersion\"> 1.10 </div>");
			context.Response.OutputStream.Write(page, 0, page.Length);
			context.Response.Close();
		}, null);
		Environment.SetEnvironmentVariable("WWW_HOST", "http://127.0.0.1:" + port);
		Online();
		// Installed 1.9.2 against the store's 1.10 must count as older. A plain text comparison
		// would rank "1.10" below "1.9.2", so the expected dialog needs a numeric comparison.
		AndroidAppInfoLoader.Package.versionName = "1.9.2";
		StringWriter console = new StringWriter();
		TextWriter original = Console.Out;
		// The console is captured so the test can read the Application.OpenURL line written when
		// the user answers yes.
		Console.SetOut(console);
		try
		{
			GameObject label = Scenes.UI("Version", null, typeof(Text));
			Scenes.Add<VersionInfo>(label, v => v.version = label.GetComponent<Text>());
			// The request completes on another thread. The loop runs up to 500 frames with 10 ms
			// sleeps, about five seconds, and stops as soon as a message appears.
			for (int i = 0; i < 500 && AndroidMessage.Shown.Count == 0; i++)
			{
				Engine.Frame(Frame);
				Thread.Sleep(10);
			}

			// The label combines "v", the version name and a build number.
			Assert.Equal("v1.9.2 build 1", label.GetComponent<Text>().text);
			AndroidDialog update = Assert.IsType<AndroidDialog>(Assert.Single(AndroidMessage.Shown));
			Assert.Equal("Update available", update.title);
			update.Answer(AndroidDialogResult.YES);
			Assert.Contains("Application.OpenURL https://play.google.com/store/apps/details?id=com.gamestudio.zombies", console.ToString());
		}
		finally
		{
			Console.SetOut(original);
			AndroidAppInfoLoader.Package.versionName = "1.0";
			Environment.SetEnvironmentVariable("WWW_HOST", null);
			store.Close();
		}
	}

	[Fact]
	public void UIColorSetsTheImageAndTheText()
	{
		// The object is created inactive and the fields are set before activation, so the colour
		// must be applied when it becomes active.
		GameObject go = Scenes.Inactive("Label", null, typeof(RectTransform), typeof(Image), typeof(Text));
		SetUIColor color = Scenes.Add<SetUIColor>(go, c =>
		{
			c.ElementColor = SetUIColor.UIColor.MainColor;
			c.ElementTransparency = SetUIColor.UITransparency._50;
		});
		go.SetActive(true);

		// MainColor with _50 gives the first palette colour at alpha 0.5, on both the Image and
		// the Text.
		Assert.Equal("RGBA(0.980, 0.863, 0.078, 0.500)", go.GetComponent<Image>().color.ToString());
		Assert.Equal("RGBA(0.980, 0.863, 0.078, 0.500)", go.GetComponent<Text>().color.ToString());
	}

	[Fact]
	public void EachUIColorAndTransparencyHasItsChannels()
	{
		GameObject go = Scenes.UI("Label", null, typeof(Image));
		SetUIColor color = go.AddComponent<SetUIColor>();
		// Indexed by UIColor value. The cast in the loop assumes these eight colours come in enum
		// order.
		string[] colors =
		{
			"0.980, 0.863, 0.078", "0.000, 0.000, 0.000", "1.000, 1.000, 1.000", "1.000, 0.000, 0.000",
			"0.000, 1.000, 0.000", "0.980, 0.647, 0.098", "0.000, 1.000, 1.000", "0.196, 0.196, 0.196"
		};
		// Indexed by UITransparency value, in six steps from opaque to fully clear.
		string[] alphas = { "1.000", "0.750", "0.500", "0.250", "0.100", "0.000" };

		// All 48 pairs are checked, each after an explicit UpdateUIColor call.
		for (int c = 0; c < colors.Length; c++)
		{
			for (int a = 0; a < alphas.Length; a++)
			{
				color.ElementColor = (SetUIColor.UIColor)c;
				color.ElementTransparency = (SetUIColor.UITransparency)a;
				color.UpdateUIColor();
				Assert.Equal("RGBA(" + colors[c] + ", " + alphas[a] + ")", go.GetComponent<Image>().color.ToString());
			}
		}
	}

	static LightProbeFromNavmesh Generator()
	{
		// A 20 by 20 floor in two triangles.
		NavMesh.Baked = new NavMeshTriangulation
		{
			vertices = new[] { new Vector3(-10, 0, -10), new Vector3(10, 0, -10), new Vector3(10, 0, 10), new Vector3(-10, 0, 10) },
			indices = new[] { 0, 1, 2, 0, 2, 3 }
		};
		return new GameObject("LightProbes").AddComponent<LightProbeFromNavmesh>();
	}

	[Fact]
	public void ProbesAndSpawnPointsComeFromTheNavMesh()
	{
		LightProbeFromNavmesh probes = Generator();

		probes.Generate();
		// Floor and ceiling over 4 corners, 4 edges split once and the diagonal twice, and 2 triangle centres.
		Assert.Equal(24, probes.ProbesCount);
		// The stored count and the LightProbeGroup's positions must agree.
		Assert.Equal(24, probes.GetComponent<LightProbeGroup>().probePositions.Length);
		// Floor probes sit 0.1 above the nav mesh, here at a corner.
		Assert.Contains(new Vector3(-10, 0.1f, -10), probes.GetComponent<LightProbeGroup>().probePositions);

		// Split along the other diagonal, the points stay on it.
		NavMesh.Baked.indices = new[] { 0, 1, 3, 1, 2, 3 };
		probes.Generate();
		// One third of the way along the diagonal from (10, -10) to (-10, 10) is (10/3, -10/3),
		// which is one of its two split points.
		Assert.Contains(probes.GetComponent<LightProbeGroup>().probePositions, p => Mathf.Abs(p.x - 10f / 3) < 0.01f && Mathf.Abs(p.z + 10f / 3) < 0.01f);
		// The first split is restored before the spawn point steps.
		NavMesh.Baked.indices = new[] { 0, 1, 2, 0, 2, 3 };

		probes.GenerateGO();
		// After a second call there are still 24 points, so each call replaces the previous set
		// rather than adding to it. Names run from Point_100 to Point_123.
		probes.GenerateGO();
		GameObject[] points = GameObject.FindGameObjectsWithTag("SpawnPoint");
		Assert.Equal(24, points.Length);
		Assert.Equal("Point_100", points[0].name);
		Assert.Equal("Point_123", points[23].name);

		SphericalHarmonicsL2 dark = new SphericalHarmonicsL2(), lit = new SphericalHarmonicsL2();
		dark[0, 0] = 0.1f;
		lit[1, 8] = 0.2f;
		// Only the probe at the origin is expected to be dropped as dark, leaving the one at
		// Vector3.one.
		LightmapSettings.lightProbes = new LightProbes { bakedProbes = new[] { dark, lit }, positions = new[] { Vector3.zero, Vector3.one } };
		probes.CleanDark();
		Assert.Equal(new[] { Vector3.one }, probes.GetComponent<LightProbeGroup>().probePositions);
	}

	[Fact]
	public void CloseProbesWeldToTheFirstAndTheOutdoorGridCountsItsCells()
	{
		LightProbeFromNavmesh probes = Generator();
		// With long edges and big polygons off, only the four corners are used. A ceiling level of
		// 0.5 puts each ceiling probe 0.4 above its floor probe.
		probes.LongEdges = false;
		probes.BigPolygons = false;
		probes.CellingLevel = 0.5f;

		// Each corner's floor and ceiling probes are 0.4 apart: only the floor one stays.
		probes.Generate();
		Assert.Equal(4, probes.ProbesCount);
		Assert.All(probes.GetComponent<LightProbeGroup>().probePositions, p => Assert.Equal(0.1f, p.y));
		// A welding distance of 0.3 is below the 0.4 gap, so both probes survive at each corner: 4
		// x 2 = 8.
		probes.WeldingDistance = 0.3f;
		probes.Generate();
		Assert.Equal(8, probes.ProbesCount);

		// 20 by 20 with a threshold of 8: 2 cells a side, 3 by 3 points a level.
		probes.GeneratorType = LightProbeFromNavmesh._GenerationType.Outdoor;
		probes.GetComponent<BoxCollider>().size = new Vector3(20, 4, 20);
		probes.Generate();
		// Two levels of 3 by 3 make 18. GenerateMiddle adds a third level, giving 27, halfway
		// between 0.1 and 0.5 at 0.3.
		Assert.Equal(18, probes.ProbesCount);
		probes.GenerateMiddle = true;
		probes.Generate();
		Assert.Equal(27, probes.ProbesCount);
		Assert.Contains(new Vector3(10, 0.3f, 10), probes.GetComponent<LightProbeGroup>().probePositions);

		// Moved off the origin, with a side under the threshold: one cell across it, in local positions.
		probes.GenerateMiddle = false;
		probes.transform.position = new Vector3(5, 0, 5);
		probes.GetComponent<BoxCollider>().size = new Vector3(4, 4, 20);
		// The 4-wide side has one cell (2 points) and the 20 side has 3 points, over two levels: 2
		// x 3 x 2 = 12. Positions are local, so (-2, 0.1, -10) holds despite the move to (5, 0,
		// 5).
		probes.Generate();
		Assert.Equal(12, probes.ProbesCount);
		Assert.Contains(new Vector3(-2, 0.1f, -10), probes.GetComponent<LightProbeGroup>().probePositions);
		Assert.Contains(new Vector3(2, 0.5f, 10), probes.GetComponent<LightProbeGroup>().probePositions);
	}
}
