// Stand-in for the game's own assembly (namespace RoR2) and for MMHOOK, which gives each game method
// an On.* event. Only the members that the plugin and the host call; each game method runs through
// its On.* hooks, with its own body as the innermost orig.
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using UnityEngine;
using Game = RoR2;
using Speech = RoR2.CharacterSpeech;

namespace RoR2
{
    /// <summary>The game's language table: a token's text, or the token itself where it has none.</summary>
    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        internal static string GetString(string token) => token != null && strings.TryGetValue(token, out var text) ? text : token;
    }

    public class CharacterBody : MonoBehaviour { }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyInstanceObject;
    }

    /// <summary>A player at this machine.</summary>
    public class LocalUser
    {
        public CharacterMaster cachedMaster;
    }

    public static class LocalUserManager
    {
        /// <summary>Stand-in only: the player at this machine, whom the host signs in.</summary>
        public static LocalUser firstLocalUser;

        public static LocalUser GetFirstLocalUser() => firstLocalUser;
    }

    public abstract class ChatMessageBase
    {
        public abstract string ConstructChatString();
    }

    public static class Chat
    {
        /// <summary>
        /// This stub only prints the message's text on this machine after the hooks run. The game's
        /// SendBroadcastChat sends the message over the network to every client.
        /// </summary>
        public static void SendBroadcastChat(ChatMessageBase message) => On.RoR2.Chat.Chain(Print)(message);

        private static void Print(ChatMessageBase message) => Console.WriteLine("chat: " + message.ConstructChatString());

        public class NpcChatMessage : ChatMessageBase
        {
            public string baseToken;

            public override string ConstructChatString() => Language.GetString(baseToken);
        }
    }

    public class OverrideFightBase : MonoBehaviour
    {
        public void NpcMessage(string message, string formatString, string sound) => On.RoR2.OverrideFightBase.Chain(Send)(this, message, formatString, sound);

        private static void Send(OverrideFightBase self, string message, string formatString, string sound)
        {
            Chat.SendBroadcastChat(new Chat.NpcChatMessage { baseToken = message });
            AkSoundEngine.PostEvent(sound, self.gameObject);
        }
    }
}

namespace RoR2.CharacterSpeech
{
    public class CharacterSpeechController : MonoBehaviour
    {
        public struct SpeechInfo
        {
            public string token;
        }

        public CharacterBody currentCharacterBody;

        /// <summary>Nothing else speaks here, so a queued line is spoken at once.</summary>
        public void EnqueueSpeech(ref SpeechInfo speechInfo) => SpeakNow(ref speechInfo);

        public void SpeakNow(ref SpeechInfo speechInfo) => On.RoR2.CharacterSpeech.CharacterSpeechController.Chain(Speak)(this, ref speechInfo);

        private static void Speak(CharacterSpeechController self, ref SpeechInfo speechInfo)
        {
            Chat.SendBroadcastChat(new Chat.NpcChatMessage { baseToken = speechInfo.token });
        }
    }

    public class BaseCharacterSpeechDriver : MonoBehaviour
    {
        public CharacterSpeechController characterSpeechController;

        protected static void EnqueueFirst(BaseCharacterSpeechDriver self, CharacterSpeechController.SpeechInfo[] responsePool)
        {
            if (responsePool.Length > 0) self.characterSpeechController.EnqueueSpeech(ref responsePool[0]);
        }
    }

    public class BrotherSpeechDriver : BaseCharacterSpeechDriver
    {
        public void SendReponseFromPool(CharacterSpeechController.SpeechInfo[] responsePool) => On.RoR2.CharacterSpeech.BrotherSpeechDriver.Chain(EnqueueFirst)(this, responsePool);
    }

    public class FalseSonBossSpeechDriver : BaseCharacterSpeechDriver
    {
        public void SendReponseFromPool(CharacterSpeechController.SpeechInfo[] responsePool) => On.RoR2.CharacterSpeech.FalseSonBossSpeechDriver.Chain(EnqueueFirst)(this, responsePool);
    }

    public class MealPrepSpeechDriver : BaseCharacterSpeechDriver
    {
        public CharacterSpeechController.SpeechInfo[] thankYouComeAgainDecryptedKeyCreated;

        /// <summary>CHEF thanks the player after a craft with a random line of the pool.</summary>
        public void Talk(int itemID) => On.RoR2.CharacterSpeech.MealPrepSpeechDriver.Chain(Thank)(this, itemID);

        private static void Thank(MealPrepSpeechDriver self, int itemID)
        {
            var pool = self.thankYouComeAgainDecryptedKeyCreated;
            self.characterSpeechController.EnqueueSpeech(ref pool[UnityEngine.Random.Range(0, pool.Length)]);
        }
    }
}

namespace RoR2.UI
{
    public class LanguageTextMeshController : MonoBehaviour
    {
        public string token;

