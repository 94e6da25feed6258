/*
 * Declares a delegate receiving a TurnBasedMatch and a flag for auto-launching it.
 */
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
