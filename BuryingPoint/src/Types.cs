/*
 * Log levels, platforms and network types; the log levels are spaced numeric thresholds, with NONE
 * at 60, above every other level.
 */
namespace BuryingPoint
{
    public enum EM_LOG_LEVEL
    {
        VERBOSE = 5,         /**< 任何诊断有关的信息消息 */
        INFO = 10,           /**< 一般的消息 */
        WARNING = 20,        /**< 非致命性的错误条件，可以被修复 */
        ERROR = 30,          /**< 错误 */
        EXCEPTION = 40,      /**< 异常 */
        NONE = 60,           /**< 禁用日志 */
    }
    public enum EM_Platform
    {
        Other,
        Android,
        Iphone,
    }
    public enum EM_NetType
    {
        NONE,
        WIFI,
        DT2G,
        DT3G,
        DT4G
    }
}
