using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StatsTests
{
    [Fact]
    public void StatsRoundTripAndMalformedFileLoadsFresh()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "stats-" + Guid.NewGuid());
        var stats = new GameStats { wins = 2, normalHighscore = 7, randomHighscore = 3 };
        stats.SaveToFile();

        var loaded = GameStats.LoadFromFile();
        Assert.Equal((2, 7, 3), (loaded.wins, loaded.normalHighscore, loaded.randomHighscore));

        File.WriteAllText(GameStats.filePath, "{ not json");
        var fresh = GameStats.LoadFromFile();
        Assert.Equal((0, 0, 0), (fresh.wins, fresh.normalHighscore, fresh.randomHighscore));
    }
}
