/*
 * Declares ReportProgress, a delegate taking an id, progress and a bool callback.
 */
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    internal delegate void ReportProgress(string id, double progress,
        Action<bool> callback);
}
