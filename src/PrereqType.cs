/// <summary>
/// Prerequisite kinds; zero is UNEVALUATED_TYPE, so an unset value reads as unevaluated.
/// </summary>
public enum PrereqType
{
    UNEVALUATED_TYPE = 0,
    EVENT_CARD = 1,
    TRIGGER = 2,
    MONEY = 3,
    USERS = 4
};
