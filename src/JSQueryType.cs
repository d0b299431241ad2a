/// <summary>
/// Names the query kinds with explicit integer values, so reordering the members keeps their
/// numbers.
/// </summary>
public enum JSQueryType
{
    REVEAL_SOLUTION = 0,
    GET_RATING = 1,
    MONITORING_START_UPGRADE = 2,
    MONITORING_GET_SERVER_STATUS = 3,
    LOG_MESSAGE = 4
}
