/*
 * Checks the title menu, saving and settings by sending text commands to the host and then
 * checking the scene index, the save file, game state or rendered text. The GameTest constructor
 * gives each test a fresh engine and its own temporary data folder. Test parallelization is turned
 * off, so tests never share the static engine state at the same time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void NewGameStartsARunAndAsksFirstOverASavedOne()
    {
        Do("click New Game");
        Assert.Equal(1, SceneManager.loadedSceneIndex);
        // A new game loads scene 1 and writes a save file right away, so going back to the menu
        // leaves a saved run for the second New Game to warn about.
        Assert.True(File.Exists(SaveData.filePath));
        Do("key Escape");
        Do("click Main Menu");

        // When a save exists, New Game shows a warning instead of loading, so the scene index
        // stays 0 until Start New Game is clicked.
        Assert.Contains("Starting a new game erases the saved run.", Do("click New Game"));
        Assert.Equal(0, SceneManager.loadedSceneIndex);
        Do("click Start New Game");
        Assert.Equal((1, 1), (SceneManager.loadedSceneIndex, Game.cRunData.cLevel));
    }

    [Fact]
    public void ContinueRestoresTheSavedRunAndItsOffers()
    {
        // A fresh data folder holds no save, so the menu shows no Continue button.
        Assert.DoesNotContain("[Continue]", Host.Render());
        Do("click New Game");
        var offers = Offers();
        var seed = Game.cRunData.cLevelGenSeed;
        Do("key Escape");
        Do("click Main Menu");

        Do("click Continue");
        Assert.Equal(offers, Offers());
        // Continue must bring back level 1, the starting 3 probes, the same level seed and the
        // same three offers.
        Assert.Equal((1, 3, seed), (Game.cRunData.cLevel, Game.GetProbeCount(), Game.cRunData.cLevelGenSeed));
        Do("click " + offers[1]);
        Do("key Escape");
        Do("click Main Menu");
        Do("click Continue");
        Assert.Empty(Offers());
        Assert.Equal(offers[1], Game.GetOwnedUpgrades().Single().upgradeName);

        Do("key Escape");
        Do("click Main Menu");
        // The save is cut down to its first 100 bytes. Continue is still expected to start level 1
        // with 3 probes and three offers.
        File.WriteAllBytes(SaveData.filePath, File.ReadAllBytes(SaveData.filePath).Take(100).ToArray());
        Do("click Continue");
        Assert.Equal((1, 3, 3), (Game.cRunData.cLevel, Game.GetProbeCount(), Offers().Count));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Do("click Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SettingsAreKeptAcrossRuns()
    {
        Do("click Settings");
        Do("click Audio");
        Do("drag Music Volume 0.8");
        Do("click Fullscreen");
        Do("click Facecam Area");
        Do("click Facecam Area");
        Assert.DoesNotContain("[Close]", Do("key Escape"));

        // The reset keeps the same data folder but sets fullscreen and the facecam flag to the
        // opposite of what was chosen, so the checks after Host.Start can only pass if the
        // settings were read back from storage.
        Engine.Reset();
        Application.persistentDataPath = Application.persistentDataPath;
        Screen.fullScreen = false;
        typeof(SettingsMenu).GetProperty(nameof(SettingsMenu.facecamAreaOn)).SetValue(null, false);
        Host.Start();
        Assert.False(AudioManager.isAudioOn);
        Assert.Equal(0.8f, AudioManager.baseMusicVolume);
        Assert.True(Screen.fullScreen);
        Do("click Settings");
        Assert.True(SettingsMenu.facecamAreaOn);
        Assert.Contains("[Audio: off]", Do("click Close") + Do("click Settings"));
    }

    [Fact]
    public void MusicAndSoundsPlayAtTheSetVolumes()
    {
        // Finds the music source playing on the title screen, and keeps it so the Next Track check
        // can read its new clip later.
        var music = Host.ActiveObjects().Select(go => go.GetComponent<AudioSource>()).First(s => s && s.isPlaying);
        Assert.Equal("Title Theme", music.clip.name);
        Do("click Settings");
        Do("drag Sound Volume 0.2");
        Do("click Close");
        NewRun();
        Do("click 4,4");
        var played = AudioSource.oneShots.Last();
        Assert.Equal("LandEmpty", played.clip.name);
        // Sound Volume was dragged to 0.2, and the landing sound is expected at 0.05, compared to
        // 4 decimal places.
        Assert.Equal(0.05f, played.volume, 4);
        Do("key Escape");
        Do("click Next Track");
        Assert.Equal("Deep Scan", music.clip.name);
    }

    [Fact]
    public void TitleGridRevealsRandomTiles()
    {
        // Steps the engine for 90 frames and adds up, frame by frame, the grid children whose
        // Animation is playing. Any total above zero means at least one tile animated.
        var grid = Host.FindComponent<TitleScreenGridAnimator>().transform;
        int playing = 0;
        for (int frame = 0; frame < 90; frame++)
        {
            Engine.Step(Host.FrameTime);
            playing += grid.Cast<Transform>().Count(t => t.GetComponent<Animation>().isPlaying);
        }
        Assert.True(playing > 0);
    }
}
