/*
 * Checks single game components outside a played round, on top of the host that GameTest launches
 * for each test. Build sets a component's fields while its GameObject is still inactive and then
 * activates it. Each test then drives the component by calling its methods or advancing Engine
 * time, and checks positions, colours, slider values or layout. Other tests read objects already
 * in the loaded scene, such as the first hard level piece, the background drifters and the texture
 * packer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The components that the jobs above do not reach.</summary>
public class ComponentTests : GameTest
{
	/// <summary>
	/// Keeps the GameObject inactive while setUp fills the fields, so whatever the component does
	/// on becoming active already sees them. The GameObject is named after the component type.
	/// </summary>
	static T Build<T>(System.Action<T> setUp) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		setUp(component);
		go.SetActive(true);
		return component;
	}

	[Fact]
	public void ConstantSectionReusesItsPoolAndCompletesAfterItsRows()
	{
		// A pool of two blocks and a length of two rows: the third block handed out must reuse the
		// first pooled one, and the section counts as completed once both rows have been started.
		ConstantSection section = Build<ConstantSection>(s => { s.block = new GameObject("Block"); s.bufferSize = 2; s.length = 2; });
		section.StartNewBlockRow(0);
		GameObject first = section.GenerateBlock(1, 0);
		GameObject second = section.GenerateBlock(2, 0);
		Assert.NotSame(first, second);
		Assert.Same(section.transform, first.transform.parent);
		Assert.False(section.IsCompleted());

		section.StartNewBlockRow(1);
		// The reused block is moved to the requested place, with x taken from the first argument
		// and z from the row, so GenerateBlock(5, 1) puts it at (5, 0, 1).
		Assert.Same(first, section.GenerateBlock(5, 1));
		Assert.Equal(new Vector3(5, 0, 1), first.transform.position);
		Assert.True(section.IsCompleted());

		section.Reset();
		Assert.False(section.IsCompleted());
		// An infinite section never completes, even after more rows than its length have been
		// started.
		section.isInfinite = true;
		for (int i = 0; i < 3; i++) section.StartNewBlockRow(i);
		Assert.False(section.IsCompleted());
	}

	[Fact]
	public void EnvironmentChangerFadesSkyAndExposureOverFiveSeconds()
	{
		RenderSettings.ambientSkyColor = Color.black;
		RenderSettings.skybox.SetFloat("_Exposure", 6);
		EnvironmentChanger changer = Build<EnvironmentChanger>(c => { c.color = Color.white; c.atmosphereThickness = 1; });
		// The fade goes from a black sky and an exposure of 6 towards white. Halfway through, at
		// 2.5 of the five seconds, both values are expected near 0.5, and after the full time the
		// exposure ends at exactly 1.
		changer.OnSectionStarted();
		Engine.Run(2.5f);
		Assert.InRange(RenderSettings.skybox.GetFloat("_Exposure"), 0.48f, 0.52f);
		Assert.InRange(RenderSettings.ambientSkyColor.r, 0.48f, 0.52f);

		Engine.Run(3);
		Assert.Equal(1, RenderSettings.skybox.GetFloat("_Exposure"));
		// Once the fade is over the changer stops writing, so an exposure set by hand afterwards
		// stays 3 a second later.
		RenderSettings.skybox.SetFloat("_Exposure", 3);
		Engine.Run(1);
		Assert.Equal(3, RenderSettings.skybox.GetFloat("_Exposure"));
	}

	[Fact]
	public void ShipSkinMenuItemFillsItsBarsAndMarksTheActiveSkin()
	{
		var skin = ScriptableObject.CreateInstance<ShipSkin>();
		skin.id = "red";
		skin.price = 300;
		skin.speed = 80;
		skin.steerSpeed = 10;
		skin.collisionRadius = 0.35f;
		ShipSkinMenuItem item = Build<ShipSkinMenuItem>(i =>
		{
			i.item = skin;
			i.statusText = new GameObject().AddComponent<Text>();
			i.speedSlider = new GameObject().AddComponent<Slider>();
			i.tiltSlider = new GameObject().AddComponent<Slider>();
			i.sizeSlider = new GameObject().AddComponent<Slider>();
		});
		// These speed, steer speed and collision radius values are expected to fill each bar to
		// exactly half. The status shows the price until the "Active Skin" preference names this
		// skin's id, and then it shows ACTIVE.
		item.UpdateStatus();
		Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, new[] { item.speedSlider.value, item.tiltSlider.value, item.sizeSlider.value });
		Assert.Equal("300", item.statusText.text);

		PlayerPrefs.SetString("Active Skin", "red");
		item.UpdateStatus();
		Assert.Equal("ACTIVE", item.statusText.text);
	}

	[Fact]
	public void HardPieceMovesItsPlatformBackAndForthAndSwingsItsObstacle()
	{
		GameObject piece = Object.Instantiate(LevelGenerator.instance.levelPiecesHard[0].gameObject);
		Transform platform = piece.GetComponentInChildren<MovingCube>().transform;
		Transform pendulum = piece.GetComponentInChildren<Oscilate>().transform;
		Assert.Equal(new Vector3(-2, 7, 0), platform.position);
		float far = -2, angleMin = 360, angleMax = 0;
		bool back = false;
		for (int i = 0; i < 500; i++)
		{
			Engine.Step();
			// back becomes true once the platform has come more than 0.5 left of the farthest x
			// reached so far, which proves it turned around.
			back |= platform.position.x < far - 0.5f;
			far = Mathf.Max(far, platform.position.x);
			// Maps the angle from the range 0 to 360 into -180 to 180, so a swing past zero shows
			// as negative. For example, 350 gives Repeat(530, 360) = 170, and 170 - 180 = -10.
			float z = Mathf.Repeat(pendulum.eulerAngles.z + 180, 360) - 180;
			angleMin = Mathf.Min(angleMin, z);
			angleMax = Mathf.Max(angleMax, z);
		}
		// Starting from x = -2, the platform must reach between 7 and 8. The pendulum must swing
		// to between 10 and about 15 degrees each side.
		Assert.InRange(far, 7f, 8f);
		Assert.True(back);
		Assert.InRange(angleMin, -15.1f, -10f);
		Assert.InRange(angleMax, 10f, 15.1f);
	}

	[Fact]
	public void BackgroundObjectsDriftAcrossAndStartAgain()
	{
		BackgroundObject[] drifters = GameObject.FindGameObjectWithTag("Background").GetComponentsInChildren<BackgroundObject>();
		Assert.Equal(3, drifters.Length);
		float[] start = drifters.Select(d => d.transform.localPosition.x).ToArray();
		// All three drifters start with a local x between -6 and -5, and each moves 0.5 to 1.5
		// units in the first second.
		Assert.All(start, x => Assert.InRange(x, -6f, -5f));
		Engine.Run(1);
		for (int i = 0; i < 3; i++) Assert.InRange(drifters[i].transform.localPosition.x - start[i], 0.49f, 1.51f);
		Engine.Run(30);
		// Moving at 0.49 units a second or more, a drifter left alone would be past -5 + 0.49 × 31
		// ≈ 10 after 31 seconds. Still lying within -6 to 6 therefore means each one was sent back
		// to the start.
		Assert.All(drifters, d => Assert.InRange(d.transform.localPosition.x, -6f, 6f));
	}

	[Fact]
	public void TexturePackerGivesOneUVRectATexture()
	{
		Rect[] rects = Object.FindObjectOfType<TexturePacker>().rects;
		Assert.Equal(3, rects.Length);
		// The second UV rect must be twice as wide as the first, to three decimals. All three
		// rects must lie inside the unit square and run left to right without overlapping.
		Assert.Equal(2 * rects[0].width, rects[1].width, 3);
		Assert.All(rects, r => Assert.True(r.x >= 0 && r.y >= 0 && r.x + r.width <= 1 && r.y + r.height <= 1));
		Assert.True(rects[0].x + rects[0].width <= rects[1].x && rects[1].x + rects[1].width <= rects[2].x);
	}

	[Fact]
	public void MonoBehaviourExtensionMovesOneAxisAndKeepsTheOthers()
	{
		var go = new GameObject();
		var other = new GameObject();
		go.transform.position = new Vector3(1, 2, 3);
		other.transform.position = new Vector3(10, 20, 30);
		// SmoothMoveXTo with 0.5 goes half of the way on x only, 1 + (10 - 1) × 0.5 = 5.5. MoveYTo
		// copies y = 20, and z keeps its 3.
		go.SmoothMoveXTo(other, 0.5f);
		go.MoveYTo(other);
		Assert.Equal(new Vector3(5.5f, 20, 3), go.transform.position);
		go.MoveZTo(other);
		go.MoveXTo(other);
		Assert.Equal(other.transform.position, go.transform.position);
		// After the two moves, go sits exactly on other, so once it is parented its local position
		// is zero. The local moves then give the world position (10 + 1, 20 + 2, 30).
		go.transform.SetParent(other.transform);
		go.MoveLocalXTo(1);
		go.MoveLocalYTo(2);
		Assert.Equal(new Vector3(11, 22, 30), go.transform.position);
		go.transform.eulerAngles = new Vector3(10, 0, 30);
		// RotateYTo changes only the y angle and keeps the x of 10 and the z of 30. The check
		// allows rounding error from the conversion through a rotation.
		go.RotateYTo(90);
		Assert.InRange(Vector3.Distance(new Vector3(10, 90, 30), go.transform.eulerAngles), 0, 1e-3f);
	}
}
