// Job 25: the UI kit (pages, taps, drags, texts, clipping, sliding panels, panel animations, dialog box).
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives pages, taps, texts, screen scaling, a sliding panel, a panel animation and the dialog box
/// through engine frames.
/// </summary>
public class UiKitTests
{
	// receives the dialog box's answer
	public class Answer : MonoBehaviour
	{
		/// <summary>
		/// The answers in the order the box sent them.
		/// </summary>
		public List<bool> Got = new List<bool>();

		/// <summary>
		/// Reached by name: the dialog is given the object name Target and this method's name.
		/// </summary>
		void on_answer(bool yes)
		{
			Got.Add(yes);
		}
	}

	static UIRootItem NewPage(string name)
	{
		// A page on a new object with no parent.
		return Build.Page(Build.Obj(name, null));
	}

	// presses and releases at a GUI point (y down); returns the items the page saw released
	static List<UIBaseItem> Tap(UIRootItem page, float x, float y)
	{
		// Screen y grows upwards, so the GUI y is flipped; one frame pressed and one released make
		// a tap.
		EngineHost.SetMouse(new Vector2(x, Screen.height - y), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector2(x, Screen.height - y), false);
		EngineHost.Frame();
		// A copy of m_released as it stands after the release frame.
		return new List<UIBaseItem>(page.m_released);
	}

	[Fact]
	public void Dialog_box_shows_its_lines_and_answers_on_tap()
	{
		EngineHost.Reset();
		// The dialog uses the z_Error prefab, built here as a page with a waiting image, yes and
		// no buttons and three text lines.
		UIRootItem box = Build.Page(EngineHost.CreatePrefab("z_Error"));
		box.gameObject.AddComponent<DialogBox>();
		Build.Image(box.transform, "wait", 700, 300, 256, 64);
		Build.Image(box.transform, "yes", 300, 450, 120, 80);
		Build.Image(box.transform, "no", 540, 450, 120, 80);
		for (int i = 1; i <= 3; i++)
			Build.Text(box.transform, "ligne " + i, 100, 100 + 50 * i, 32);
		Answer target = new GameObject("Target").AddComponent<Answer>();

		// Title, a null second line and a third line, with the waiting animation and buttons; the
		// answer goes to Target's on_answer.
		DialogBox d = DialogBox.Dialog("Sending", null, "please wait", true, true, "Target", "on_answer");
		Program.Frames(130);
		Assert.Equal("scene:  | page: z_Error(Clone)", Program.Describe());
		Assert.Equal("Sending", UI.SubItem<UIText>(d.gameObject, "ligne 1").m_text);
		Assert.Equal("", UI.SubItem<UIText>(d.gameObject, "ligne 2").m_text);
		Assert.Equal(128, UI.SubItem<UIImage>(d.gameObject, "wait").m_imageRect.width);   // frame 2 of 4
		// yes sends true and removes the box.
		Program.Run("click yes");
		Assert.Equal(new[] { true }, target.Got);
		Assert.Null(GameObject.Find("z_Error(Clone)"));

		// no question: no buttons, no waiting animation
		DialogBox.Dialog("Oops", "", "", false, false, "Target", "on_answer");
		Program.Frames(2);
		// Without a question the yes button is not shown, so the click finds no item.
		Assert.StartsWith("no visible item: yes", Program.Run("click yes"));
		Assert.Null(Program.Visible("wait"));
		Assert.NotNull(Program.Visible("ligne 1"));
	}

