/*
 * Adds a TRACE extension to log4net loggers; it logs at the level that the repository's level map
 * holds under TRACE.
 */
using System;
using log4net.Core;

namespace Pelvavik.AppServer.cOne.Logging
{
    public static class CustomLogging
    {
        public static void TRACE(this log4net.ILog logger, Type caller, string traceMessage)
        {
            Level level = logger.Logger.Repository.LevelMap["TRACE"];
            logger.Logger.Log(caller, level, traceMessage, null);
        }
    }
}
