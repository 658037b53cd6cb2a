/*
 * Jobs 22-25 of JOBS.md: sound, backgrounds, saves, and the components the prefabs use.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Xunit;

/// <summary>
/// Reads game state that the tests check but the screen text does not show.
/// </summary>
public static class Parts
{
	public static AudioSource Source(SoundIndex index)
	{
		// The enum value, cast to int, indexes the sound table, and only the first source of that
		// sound is returned.
		return SoundManager.GetInstance().m_arrAudioData[(int)index].GetSourceList()[0];
	}

	// The art of the tiles on the board (the texture their sprites are cut from).
	public static string TileArt()
	{
		// Only the first tile found under the form manager is looked at.
		return FormManager.GetInstance().GetComponentInChildren<MahjongTile>().GetComponent<SpriteRenderer>().sprite.texture.name;
	}

	// What the action writes to the console (the stand-in's OpenURL writes there).
	public static string Output(Action action)
	{
		// Console.Out is kept so the finally block can put it back even when the action throws,
		// and later writes then go to the real console again.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}
}

public class JobPartsTests
{
	[Fact]
	public void Job22_Sound_MusicFadesEffectsPlayAndPauseStopsAll()
	{
		// Starting with only 0.3 seconds waited leaves the title music partway through its
		// fade-in.
		Commands c = TestScene.Start(waitSeconds: 0.3f);
		AudioSource title = Parts.Source(SoundIndex.BackgroundMusic);
		Assert.True(title.isPlaying);
		Assert.InRange(title.volume, 0.05f, 0.95f);	// fading in
		c.Do("wait 2");
		// Two more seconds bring it to full volume.
		Assert.Equal(1f, title.volume);
		c.Do("click QuickStart");
		Assert.True(Parts.Source(SoundIndex.Button).isPlaying);
		// 1.6 seconds after the click the title music is fading out, and one more second stops it.
		c.Do("wait 1.6");
		Assert.InRange(title.volume, 0.05f, 0.95f);	// fading out
		c.Do("wait 1");
		Assert.False(title.isPlaying);
		AudioSource game = Parts.Source(SoundIndex.GameMusic);
		Assert.True(game.isPlaying);

		// Pausing stops the game music and resuming starts it again.
		c.Do("pause");
		Assert.False(game.isPlaying);
		c.Do("resume");
		Assert.True(game.isPlaying);

		// the music tinted to silence and back comes back at its volume
		SoundManager.GetInstance().SetBgmTintVolume(SoundIndex.GameMusic, 0f);
		c.Do("wait 1.5");
		SoundManager.GetInstance().SetBgmTintVolume(SoundIndex.GameMusic, 1f);
		c.Do("wait 1.5");
		// Once tinted back up, the music returns to full volume.
		Assert.Equal(1f, game.volume);
	}

	[Fact]
	public void Job23_Backgrounds_ShownAndCrossFadedOnChange()
	{
		Commands c = Jobs.NewGame();
		// The background line of "show" gives the current background's number while it is fully
		// shown.
		Match shown = Regex.Match(c.Run("show"), @"background: Current bg(\d+) alpha 1.00;");
		// Picks the next background number with wraparound: if BackgroundCount were 4, bg4 gives 4
		// % 4 + 1 = 1 and bg2 gives 3.
		int nOther = int.Parse(shown.Groups[1].Value) % GameOption.BackgroundCount + 1;
		c.Do("click Menu", "wait 1", "click Options", "wait 2", "click Background" + nOther, "wait 0.7");
		// 0.7 seconds in, both backgrounds are partly shown, with alpha from 0.20 to 0.79: the
		// cross-fade is under way.
		Assert.Matches(@"background: Current bg\d+ alpha 0\.[2-7]\d; Next bg" + nOther + @" alpha 0\.[2-7]\d;", c.Run("show"));
		c.Do("wait 1");
		// A second later the new background has become the current one at full alpha.
		Assert.Contains("background: Current bg" + nOther + " alpha 1.00;", c.Run("show"));
	}

	[Fact]
	public void Job24_ScoresAndSaves_ReadBackAtTheNextStart()
	{
		// A fresh save folder, so the listing below holds only the files this game wrote.
		TestScene.Reset();
		Commands c = Jobs.Continue(1, 1, 0, 0, 0, 5, 2, 0, 0, 5);	// the second pyramid, one pair left
		c.Touch(c.Tiles()[0]);
		c.Touch(c.Tiles()[1]);
		// Clearing the last pair is followed by a wait long enough for the result popup to come
		// up.
		c.Do("wait 8");
		Assert.IsType<ResultPopup>(TestScene.Top);
		// Ordinal sorting fixes the order: "P" (0x50) comes before "o" (0x6F).
		Assert.Equal(new[] { "Pyramid.sav", "option.sav" }, Directory.GetFiles(TestScene.SaveDir).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal));

		c = TestScene.Start(keepSaves: true);
		c.Do("click SelectLevel", "wait 2");
		// In the second stage, one of three levels is cleared with 2 of its 9 possible stars, and
		// the first stage is untouched.
		Assert.Equal("1/3", c.Text("Levels#2"));
		Assert.Equal("2/9", c.Text("Stars#2"));
		Assert.Equal("0/3", c.Text("Levels#1"));
	}

	// (b - a) x (c - a): twice the signed area of the triangle a, b, c
	static double Cross(Vector3 a, Vector3 b, Vector3 c)
	{
		// The products are taken in double. For a=(0,0), b=(1,0), c=(0,1) the result is 1·1 − 0·0
		// = 1, positive for a counter-clockwise turn.
		return (double)(b.x - a.x) * (c.y - a.y) - (double)(b.y - a.y) * (c.x - a.x);
	}

	[Fact]
	public void Job25_PrefabComponents()
	{
		Commands c = TestScene.Start();

		// PolygonTester: its outline as a mesh of triangles
		PolygonTester polygon = new GameObject("Polygon").AddComponent<PolygonTester>();
		polygon.m_mat = new Material();
		c.Do("wait 0.1");
		Mesh mesh = polygon.GetComponent<MeshFilter>().mesh;
		// A triangulation of an n-vertex outline has n − 2 triangles of three indices each, so 5
		// vertices give 9 indices.
		Assert.Equal((mesh.vertices.Length - 2) * 3, mesh.triangles.Length);
		Assert.All(mesh.triangles, i => Assert.InRange(i, 0, mesh.vertices.Length - 1));
		Vector3[] v = mesh.vertices;
		int[] t = mesh.triangles;
		// Signed triangles fanned from v[0] are summed and the absolute value taken once, so
		// concave parts cancel and the sum is twice the outline's area.
		double fOutline = Math.Abs(Enumerable.Range(1, v.Length - 2).Sum(i => Cross(v[0], v[i], v[i + 1])));	// shoelace
		// Each triangle's area is taken unsigned, so overlapping or flipped triangles add rather
		// than cancel, and the sum matches the outline only when they tile it exactly.
		double fTriangles = Enumerable.Range(0, t.Length / 3).Sum(k => Math.Abs(Cross(v[t[3 * k]], v[t[3 * k + 1]], v[t[3 * k + 2]])));
		Assert.Equal(fOutline, fTriangles, 5);	// they cover the outline once, none outside it
		// The renderer must hold the very material object that was assigned.
		Assert.Same(polygon.m_mat, polygon.GetComponent<MeshRenderer>().material);

		// ColorBackup, GameUtil.RecoverOriginColor and GameObjectAlphaChanger on a small panel
		GameObject panel = new GameObject("Panel");
		Image image = panel.AddComponent<Image>();
		Color red = new Color(1, 0, 0, 1), blue = new Color(0, 0, 1, 1);
		image.color = red;
		// ColorBackup is added after each colour is set, so red and blue are the colours that
		// RecoverOriginColor brings back below.
		panel.AddComponent<ColorBackup>();
		GameObject label = new GameObject("Label");
		label.transform.SetParent(panel.transform);
		Text text = label.AddComponent<Text>();
		text.color = blue;
		label.AddComponent<ColorBackup>();
		GameObjectAlphaChanger alpha = panel.AddComponent<GameObjectAlphaChanger>();
		c.Do("wait 0.1");
		// The alpha ratio reaches the child label too, and each colour keeps its RGB.
		alpha.SetAlphaRatio(0.5f);
		Assert.Equal(new Color(1, 0, 0, 0.5f), image.color);
		Assert.Equal(new Color(0, 0, 1, 0.5f), text.color);
		// The colours are overwritten with white so the restore is visible.
		image.color = Color.white;
		text.color = Color.white;
		GameUtil.RecoverOriginColor(panel);
		Assert.Equal(red, image.color);
		Assert.Equal(blue, text.color);

		// MultiToggleButton cycles its sprites
		GameObject toggle = new GameObject("Toggle");
		Image toggleImage = toggle.AddComponent<Image>();
		Button button = toggle.AddComponent<Button>();
		MultiToggleButton multi = toggle.AddComponent<MultiToggleButton>();
		Sprite[] sprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(8, 8), new UnityEngine.Rect(0, 0, 8, 8), new Vector2(0, 0), 1, 0, SpriteMeshType.Tight)).ToArray();
		multi.m_lstSprite.AddRange(sprites);
		c.Do("wait 0.1");
		// Each click moves to the next sprite, and after the third it wraps back to the first.
		foreach (int i in new[] { 1, 2, 0 })
		{
			button.OnPointerClick(new PointerEventData(null));
			Assert.Same(sprites[i], toggleImage.sprite);
		}

		// DestroyParticle removes a finished particle
		ParticleSystem particle = UnityEngine.Object.Instantiate(ResourceManager.GetInstance().m_ptcMatch);
		c.Do("wait 1");
		Assert.True(particle.gameObject.activeInHierarchy);
		c.Do("wait 5");
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(particle == null);

		// StageListItemChanger and LevelListItemChanger show pressed colours
		c.Do("click SelectLevel", "wait 2");
		StageListItemChanger stage = FormManager.GetInstance().GetComponentInChildren<StageListItemChanger>();
		TextMeshProUGUI name = stage.GetComponentInChildren<TextMeshProUGUI>();
		Color normal = name.color;
		stage.OnPointerDown(null);
		Assert.Equal("categoryPressed", stage.m_imgCategoryBg.sprite.name);
		Assert.NotEqual(normal, name.color);
		stage.OnPointerUp(null);
		Assert.Equal("categoryNormal", stage.m_imgCategoryBg.sprite.name);
		Assert.Equal(normal, name.color);

		c.Do("click StageListItem#1", "wait 2");
		LevelListItemChanger level = FormManager.GetInstance().GetComponentInChildren<LevelListItemChanger>();
		normal = level.m_txtLevel.color;
		level.OnPointerDown(null);
		Assert.NotEqual(normal, level.m_txtLevel.color);
		// Leaving while pressed shows the normal colour, entering again shows the pressed colour,
		// and releasing restores the normal one.
		level.OnPointerExit(null);
		Assert.Equal(normal, level.m_txtLevel.color);
		level.OnPointerEnter(null);
		Assert.NotEqual(normal, level.m_txtLevel.color);
		level.OnPointerUp(null);
		Assert.Equal(normal, level.m_txtLevel.color);
	}
}
