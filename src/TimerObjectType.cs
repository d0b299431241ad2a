/// <summary>
/// Timer object kinds; DEFAULT is zero, so it is the value of an unset field.
/// </summary>
public enum TimerObjectType
{
    DEFAULT = 0,
    DASHBOARD_COUNTER = 1,
    PENDING_INCIDENT = 2,
};
