/*
 * Sorts file paths into replay and telemetry slots by whether they contain the replay_ or
 * telemetry_ base names. A path containing both fills both slots, a path with neither is ignored,
 * and a later match overwrites an earlier one.
 */
using System;

namespace TellaDor.Services.RemoteFile
{
    public class RemoteFileDownloadPaths
    {
        public string ReplayPath { get; private set; }
        public string TelemetryPath { get; private set; }

        public void AddPath(string path)
        {
            if (path.Contains(RemoteFileConstants.REPLAY_FILE_BASE))
                ReplayPath = path;
            if (path.Contains(RemoteFileConstants.TELEMETRY_FILE_BASE))
                TelemetryPath = path;
        }
    }
}
