/*
 * Declares the logging contract the library writes through: four severity methods taking a format
 * string and arguments, and Exception, which also takes the caught exception.
 */
using System;

namespace BuryingPoint
{

    public interface ILogger
    {
        /**
         * 输出log日志
         * 
         * @param level	log级别
         * @param content log内容
         * @param args log内容参数
         * 
         */
        void Verbose(string content, params object[] args);
        void Info(string content, params object[] args);
        void Warning(string content, params object[] args);
        void Error(string content, params object[] args);
        void Exception(string content, Exception exp, params object[] args);
    }
}
