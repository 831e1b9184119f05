/*
 * Checks that loading stats from a file of broken JSON gives zero wins and zero highscores, inside
 * a fresh temporary data directory.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StatsTests
{
    [Fact]
    public void MalformedStatsFileLoadsFresh()
    {
        // A new GUID per run keeps stats from earlier runs out of this test.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "stats-" + Guid.NewGuid());
        File.WriteAllText(GameStats.filePath, "{ not json");
        var fresh = GameStats.LoadFromFile();
        Assert.Equal((0, 0, 0), (fresh.wins, fresh.normalHighscore, fresh.randomHighscore));
        Directory.Delete(Application.persistentDataPath, true);
    }
}
