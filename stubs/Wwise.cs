// Stand-in for the Wwise sound engine's C# API, which needs the native engine and the recorded banks.
// No audio plays: each posted event is printed, lasts a fixed length of game time, then ends and
// calls back as Wwise does at the end of an event.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
    AK_Fail = 2
}

public enum AkCallbackType
{
    AK_EndOfEvent = 0x1
}

public class AkCallbackManager
{
    public delegate void EventCallback(object in_cookie, AkCallbackType in_type, object in_info);
}

public static class AkSoundEngine
{
    /// <summary>How long every event plays: the blank banks hold no audio to measure.</summary>
    private const float EventLength = 2f;

    private static uint lastPlayingID;
    private static readonly List<PlayingEvent> playing = new List<PlayingEvent>();

    private class PlayingEvent
    {
        public uint id;
        public GameObject gameObject;
        public float left;
        public AkCallbackManager.EventCallback callback;
        public object cookie;
    }

    public static uint PostEvent(string in_eventName, GameObject in_gameObjectID) => PostEvent(in_eventName, in_gameObjectID, 0, null, null);

    /// <summary>Returns the new playing id, or 0 when there is no live object to play on.</summary>
    public static uint PostEvent(string in_eventName, GameObject in_gameObjectID, uint in_uFlags, AkCallbackManager.EventCallback in_pfnCallback, object in_pCookie)
    {
        if (!in_gameObjectID) return 0;
        var sound = new PlayingEvent { id = ++lastPlayingID, gameObject = in_gameObjectID, left = EventLength, cookie = in_pCookie };
        if ((in_uFlags & (uint)AkCallbackType.AK_EndOfEvent) != 0) sound.callback = in_pfnCallback;
        playing.Add(sound);
        Console.WriteLine($"post {in_eventName} on {in_gameObjectID.name} (#{sound.id})");
        return sound.id;
    }

    public static AKRESULT GetPlayingIDsFromGameObject(GameObject in_gameObjectID, ref uint io_ruNumIDs, uint[] out_aPlayingIDs)
    {
        if (!in_gameObjectID) return AKRESULT.AK_Fail;
        var ids = playing.Where(sound => sound.gameObject == in_gameObjectID).Select(sound => sound.id).Take((int)io_ruNumIDs).ToArray();
        ids.CopyTo(out_aPlayingIDs, 0);
        io_ruNumIDs = (uint)ids.Length;
        return AKRESULT.AK_Success;
    }

    /// <summary>Called by each step of game time; ends the events whose length has run out.</summary>
    internal static void Advance(float seconds)
    {
        foreach (var sound in playing.ToList())
        {
            sound.left -= seconds;
            // A little slack, since float steps never add up to the length exactly.
            if (sound.left > 0.001f) continue;
            playing.Remove(sound);
            Console.WriteLine($"end #{sound.id}");
            sound.callback?.Invoke(sound.cookie, AkCallbackType.AK_EndOfEvent, null);
        }
    }
}
