// Stands in for the engine's small platform services: Social (leaderboards).
using System;

namespace UnityEngine
{
    public static class Social
    {
        // No player is signed in to a leaderboard service here, so every report fails.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }
    }
}
