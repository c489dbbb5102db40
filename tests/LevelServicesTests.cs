/*
 * Runs the level's service components through the stub engine: pooled hit effects, achievements,
 * the dialogue box, background music and the error logger. Each test builds its scene with the
 * Scenes helpers or a bare GameObject, steps it with Engine.Frame or Run, and checks visible
 * state, the captured Log or what the stub services recorded. Run turns seconds into whole frames
 * of 1/60 s. Play's Dispose fails the test if anything logged an exception, so a call such as an
 * effect with a null material only has to not throw and needs no assert of its own.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class LevelServicesTests : Play
{
	[Fact]
	public void EffectsArePooledPlacedByMaterialAndPutBack()
	{
		// One frame is run before the checks, so the counts below are those after the services
		// have started.
		Scenes.Services(out GameObject loader);
		Engine.Frame(Frame);
		EffectManager effects = EffectManager.GetInstance();
		// Six effect kinds are expected, with ten pooled copies of the Impact one.
		Assert.Equal(6, effects.Effects.Count);
		Assert.Equal(10, effects.Effects.Find(e => e.PMaterial.name == "Impact").Pool.Count);

		PhysicMaterial impact = Scenes.Material<PhysicMaterial>("PhysicsMaterials/Impact");
		// Taking a copy places it at the given point and leaves 9 of the 10 in the pool. Shown
		// counts the active clones named Impact_…
		effects.InstantiateEffect(impact, new Vector3(1, 2, 3), Vector3.up, null);
		Assert.True(Assert.Single(Shown("Impact")).position == new Vector3(1, 2, 3));
		Assert.Equal(9, effects.Effects.Find(e => e.PMaterial.name == "Impact").Pool.Count);
		// A null material has no assert: the call must only not throw, since a logged exception
		// would fail Dispose.
		effects.InstantiateEffect(null, Vector3.zero, Vector3.up, null);

		// 3.1 s is about 186 frames of 1/60 s. By then the shown copy is back, so none is active
		// and the pool holds 10 again.
		Run(3.1f);
		Assert.Equal(0, Shown("Impact").Length);
		Assert.Equal(10, effects.Effects.Find(e => e.PMaterial.name == "Impact").Pool.Count);

		effects.InstantiateEffect(impact, Vector3.zero, Vector3.up, null);
		effects.InstantiateEffect(Scenes.Material<PhysicMaterial>("PhysicsMaterials/Gore"), Vector3.zero, Vector3.up, null);
		// PutAllBack returns copies of every kind at once, Impact and Gore alike, without waiting
		// for their time to run out.
		effects.PutAllBack();
		Assert.Equal(0, Shown("Impact").Length + Shown("Gore").Length);
	}

	[Fact]
	public void AchievementsUnlockOnlyWhenSignedIn()
	{
		Scenes.Services(out GameObject loader);
		Engine.Frame(Frame);
		Achievement_Unlocker unlocker = Achievement_Unlocker.GetInstance();
		// 15 entries are expected in the unlocker's list once the services have started.
		Assert.Equal(15, unlocker.AllAchievement.Count);

		// Signed out, the unlock reaches nothing: the stub manager's list stays empty.
		unlocker.UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_headshot);
		Assert.Empty(GooglePlayManager.Instance.UnlockedAchievements);

		GooglePlayConnection.Instance.connect();
		unlocker.UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_headshot);
		// Three kills are set before CheckAllAchievements, which puts two stepped achievements at
		// 3 steps. The single ID in UnlockedAchievements comes from the headshot unlock made after
		// connecting.
		StatisticsManager.GetInstance().Kills = 3;
		unlocker.CheckAllAchievements();
		Assert.Equal(new[] { "CgkIzd2EAIQAA" }, GooglePlayManager.Instance.UnlockedAchievements);
		Assert.Equal(3, GooglePlayManager.Instance.AchievementSteps["CgkIzd2EAIQBg"]);
		Assert.Equal(3, GooglePlayManager.Instance.AchievementSteps["CgkIzd2EAIQCA"]);
	}

	[Fact]
	public void DialogueShowsTheLocalizedLinePausesAndGoesOn()
	{
		Scenes.Menu menu = Scenes.BuildMenu();
		// Two script steps queue lines by actor and localization key, and the first frame shows
		// the first step.
		menu.Script.Steps.Add(new ScriptEditor.Step { Actor = Dialogue.Actors.DrHiggs, Message = "Intro3" });
		menu.Script.Steps.Add(new ScriptEditor.Step { Actor = Dialogue.Actors.SarahDirt, Message = "Intro1" });

		Engine.Frame(Frame);
		Assert.True(menu.Dialogue.DualogueObject.activeSelf);
		Assert.Equal("DrHiggs", menu.Dialogue.ActorName.text);
		Assert.Equal("Higgs here. Bring me a sample and I can stop this.", menu.Dialogue.Message.text);
		Assert.Equal("Bell", menu.Camera.GetComponent<AudioSource>().LastPlayed.name);
		// While the box is up, the game is paused with timeScale 0 and a bell sound plays on the
		// camera's AudioSource.
		Assert.Equal(0f, Time.timeScale);

		// Each OK moves on to the next step; after the last one the box hides and timeScale goes
		// back to 1.
		menu.Dialogue.OK();
		Assert.Equal("SarahDirt", menu.Dialogue.ActorName.text);
		menu.Dialogue.OK();
		Assert.False(menu.Dialogue.DualogueObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AnUnknownOrMissingActorShowsNothing()
	{
		Scenes.Menu menu = Scenes.BuildMenu();

		// Logo has no entry in ActorList, so the box stays hidden and the failure is only logged.
		menu.Dialogue.ShowDialogue(Dialogue.Actors.Logo, "Intro1");
		Assert.False(menu.Dialogue.DualogueObject.activeSelf);
		Assert.Contains("Cannot find Logo actor", Log);

		// With the list emptied, any actor fails the same way, and time is not paused.
		menu.Dialogue.ActorList.Clear();
		menu.Dialogue.ShowDialogue(Dialogue.Actors.DrHiggs, "Intro1");
		Assert.False(menu.Dialogue.DualogueObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void MusicStartsSomewhereInTheClipAndFadesIn()
	{
		// 44100 * 60 samples at 44100 Hz make a 60 s stereo clip.
		AudioClip music = AudioClip.Create("Music", 44100 * 60, 2, 44100, false);
		BackgroundMusicPlayer player = Scenes.Add<BackgroundMusicPlayer>(new GameObject("Music"), m => m.Music = music);

		Engine.Frame(Frame);
		AudioSource source = player.GetComponent<AudioSource>();
		Assert.True(source.isPlaying && source.loop);
		Assert.Same(music, source.clip);
		// The start time is random within the clip's 60 s. Play seeds Random with 7, so the start
		// point is the same on every run.
		Assert.InRange(source.time, 0f, 60f);
		Assert.Equal(0f, source.volume);

		// Volume starts at 0, lies between 0.4 and 0.6 after about 2 s (120 frames) and reaches 1
		// after about 4 s.
		Run(2f);
		Assert.InRange(source.volume, 0.4f, 0.6f);
		Run(2f);
		Assert.True(source.volume >= 1f);
	}

	[Fact]
	public void AnErrorOffersToMailTheLog()
	{
		new GameObject("ErrorLogger").AddComponent<ErrorLogger>();

		// An ordinary log line brings up nothing; only the error opens the dialog.
		Debug.Log("EffectManager Loaded 6 physics materials");
		Assert.Empty(AndroidMessage.Shown);
		Debug.LogError("Boom");

		AndroidDialog offer = Assert.IsType<AndroidDialog>(Assert.Single(AndroidMessage.Shown));
		Assert.Equal("Error", offer.title);
		// Answering YES builds a mail that carries the log, with the error row quoted field by
		// field and ended by a <br /> tag.
		offer.Answer(AndroidDialogResult.YES);
		Assert.Contains("To: support@game-studio.example", AndroidSocialGate.LastMail);
		Assert.Contains("\"Error\",\"Boom\",\"\"<br /> \r\n", AndroidSocialGate.LastMail);
	}

	[Fact]
	public void TheLogHoldsOneQuotedLinePerEntryUpToTheFirstError()
	{
		new GameObject("ErrorLogger").AddComponent<ErrorLogger>();

		Debug.Log("Ready");
		// Play's handler records the exception in Thrown, which would fail Dispose. Clearing it
		// keeps the test about the file alone.
		Debug.LogException(new System.Exception("red color broke"));
		Thrown = null;
		Debug.LogError("After");

		// Four lines are expected: an empty quoted row, a row ending in version, platform and
		// device, the Log entry, and the exception. The later LogError is not written, and only
		// the one mail offer is shown.
		string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "Log.csv"));
		Assert.Equal(4, lines.Length);
		Assert.Equal("\"\",\"\",\"\",\"\"", lines[0]);
		Assert.EndsWith("\",\"1.0\",\"Desktop\",\"" + SystemInfo.deviceModel + " " + SystemInfo.operatingSystem + "\"", lines[1]);
		Assert.EndsWith("\",\"Log\",\"Ready\",\"\"", lines[2]);
		Assert.EndsWith("\",\"Exception:\",\"red color broke\",\"\"", lines[3]);
		Assert.Single(AndroidMessage.Shown);
	}
}
