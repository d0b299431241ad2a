/// <summary>
/// Two story event kinds, numbered explicitly from zero.
/// </summary>
public enum StoryEventType
{
    REVEAL_SOLUTION = 0,
    COMPLETE_DECISION = 1
};
