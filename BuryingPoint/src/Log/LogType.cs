/*
 * Names three kinds of log output: plain, error and warning.
 */
namespace BuryingPoint.Log
{
    public enum LogType
    {
        Log,
        LogError,
        LogWarnning
    }

}
