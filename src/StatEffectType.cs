/// <summary>
/// Stat effect kinds, from user and money changes to defeat and victory; zero means unevaluated.
/// </summary>
[System.Serializable]
public enum StatEffectType
{
    UNEVALUATED_TYPE = 0,

    USER = 1,
    MONEY = 2,
    USER_RATE = 3,
    MONEY_RATE = 4,
    RATING_MOD = 5,
    RATING_SET = 6,
    
    DEFEAT = 7,
    VICTORY = 8,
};