        /// <summary>What the text box shows: its token's text.</summary>
        public string text => Language.GetString(token);
    }

    public class HGButton : UnityEngine.UI.Button
    {
        public bool selectOnPointerEnter, submitOnPointerUp, updateTextOnHover, allowAllEventSystems;
        public string hoverToken;
        public LanguageTextMeshController hoverLanguageTextMeshController;

        /// <summary>Selecting (hovering) the button shows its hover text in the shared text box.</summary>
        public void Select()
        {
            if (updateTextOnHover && hoverLanguageTextMeshController) hoverLanguageTextMeshController.token = hoverToken;
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public class MainMenuController : MonoBehaviour
    {
        /// <summary>
        /// In this stub, Start has an empty body and only runs the On hooks around it. The game's
        /// main menu controller sets up its screens in Start.
        /// </summary>
        private void Start() => On.RoR2.UI.MainMenu.MainMenuController.Chain(self => { })(this);
    }
}

namespace On.RoR2
{
    public static class Chat
    {
        public delegate void orig_SendBroadcastChat_ChatMessageBase(Game.ChatMessageBase message);
        public delegate void hook_SendBroadcastChat_ChatMessageBase(orig_SendBroadcastChat_ChatMessageBase orig, Game.ChatMessageBase message);
        public static event hook_SendBroadcastChat_ChatMessageBase SendBroadcastChat_ChatMessageBase;

        internal static orig_SendBroadcastChat_ChatMessageBase Chain(orig_SendBroadcastChat_ChatMessageBase body) => HookEndpoint.Chain(body, SendBroadcastChat_ChatMessageBase);
    }

    public static class OverrideFightBase
    {
        public delegate void orig_NpcMessage(Game.OverrideFightBase self, string message, string formatString, string sound);
        public delegate void hook_NpcMessage(orig_NpcMessage orig, Game.OverrideFightBase self, string message, string formatString, string sound);
        public static event hook_NpcMessage NpcMessage;

        internal static orig_NpcMessage Chain(orig_NpcMessage body) => HookEndpoint.Chain(body, NpcMessage);
    }
}

namespace On.RoR2.CharacterSpeech
{
    public static class CharacterSpeechController
    {
        public delegate void orig_SpeakNow(Speech.CharacterSpeechController self, ref Speech.CharacterSpeechController.SpeechInfo speechInfo);
        public delegate void hook_SpeakNow(orig_SpeakNow orig, Speech.CharacterSpeechController self, ref Speech.CharacterSpeechController.SpeechInfo speechInfo);
        public static event hook_SpeakNow SpeakNow;

        internal static orig_SpeakNow Chain(orig_SpeakNow body) => HookEndpoint.Chain(body, SpeakNow);
    }

    public static class BrotherSpeechDriver
    {
        public delegate void orig_SendReponseFromPool(Speech.BrotherSpeechDriver self, Speech.CharacterSpeechController.SpeechInfo[] responsePool);
        public delegate void hook_SendReponseFromPool(orig_SendReponseFromPool orig, Speech.BrotherSpeechDriver self, Speech.CharacterSpeechController.SpeechInfo[] responsePool);
        public static event hook_SendReponseFromPool SendReponseFromPool;

        internal static orig_SendReponseFromPool Chain(orig_SendReponseFromPool body) => HookEndpoint.Chain(body, SendReponseFromPool);
    }

    public static class FalseSonBossSpeechDriver
    {
        public delegate void orig_SendReponseFromPool(Speech.FalseSonBossSpeechDriver self, Speech.CharacterSpeechController.SpeechInfo[] responsePool);
        public delegate void hook_SendReponseFromPool(orig_SendReponseFromPool orig, Speech.FalseSonBossSpeechDriver self, Speech.CharacterSpeechController.SpeechInfo[] responsePool);
        public static event hook_SendReponseFromPool SendReponseFromPool;

        internal static orig_SendReponseFromPool Chain(orig_SendReponseFromPool body) => HookEndpoint.Chain(body, SendReponseFromPool);
    }

    public static class MealPrepSpeechDriver
    {
        public delegate void orig_Talk(Speech.MealPrepSpeechDriver self, int itemID);
        public delegate void hook_Talk(orig_Talk orig, Speech.MealPrepSpeechDriver self, int itemID);
        public static event hook_Talk Talk;

        internal static orig_Talk Chain(orig_Talk body) => HookEndpoint.Chain(body, Talk);
    }
}

namespace On.RoR2.UI.MainMenu
{
    public static class MainMenuController
    {
        public delegate void orig_Start(Game.UI.MainMenu.MainMenuController self);
        public delegate void hook_Start(orig_Start orig, Game.UI.MainMenu.MainMenuController self);
        public static event hook_Start Start;

        internal static orig_Start Chain(orig_Start body) => HookEndpoint.Chain(body, Start);
    }
}
