using System;

public class GameSaveSerializer
{
    public static GameSave BuildSave()
    {
        // A new save holds the field defaults below: zero scores, half volumes, high-quality
        // graphics on and ids of -1.
        return new GameSave();
    }

    /// <summary>
    /// Returns the bool from GameSerializer.Save without checking it.
    /// </summary>
    public static bool Save(GameSave save)
    {
        return GameSerializer.Save(save);
    }

    public static GameSave Load()
    {
        // GameSave is passed as the type argument, so GameSerializer decides how stored data
        // becomes this class.
        return GameSerializer.Load<GameSave>();
    }
}

[Serializable]
public class GameSave
{
    public int tutorialLevel = 0;
    public int hiScore = 0;
    public int totalScore = 0;
    public int totalVictory = 0;

    public string playerName = String.Empty;

    public float soundMasterVolume = 0.5f;
    public float musicMasterVolume = 0.5f;

    public bool hiQualityGraphic = true;

    public int avatarId = -1;
    public int weaponId = -1;
    public int specializationId = -1;
}