	[Fact]
	public void Pages_place_items_take_taps_and_switch()
	{
		EngineHost.Reset();
		UIRootItem a = NewPage("a");
		UIArea box = Build.Area(a.transform, "box", 100, 100, 400, 300);
		UIImage btn = Build.Image(box.transform, "btn", 50, 20, 200, 100);
		UIText label = Build.Text(box.transform, "label", 300, 200, 32);
		UIRootItem b = NewPage("b");
		b.Display(false);
		Build.Image(b.transform, "btn", 0, 0, 960, 640);
		EngineHost.Frame();
		// Positions add up through the parents: box at 100,100 plus btn's 50,20 gives 150,120, and
		// the label's 300,200 gives 400,300.
		Assert.Equal(new Rect(150, 120, 200, 100), btn.ComputedRect);
		Assert.Equal(new Rect(400, 300, 80, 32), label.ComputedRect);   // 5 glyphs of 8 at twice the font's 16
		// 200,150 falls inside btn, which spans 150..350 by 120..220; 120,110 is inside box but
		// left of btn; 10,10 is outside both.
		Assert.Equal(new[] { "btn" }, Tap(a, 200, 150).ConvertAll(i => i.name));
		Assert.Equal(new[] { "box" }, Tap(a, 120, 110).ConvertAll(i => i.name));
		Assert.Empty(Tap(a, 10, 10));

		// text: anchors, changes, glyphs missing from the font
		label.m_hotspot = GUIHorizontalAnchor.Right;
		// é is missing from the font, so only three glyphs are laid out, 3 × 16 = 48 wide.
		label.m_text = "ab\u00e9c";
		Program.Frames(20);   // after the taps' pulses
		// With a right anchor the right edge stays at 400: 400 − 48 = 352.
		Assert.Equal(new Rect(352, 300, 48, 32), label.ComputedRect);
		Assert.Equal(3, label.m_bitmap_string_display.pos.Length);
		label.m_hotspot = GUIHorizontalAnchor.Center;
		EngineHost.Frame();
		// Centred: 400 − 48 / 2 = 376.
		Assert.Equal(376, label.ComputedRect.x);
		// no font: placed at its last size, and placed again when moved
		label.m_font = null;
		label.m_text = "abcd";
		label.m_localCoord.y = 250;
		EngineHost.Frame();
		// Without a font the 48 by 32 size is kept, while y moves to 100 + 250 = 350.
		Assert.Equal(new Rect(376, 350, 48, 32), label.ComputedRect);
		label.m_font = Build.Font;

		// GoPage hides page a, so the only visible btn is page b's, which GoBack then uses.
		UI.GoPage("b", btn);
		EngineHost.Frame();
		Assert.Equal("scene:  | page: b", Program.Describe());
		Assert.False(btn.Visible);
		UI.GoBack(Program.Visible("btn"));
		EngineHost.Frame();
		Assert.Equal("scene:  | page: a", Program.Describe());
	}

	[Fact]
	public void Layout_scales_to_the_screen_keeping_the_aspect()
	{
		EngineHost.Reset();
		// A 1920 by 1080 screen against the 960 by 640 layout gives scales of 2 and 1.6875, and
		// the smaller one is used on both axes.
		Environment.SetEnvironmentVariable("GAME_SCREEN_WIDTH", "1920");
		Environment.SetEnvironmentVariable("GAME_SCREEN_HEIGHT", "1080");
		try
		{
			UIRootItem a = NewPage("a");
			UIImage btn = Build.Image(a.transform, "btn", 100, 100, 200, 100);
			EngineHost.Frame();
			Assert.Equal(new Rect(168.75f, 168.75f, 337.5f, 168.75f), btn.ComputedRect);   // min(2, 1.6875)
			Rect r = new Rect(900, 600, 60, 40);
			// Right and bottom anchors keep the distance to those edges: x = 1920 − 60 × 1.6875 =
			// 1818.75, y = 1080 − 40 × 1.6875 = 1012.5; centred, x = 960 + 420 × 1.6875 = 1668.75
			// and y = 540 + 280 × 1.6875 = 1012.5.
			Assert.Equal(new Rect(1818.75f, 1012.5f, 101.25f, 67.5f), GUITransformer.TransformRect(r, GUIHorizontalAnchor.Right, GUIVerticalAnchor.Bottom));
			Assert.Equal(new Rect(1668.75f, 1012.5f, 101.25f, 67.5f), GUITransformer.TransformRect(r, GUIHorizontalAnchor.Center, GUIVerticalAnchor.Center));
			GUIStyle style = new GUIStyle();
			style.fontSize = 20;
			// 20 × 1.6875 = 33.75 gives 33, and the style passed in keeps its 20.
			Assert.Equal(33, GUITransformer.TransformFontSize(style).fontSize);
			Assert.Equal(20, style.fontSize);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SCREEN_WIDTH", null);
			Environment.SetEnvironmentVariable("GAME_SCREEN_HEIGHT", null);
			// Puts the layout's native resolution back after the scaled screen.
			GUITransformer.NativeResolution = new Vector2(960, 640);
		}
	}

