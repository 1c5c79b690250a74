/*
 * Loads per-character voice sound banks and hooks the game's speech calls so each spoken line also
 * posts a matching Wwise event. Awake binds the config, resolves bank paths beside the plugin
 * assembly, registers the banks with SoundAPI and registers the network message; OnEnable installs
 * the hooks. Each speech hook turns a token into an event name, finds or adds a BossVoiceComponent
 * on the speaker and hands it a BossLineEvent. The component queues lines with a random gap and
 * may replace a backed-up queue with an angry retort. BossLineEvent.Play posts the event and, on
 * the host, sends NetworkBossVoiceMessage so clients post it too; on the host, the end-of-event
 * callback clears the owner's playing flag.
 */
using BepInEx;
using R2API;
using R2API.Networking;
using R2API.Utils;
using UnityEngine;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine.Networking;
using System.Collections.Generic;
using R2API.Networking.Interfaces;
using System.Linq;
using static RoR2.CharacterSpeech.CharacterSpeechController;
using System;

namespace VoiceActedMithrix
{
    /// <summary>
    /// All three are hard dependencies: the plugin uses R2API's sound bank registry, language
    /// overrides and network messages, and BepInEx will not load it if any of them is missing.
    /// </summary>
    [BepInDependency("com.bepis.r2api.sound", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)] 
    [BepInDependency("com.bepis.r2api.networking", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODNAME, MODTITLE, MODVERS)]
    public class VoiceActedMithrix : BaseUnityPlugin
    {
        public const string MODNAME = "com.Egg.VoiceActedMithrix";
        public const string MODTITLE = "Voice Acted Mithrix Redux";
        public const string MODVERS = "1.1.7";
        
        /// <summary>
        /// Each selectable character has a two-file array indexed by its voice setting, so the
        /// entry order must match the 0 and 1 choices described in the config file.
        /// </summary>
        internal static string[] brotherFileNames = { 
            "vamithrixredux.bnk", 
            "vakkingmithrix.bnk"
        };

        internal static string[] falseSonFileNames = { 
            "vafalseson.bnk", 
            "vakkingfalseson.bnk"
        };

        internal static string[] solusFileNames = { 
            "vasolus.bnk", 
            "vabootlegbisonsolus.bnk"
        };

        internal static string[] echoFileNames = {
            "vaecho.bnk",
            "vameggecho.bnk"
        };

        /// <summary>
        /// Vulture, CHEF and Spex each have a single bank and no voice choice.
        /// </summary>
        internal static string vultureFileName = "vavulture.bnk";

        internal static string chefFileName = "vachef.bnk";

        internal static string spexFileName = "vaspex.bnk";

        public static BepInEx.PluginInfo PInfo { get; private set; }

        /// <summary>
        /// Full bank paths, set once in Awake; the selectable ones reflect the voice settings read
        /// at that time.
        /// </summary>
        internal static string BankPathBrother, BankPathFalseson, BankPathVulture, BankPathSolus, BankPathChef, BankPathSpex, BankPathEcho;
        
        /// <summary>
        /// Bank IDs returned by SoundAPI, kept so the Load*Voice methods can remove the bank they
        /// replace. The three fixed banks keep no ID and are never removed.
        /// </summary>
        internal static uint currentMithrixVoiceBank, currentFalseSonVoiceBank, currentSolusHeartVoiceBank, currentEchoVoiceBank;

        private void Awake()
        {
            Log.Init(Logger);
            PInfo = Info;
            
            // The config must be loaded before the path lookups below, which index by the stored
            // voice values.
            Configuration.LoadConfig();

            BankPathBrother = GetBrotherPath(Configuration.MithrixVoice.Value);
            BankPathFalseson = GetFalseSonPath(Configuration.FalseSonVoice.Value);
            BankPathSolus = GetSolusPath(Configuration.SolusHeartVoice.Value);
            BankPathVulture = GetVulturePath();
            BankPathChef = GetChefPath();
            BankPathSpex = GetSpexPath();
            BankPathEcho = GetEchoPath(Configuration.EchoVoice.Value);

            SoundAPI.SoundBanks.Add(BankPathVulture);
            SoundAPI.SoundBanks.Add(BankPathChef);
            SoundAPI.SoundBanks.Add(BankPathSpex);

            currentMithrixVoiceBank = SoundAPI.SoundBanks.Add(BankPathBrother);
            currentFalseSonVoiceBank = SoundAPI.SoundBanks.Add(BankPathFalseson);
            currentSolusHeartVoiceBank = SoundAPI.SoundBanks.Add(BankPathSolus);
            currentEchoVoiceBank = SoundAPI.SoundBanks.Add(BankPathEcho);

            // The message type must be registered before BossLineEvent.Play sends its first
            // broadcast from the host.
            NetworkingAPI.RegisterMessageType<NetworkBossVoiceMessage>();
            // Overrides the English text of three Mithrix heretic lines so they use the given
            // name. This happens only when voice 0 is chosen at startup.
            if(Configuration.MithrixVoice.Value == 0) HereticKurskanFix("Kur-skan");
            if(Configuration.DisplayUI.Value) UI.UIManager.Init();
        }
        
