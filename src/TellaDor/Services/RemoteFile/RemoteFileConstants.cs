/*
 * Shared names, paths and the separator used for copying replay and telemetry files and reading an
 * info file.
 */
using UnityEngine;

namespace TellaDor.Services.RemoteFile
{
    public class RemoteFileConstants
    {
        /// <summary>
        /// Resolves to a Temp folder in the directory that contains Application.dataPath.
        /// </summary>
        public static readonly string COPY_PATH = Application.dataPath + "/../Temp/";
        public static readonly string REPLAY_PATH = @"IP\Telemetry";
        /// <summary>
        /// Matches the leading segment of REPLAY_PATH.
        /// </summary>
        public static readonly string REPLAY_PATH_REPLACE_KEY = "IP";
        public static readonly string REPLAY_FILE_BASE = "replay_";
        public static readonly string TELEMETRY_FILE_BASE = "telemetry_";
        public static readonly string LOCAL_DIRECTORY = "C:/";
        public static readonly string INFO_FILENAME = "Info.txt";
        public static readonly char INFO_SEPARATOR = ';';
    }
}