	[Fact]
	public void Sliding_panel_drags_clamps_and_springs_to_a_tile()
	{
		EngineHost.Reset();
		UIRootItem page = NewPage("levels");
		// The clipped area shows 480 of the panel's 720, two of its three 240-wide tiles.
		UIClippedArea clip = Build.Item<UIClippedArea>(page.transform, "clip", 100, 200, 480, 200);
		UISlidingPanel panel = Build.Item<UISlidingPanel>(clip.transform, "panel", 0, 0, 720, 200);
		for (int i = 0; i < 3; i++)
			Build.Image(panel.transform, "tile" + i, 240 * i, 0, 240, 200);
		EngineHost.Frame();
		Assert.NotNull(Program.Visible("tile1"));
		Assert.Null(Program.Visible("tile2"));           // wholly outside the clipped area
		// 700 lies in tile2's span of 580..820, but the hidden tile takes no tap.
		Assert.Empty(Tap(page, 700, 300));               // where tile2 lies, hidden

		// A 150 drag to the left settles on the next tile, at −240.
		Program.Run("drag panel -150 0");
		Program.Frames(300);
		Assert.Equal(new Vector2(-240, 0), panel.m_localCoord);
		Assert.NotNull(Program.Visible("tile2"));
		Assert.Null(Program.Visible("tile0"));

		Program.Run("drag panel -1000 0");
		// The panel moves left by at most 720 − 480 = 240.
		Assert.Equal(-240, panel.m_localCoord.x);        // clamped to the panel's width
		Program.Run("drag panel 60 0");
		Program.Frames(300);
		Assert.Equal(new Vector2(-240, 0), panel.m_localCoord);  // a short drag springs back
		Program.Run("drag panel 300 0");               // a drag starts only inside the clipped area
		Program.Frames(300);
		Assert.Equal(Vector2.zero, panel.m_localCoord);
	}

	[Fact]
	public void Panel_animation_deploys_reverses_and_reduces()
	{
		EngineHost.Reset();
		UIRootItem page = NewPage("menu");
		UIImage pane = Build.Image(page.transform, "pane", 0, 0, 200, 100);
		UIAnimation anim = pane.gameObject.AddComponent<UIAnimation>();
		anim.m_ReducedPosition = new Vector2(0, -100);
		anim.m_DeployedPosition = new Vector2(0, 200);
		int deployed = 0, reduced = 0;
		anim.Deployed += () => deployed++;
		anim.Reduced += () => reduced++;
		EngineHost.Frame();
		Assert.Equal(new Vector2(0, -100), pane.m_localCoord);

		anim.deploy(true);
		Program.Frames(30);
		// The 300 between −100 and 200 takes 60 frames at 5 a frame, so after 30 frames it is
		// halfway, at 50.
		Assert.Equal(50, pane.m_localCoord.y, 1);
		Program.Frames(31);
		Assert.Equal(new[] { 1, 0 }, new[] { deployed, reduced });
		Assert.Equal(new Vector2(0, 200), pane.m_localCoord);
		Assert.False(anim.IsMoving);

		anim.deploy(false);
		Program.Frames(18);                            // 30% of the way back
		anim.deploy(true);                              // turns around from where it is
		Program.Frames(1);
		// 18 frames back cover 90, reaching 110; after turning around, one frame adds 5.
		Assert.Equal(115, pane.m_localCoord.y, 1);      // from 110, one frame on
		Program.Frames(18);
		// 18 more frames reach 200 and raise Deployed a second time.
		Assert.Equal(new[] { 2, 0 }, new[] { deployed, reduced });
		anim.deploy(false);
		Program.Frames(61);
		Assert.Equal(new[] { 2, 1 }, new[] { deployed, reduced });
		// Reduced fires once the pane is back at −100.
		Assert.Equal(new Rect(0, -100, 200, 100), pane.ComputedRect);
	}
}