        /// <summary>
        /// Each path getter resolves to a file in the vamr_soundbanks folder beside the plugin
        /// assembly. The indexed getters take a voice setting, so an index other than 0 or 1
        /// throws.
        /// </summary>
        internal static string GetBrotherPath(int index)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "vamr_soundbanks", brotherFileNames[index]);
        }
        internal static string GetFalseSonPath(int index)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "vamr_soundbanks", falseSonFileNames[index]);
        }
        internal static string GetSolusPath(int index)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "vamr_soundbanks", solusFileNames[index]);
        }
        internal static string GetVulturePath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "vamr_soundbanks", vultureFileName);
        }
        internal static string GetChefPath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "vamr_soundbanks", chefFileName);
        }
        internal static string GetSpexPath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "vamr_soundbanks", spexFileName);
        }
        internal static string GetEchoPath(int index)
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "vamr_soundbanks", echoFileNames[index]);
        }


        /// <summary>
        /// Each Load*Voice method swaps a character's bank after its setting changes. It first
        /// removes the old bank by its stored ID, then adds the bank for the current setting and
        /// keeps the new ID for the next swap.
        /// </summary>
        internal static void LoadBrotherVoice()
        {
            SoundAPI.SoundBanks.Remove(currentMithrixVoiceBank);
            currentMithrixVoiceBank = SoundAPI.SoundBanks.Add(GetBrotherPath(Configuration.MithrixVoice.Value));
        }
        internal static void LoadFalseSonVoice()
        {
            SoundAPI.SoundBanks.Remove(currentFalseSonVoiceBank);
            currentFalseSonVoiceBank = SoundAPI.SoundBanks.Add(GetFalseSonPath(Configuration.FalseSonVoice.Value));
        }
        internal static void LoadSolusHeartVoice()
        {
            SoundAPI.SoundBanks.Remove(currentSolusHeartVoiceBank);
            currentSolusHeartVoiceBank = SoundAPI.SoundBanks.Add(GetSolusPath(Configuration.SolusHeartVoice.Value));
        }
        internal static void LoadEchoVoice()
        {
            SoundAPI.SoundBanks.Remove(currentEchoVoiceBank);
            currentEchoVoiceBank = SoundAPI.SoundBanks.Add(GetEchoPath(Configuration.EchoVoice.Value));
        }

        /// <summary>
        /// OnEnable and OnDisable add and remove the same hooks; the main-menu hook follows the UI
        /// setting at the time each of them runs.
        /// </summary>
        private void OnEnable()
        {
            // Both pool hooks replace the game's response picking outright, since neither calls
            // orig.
            On.RoR2.CharacterSpeech.BrotherSpeechDriver.SendReponseFromPool += BrotherSpeechDriver_SendReponseFromPool;
            On.RoR2.CharacterSpeech.FalseSonBossSpeechDriver.SendReponseFromPool += FalseSonBossSpeechDriver_SendReponseFromPool;

            On.RoR2.CharacterSpeech.CharacterSpeechController.SpeakNow += OnSpeak;
            On.RoR2.OverrideFightBase.NpcMessage += VultureSpeak;

            On.RoR2.Chat.SendBroadcastChat_ChatMessageBase += Chat_SendBroadcastChat_ChatMessageBase;

            On.RoR2.CharacterSpeech.MealPrepSpeechDriver.Talk += MealPrepSpeechDriver_Talk;
            
            if(Configuration.DisplayUI.Value) On.RoR2.UI.MainMenu.MainMenuController.Start += UI.UIManager.AddUI;
        }
        private void OnDisable()
        {
            On.RoR2.CharacterSpeech.BrotherSpeechDriver.SendReponseFromPool -= BrotherSpeechDriver_SendReponseFromPool;
            On.RoR2.CharacterSpeech.FalseSonBossSpeechDriver.SendReponseFromPool -= FalseSonBossSpeechDriver_SendReponseFromPool;

            On.RoR2.CharacterSpeech.CharacterSpeechController.SpeakNow -= OnSpeak;
            On.RoR2.OverrideFightBase.NpcMessage -= VultureSpeak;

            On.RoR2.Chat.SendBroadcastChat_ChatMessageBase -= Chat_SendBroadcastChat_ChatMessageBase;

            On.RoR2.CharacterSpeech.MealPrepSpeechDriver.Talk -= MealPrepSpeechDriver_Talk;

            if(Configuration.DisplayUI.Value) On.RoR2.UI.MainMenu.MainMenuController.Start -= UI.UIManager.AddUI;
        }

        /// <summary>
        /// Lets the game speak first, then voices the line. The speaker is the controller's current
        /// body when it has one, otherwise the controller's own object, and the token picks the
        /// character.
        /// </summary>
        private static void OnSpeak(On.RoR2.CharacterSpeech.CharacterSpeechController.orig_SpeakNow orig, RoR2.CharacterSpeech.CharacterSpeechController self, ref RoR2.CharacterSpeech.CharacterSpeechController.SpeechInfo speechInfo)
        {
            orig(self, ref speechInfo);

            var charBody = self.currentCharacterBody;
            GameObject sourceObject;
            if (charBody) sourceObject = self.currentCharacterBody.gameObject;
            else sourceObject = self.gameObject;

            // Checks run in this order and the first substring match wins; tokens that match none
            // get no voice. For example, a token containing both BROTHER and PROV is voiced as
            // Mithrix.
            if (speechInfo.token.Contains("BROTHER"))
            {
                BrotherSpeak(speechInfo.token, sourceObject);
            }
            else if (speechInfo.token.Contains("FALSESONBOSS"))
            {
                FalseSonSpeak(speechInfo.token, sourceObject);
            }
            else if (speechInfo.token.Contains("SOLUSHEART"))
            {
                HeartSpeak(speechInfo.token, sourceObject);
            }
            else if (speechInfo.token.Contains("PROV"))
            {
                EchoSpeak(speechInfo.token, sourceObject);
            }
            else if (speechInfo.token.Contains("SOLUS_VENDOR"))
            {
                SpexSpeak(speechInfo.token, sourceObject);
            }
            else if (speechInfo.token.Contains("MEALPREP"))
            {
                ChefSpeak(speechInfo.token, sourceObject);
            }
        }

        /// <summary>
        /// Mithrix lines stop here when the voice is disabled; otherwise they are named with the
        /// chosen voice index and queued on the speaker's own component.
        /// </summary>
        private static void BrotherSpeak(string token, GameObject sourceObject)
        {
            if (Configuration.DisableMithrixVoice.Value) return;
            var eventName = GetModifiedToken(token, Configuration.MithrixVoice.Value);

            var bossVoice = sourceObject.GetComponent<BossVoiceComponent>();
            if (!bossVoice)
            {
                bossVoice = sourceObject.AddComponent<BossVoiceComponent>();
                // Only a component created here becomes able to turn angry; one that was first
                // added by another path keeps canBeAngy false.
                bossVoice.canBeAngy = true;
            }
            bossVoice.TryVoiceLine(new BossLineEvent(eventName, sourceObject, sourceObject));
        }

        private static void FalseSonSpeak(string token, GameObject sourceObject)
        {
            if (Configuration.DisableFalseSonVoice.Value) return;
            var eventName = GetModifiedToken(token, Configuration.FalseSonVoice.Value);

            // Death and purification lines move to the scene object found by that name, so they
            // queue and play on its component rather than on the boss body's.
            if (eventName.Contains("_DEATH_") || eventName.Contains("PURIFICATION")) sourceObject = GameObject.Find("MeridianEventTriggerCore");

            var bossVoice = sourceObject.GetComponent<BossVoiceComponent>();
            if (!bossVoice)
            {
                bossVoice = sourceObject.AddComponent<BossVoiceComponent>();
                bossVoice.canBeAngy = true;
            }
            bossVoice.TryVoiceLine(new BossLineEvent(eventName, sourceObject, sourceObject));
        }

        /// <summary>
        /// The heart's line is emitted from the local player's body but owned by the heart, so the
        /// end callback clears the heart's queue state. Its component never gets canBeAngy.
        /// </summary>
        private static void HeartSpeak(string token, GameObject sourceObject)
        {
            if (Configuration.DisableSolusVoice.Value) return;
            var eventName = GetModifiedToken(token, Configuration.SolusHeartVoice.Value);

            var bossVoice = sourceObject.GetComponent<BossVoiceComponent>();
            if (!bossVoice) bossVoice = sourceObject.AddComponent<BossVoiceComponent>();

            // Takes the local player's master; bodyInstanceObject is used as the emitter.
            var localPlayer = GetLocalPlayer();

            bossVoice.TryVoiceLine(new BossLineEvent(eventName, localPlayer.bodyInstanceObject, sourceObject));
        }
        private static void EchoSpeak(string token, GameObject sourceObject)
        {
            if (Configuration.DisableEchoVoice.Value) return;
            var eventName = GetModifiedToken(token, Configuration.EchoVoice.Value);

            var bossVoice = sourceObject.GetComponent<BossVoiceComponent>();
            if (!bossVoice) bossVoice = sourceObject.AddComponent<BossVoiceComponent>();

            bossVoice.TryVoiceLine(new BossLineEvent(eventName, sourceObject, sourceObject));
        }

        /// <summary>
        /// Spex has one bank, so its event names carry no voice index: token T becomes VAMR_T.
        /// </summary>
        private static void SpexSpeak(string token, GameObject sourceObject)
        {
            if (Configuration.DisableSpexVoice.Value) return;
            var eventName = "VAMR_" + token;

            var bossVoice = sourceObject.GetComponent<BossVoiceComponent>();
            if (!bossVoice) bossVoice = sourceObject.AddComponent<BossVoiceComponent>();
            bossVoice.TryVoiceLine(new BossLineEvent(eventName, sourceObject, sourceObject));
        }

        /// <summary>
        /// CHEF names its events the same way as Spex, with no voice index.
        /// </summary>
        private static void ChefSpeak(string token, GameObject sourceObject)
        {
            if (Configuration.DisableChefVoice.Value) return;
            var eventName = "VAMR_" + token;

            var bossVoice = sourceObject.GetComponent<BossVoiceComponent>();
            if (!bossVoice) bossVoice = sourceObject.AddComponent<BossVoiceComponent>();
            bossVoice.TryVoiceLine(new BossLineEvent(eventName, sourceObject, sourceObject));
        }

        /// <summary>
        /// Returning before orig means a disabled vulture voice also skips the game's own
        /// NpcMessage handling. Otherwise the raw message string serves as the token, and the line
        /// plays from the local player's body while the fight object owns the queue.
        /// </summary>
        private static void VultureSpeak(On.RoR2.OverrideFightBase.orig_NpcMessage orig, RoR2.OverrideFightBase self, string message, string formatString, string sound)
        {
            if (Configuration.DisableVultureVoice.Value) return;
            orig(self, message, formatString, sound);
            var eventName = "VAMR_" + message;

            var bossVoice = self.gameObject.GetComponent<BossVoiceComponent>();
            if (!bossVoice) bossVoice = self.gameObject.AddComponent<BossVoiceComponent>();

            var localPlayer = GetLocalPlayer();

            bossVoice.TryVoiceLine(new BossLineEvent(eventName, localPlayer.bodyInstanceObject, self.gameObject));
        }

        /// <summary>
        /// For token BROTHER_KILL_1 and voice 1 this gives VAMR_1_BROTHER_KILL_1.
        /// </summary>
        private static string GetModifiedToken(string baseToken, int voiceIndex)
        {
            return "VAMR_" + voiceIndex.ToString() + "_" + baseToken;
        }

        internal static void HereticKurskanFix(string name)
        {
            LanguageAPI.Add("BROTHER_SEE_HERETIC_1", "Regret this journey, " + name + ".", "en");
            LanguageAPI.Add("BROTHER_KILL_HERETIC_2", "Die again, " + name + ".", "en");
            LanguageAPI.Add("BROTHERHURT_KILL_HERETIC_2", "DIE AGAIN, " + name.ToUpper() + ".", "en");
        }

        /// <summary>
        /// Returns the master of the first local user and assumes that user has one.
        /// </summary>
        internal static RoR2.CharacterMaster GetLocalPlayer()
        {
            return RoR2.LocalUserManager.GetFirstLocalUser().cachedMaster;
        }

        /// <summary>
        /// Picks one response uniformly, since the int overload of Random.Range excludes its upper
        /// bound: a pool of 4 yields an index from 0 to 3. An empty pool is skipped, because
        /// Range(0, 0) would return 0 and index past the end.
        /// </summary>
        private static void FalseSonBossSpeechDriver_SendReponseFromPool(On.RoR2.CharacterSpeech.FalseSonBossSpeechDriver.orig_SendReponseFromPool orig, RoR2.CharacterSpeech.FalseSonBossSpeechDriver self, RoR2.CharacterSpeech.CharacterSpeechController.SpeechInfo[] responsePool)
        {
            if (responsePool.Length == 0) return;
            self.characterSpeechController.EnqueueSpeech(ref responsePool[UnityEngine.Random.Range(0, responsePool.Length)]);
        }

        /// <summary>
        /// Same random pick as the False Son hook, applied to Mithrix.
        /// </summary>
        private static void BrotherSpeechDriver_SendReponseFromPool(On.RoR2.CharacterSpeech.BrotherSpeechDriver.orig_SendReponseFromPool orig, RoR2.CharacterSpeech.BrotherSpeechDriver self, RoR2.CharacterSpeech.CharacterSpeechController.SpeechInfo[] responsePool)
        {
            if (responsePool.Length == 0) return;
            self.characterSpeechController.EnqueueSpeech(ref responsePool[UnityEngine.Random.Range(0, responsePool.Length)]);
        }

        /// <summary>
        /// Acts only on an exact NpcChatMessage, not a subclass, and only while an object named
        /// SolusVendorBody(Clone) exists. In that case a key-crafted token voices Spex and any
        /// other token logs a warning. orig broadcasts the message in every case, after any
        /// voicing.
        /// </summary>
        private void Chat_SendBroadcastChat_ChatMessageBase(On.RoR2.Chat.orig_SendBroadcastChat_ChatMessageBase orig, RoR2.ChatMessageBase message)
        {
            if(message.GetType() == typeof(RoR2.Chat.NpcChatMessage))
            {
                var npcMessage = message as RoR2.Chat.NpcChatMessage;
                var localSpex = GameObject.Find("SolusVendorBody(Clone)");
                if(localSpex)
                {
                    if (npcMessage.baseToken.Contains("SOLUS_VENDOR_SHRINE_KEY_CRAFTED"))
                    {
                        SpexSpeak(npcMessage.baseToken, localSpex);
                    }
                    else Log.LogWarning("Where in the FUCK did SPEX go?!?!?");
                }
            }
            orig(message);
        }

        /// <summary>
        /// When the key-created pool has exactly one entry, a second entry with the DISTANT token
        /// is added beside it. The pool then holds two entries, so later calls leave it alone. The
        /// DISTANT token contains SOLUS_VENDOR, so OnSpeak routes it to Spex.
        /// </summary>
        private void MealPrepSpeechDriver_Talk(On.RoR2.CharacterSpeech.MealPrepSpeechDriver.orig_Talk orig, RoR2.CharacterSpeech.MealPrepSpeechDriver self, int itemID)
        {
            if(self.thankYouComeAgainDecryptedKeyCreated.Length == 1)
            {
                var speechInfo = self.thankYouComeAgainDecryptedKeyCreated[0];
                speechInfo.token = "SOLUS_VENDOR_SHRINE_KEY_CRAFTED_DISTANT";
                self.thankYouComeAgainDecryptedKeyCreated = new RoR2.CharacterSpeech.CharacterSpeechController.SpeechInfo[] { self.thankYouComeAgainDecryptedKeyCreated[0], speechInfo };
            }
            orig(self, itemID);
        }
    }

    /// <summary>
    /// One voice line. source is the object the event plays on, owner is the object whose
    /// BossVoiceComponent the end callback resets, and angyLine marks a queue-full retort.
    /// </summary>
    internal class BossLineEvent
    {
        public string eventName;
        public GameObject source, owner;
        public bool angyLine;

        public BossLineEvent(string name, GameObject sourceObject, GameObject ownerObject, bool angy = false)
        {
            eventName = name;
            source = sourceObject;
            angyLine = angy;
            owner = ownerObject;
        }

        /// <summary>
        /// Posts the event with an end-of-event callback and returns Wwise's playing ID. With the
        /// player-sourced setting on, source is first overwritten with the local player's master
        /// object. That same object is then sent to clients and checked by PlaySound.
        /// </summary>
        public uint Play()
        {
            if (Configuration.PlayerSourcedVoice.Value) source = VoiceActedMithrix.GetLocalPlayer().gameObject;
            var playingID = AkSoundEngine.PostEvent(eventName, source, (uint)AkCallbackType.AK_EndOfEvent, new AkCallbackManager.EventCallback(EndEventCallback), null);
            // Only the host broadcasts, so a line posted on a client stays local.
            if (NetworkServer.active)
            {
                new NetworkBossVoiceMessage
                {
                    name = eventName,
                    source = source
                }.Send(NetworkDestination.Clients);
            }
            return playingID;
        }

        /// <summary>
        /// The queue state is cleared only on the host, and only if the owner still exists. A
        /// gone source, such as a player's body after death, does not keep the owner's queue stuck.
        /// </summary>
        private void EndEventCallback(object in_cookie, AkCallbackType callbackType, object in_info)
        {
            if(callbackType == AkCallbackType.AK_EndOfEvent)
            {
                if (NetworkServer.active)
                {
                    if (!owner) return;
                    var bossVoice = owner.GetComponent<BossVoiceComponent>();
                    if (!bossVoice) bossVoice = owner.AddComponent<BossVoiceComponent>();
                    // Only the retort's own end lifts the angry state, so the component ignores
                    // new lines until the retort finishes.
                    if(angyLine)  bossVoice.angy = false;
                    bossVoice.playingLine = false;
                }
            }
        }
    }

    /// <summary>
    /// Per-speaker line queue driven by FixedUpdate. One line plays at a time, each start is
    /// followed by a random gap, and a backed-up queue may be swapped for a retort.
    /// </summary>
    internal class BossVoiceComponent : MonoBehaviour
    {
        /// <summary>
        /// playingLine stays true from PlaySound until the host's end callback or a failed start
        /// check clears it; delaying stays true until the gap timer runs out.
        /// </summary>
        internal bool playingLine = false;
        internal bool delaying = false;
        private List<BossLineEvent> queuedLines = new List<BossLineEvent>();
        internal bool gone = false;
        internal bool angy = false;
        private bool hurt = false;
        internal bool canBeAngy = false;
        /// <summary>
        /// Retort odds are 1 in angyCounter*4+1: 1 in 9 at 2, 1 in 5 at 1, and certain at 0. The
        /// counter therefore never drops below 0, and it resets to 2 after a retort.
        /// </summary>
        private int angyCounter = 2;
        /// <summary>
        /// The gap after each line start is baseDelay plus or minus deltaDelay, so 0.7 to 1.3
        /// seconds.
        /// </summary>
        private float baseDelay = 1f;
        private float deltaDelay = 0.3f;
        private float timer = 0f;

        private void Start()
        {
            // delaying starts false, so this first countdown does not hold back the first line.
            timer = baseDelay + UnityEngine.Random.Range(-deltaDelay, deltaDelay);
        }

        internal void FixedUpdate()
        {
            // At most one queued line starts per physics step, and only when nothing is playing
            // and the gap has elapsed.
            if(timer > 0) timer -= Time.fixedDeltaTime;
            else
            {
                delaying = false;
            }
            if(queuedLines.Count > 0 && !playingLine && !delaying)
            {
                PlaySound(queuedLines[0]);
                queuedLines.RemoveAt(0);
            }
        }

        internal void TryVoiceLine(BossLineEvent sound)
        {
            // Lines are dropped while a retort is pending or playing. Once any BROTHERHURT line
            // arrives, later retorts use the hurt form.
            if (angy) return;
            if (!hurt && sound.eventName.Contains("BROTHERHURT")) hurt = true;
            // With three or more lines waiting, the new line is dropped. A component that can turn
            // angry also clears its queue and may queue a retort, while one that cannot keeps its
            // queue. Otherwise a line joins the queue when anything is playing, delaying or
            // already waiting, which keeps order; if none of these holds, it plays at once.
            if (queuedLines.Count > 2) BecomePissed(sound.source);
            else if (playingLine || delaying || queuedLines.Count > 0) queuedLines.Add(sound);
            else PlaySound(sound);
        }
        internal void BecomePissed(GameObject source)
        {
            if (!canBeAngy) return;
            queuedLines.Clear();
            if(UnityEngine.Random.Range(0, (angyCounter * 4) + 1) == 0)
            {
                angy = true;
                BossLineEvent angyLine;
                // Objects whose name contains "FalseSon", and the scene object that holds False
                // Son's routed death lines, get the False Son retort. Others get the Mithrix
                // retort, in its hurt form once any BROTHERHURT line has been heard.
                if (gameObject.name.Contains("FalseSon") || gameObject.name == "MeridianEventTriggerCore") angyLine = new BossLineEvent("VAMR_" + Configuration.FalseSonVoice.Value + "_FALSESON_QUEUEFULL", source, source, true);
                else angyLine = hurt ? new BossLineEvent("VAMR_" + Configuration.MithrixVoice.Value + "_BROTHERHURT_QUEUEFULL", source, source, true) : new BossLineEvent("VAMR_" + Configuration.MithrixVoice.Value + "_BROTHER_QUEUEFULL", source, source, true);
                // The retort goes into the now empty queue and plays through FixedUpdate, while
                // angy keeps TryVoiceLine from adding more lines.
                queuedLines.Add(angyLine);
                angyCounter = 2;
            }
            else angyCounter--;
        }

        /// <summary>
        /// Starts the gap and marks the line as playing before posting, then asks Wwise for up to
        /// ten playing IDs on the source. If the query fails or the new ID is not among them,
        /// playingLine and angy are cleared at once, so the queue does not wait on a line that is
        /// not playing.
        /// </summary>
        internal void PlaySound(BossLineEvent soundEvent)
        {
            timer = baseDelay + UnityEngine.Random.Range(-deltaDelay, deltaDelay);
            playingLine = true;
            delaying = true;
            var playingID = soundEvent.Play();
            uint[] playingIDs = new uint[10];
            uint arraySize = (uint)playingIDs.Length;
            AKRESULT result = AkSoundEngine.GetPlayingIDsFromGameObject(soundEvent.source, ref arraySize, playingIDs);
            if (result != AKRESULT.AK_Success || !playingIDs.Contains(playingID))
                playingLine = angy = false;
        }
    }

    /// <summary>
    /// Carries an event name and the object to play it on from the host to clients. source is
    /// written as a network object reference, so it resolves only where that object exists on the
    /// receiving side.
    /// </summary>
    internal class NetworkBossVoiceMessage : INetMessage, ISerializableObject
    {
        internal string name;
        internal GameObject source;

        public void Serialize(NetworkWriter writer)
        {
            writer.Write(name);
            writer.Write(source);
        }

        public void Deserialize(NetworkReader reader)
        {
            name = reader.ReadString();
            source = reader.ReadGameObject();
        }

        public void OnReceived()
        {
            // Skips lines whose object did not resolve here, and skips the host, which already
            // posted the event in Play. Clients attach no end callback.
            if (!source) return;
            if (NetworkServer.active) return;
            if (Configuration.PlayerSourcedVoice.Value) source = VoiceActedMithrix.GetLocalPlayer().gameObject;
            AkSoundEngine.PostEvent(name, source);
        }
    }

    /// <summary>
    /// Static front for the plugin's logger; Init must run before any Log call, and Awake calls it
    /// first.
    /// </summary>
    internal static class Log
    {
        internal static ManualLogSource _logSource;

        internal static void Init(ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        internal static void LogDebug(object data) => _logSource.LogDebug(data);
        internal static void LogError(object data) => _logSource.LogError(data);
        internal static void LogFatal(object data) => _logSource.LogFatal(data);
        internal static void LogInfo(object data) => _logSource.LogInfo(data);
        internal static void LogMessage(object data) => _logSource.LogMessage(data);
        internal static void LogWarning(object data) => _logSource.LogWarning(data);
    }
}
