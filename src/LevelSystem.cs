using System;

/// <summary>
/// A level reached by score: each level from the first above the lowest needs its own score, and
/// listeners hear each change of level.
/// </summary>
public class LevelSystem
{
    private readonly int _lowestLevel;
    private readonly int[] _levelScores;
    private readonly bool _scorePerLevel;
    private int _score;
    private Action<int> _onLevelChange;

    /// <summary>
    /// Levels run from 0 (startFromZero) or 1 up to maxLevel. With scorePerLevel each level's
    /// score comes on top of the levels below it (100, 100, 100 means 100, 200, 300 in total);
    /// without it the scores are totals.
    /// </summary>
    public LevelSystem(bool startFromZero, int maxLevel, bool scorePerLevel)
    {
        _lowestLevel = startFromZero ? 0 : 1;
        _levelScores = new int[maxLevel + 1];
        _scorePerLevel = scorePerLevel;
        CurrentLevel = _lowestLevel;
    }

    public int CurrentLevel { get; private set; }

    /// <summary>
    /// Setting it moves the level to the highest one the score reaches.
    /// </summary>
    public int Score
    {
        get { return _score; }
        set
        {
            _score = value;
            UpdateLevel();
        }
    }

    public void SetLevelScore(int level, int score)
    {
        _levelScores[level] = score;
    }

    public void AddLevelChangeListoner(Action<int> listoner)
    {
        _onLevelChange -= listoner;
        _onLevelChange += listoner;
    }

    private void UpdateLevel()
    {
        int level = _lowestLevel;
        int needed = 0;
        for (int i = _lowestLevel + 1; i < _levelScores.Length; i++)
        {
            needed = _scorePerLevel ? needed + _levelScores[i] : _levelScores[i];
            if (_score < needed)
            {
                break;
            }
            level = i;
        }
        if (level != CurrentLevel)
        {
            CurrentLevel = level;
            if (_onLevelChange != null)
            {
                _onLevelChange(level);
            }
        }
    }
}
