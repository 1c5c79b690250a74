using R2API;
using RoR2;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One test a job of the plugin, driven from the game's side.</summary>
    public class JobTests : PluginTest
    {
        [Fact]
        public void StartWritesTheConfigReadsStoredValuesAndLoadsTheChosenBanks()
        {
            // The game's own line, which the name fix leaves alone for voice 1.
            LanguageAPI.Add("BROTHER_SEE_HERETIC_1", "Regret this journey, Heretic.", "en");
            // The start file holds only Mithrix VA = 1, and the later checks expect the plugin to
            // write every other setting around it.
            var host = Start("[Voices]\nMithrix VA = 1\n");

            var config = File.ReadAllText(ConfigFile);
            // Only section headers begin with '[', so this fixes the three sections and their
            // order.
            Assert.Equal(new[] { "[Voices]", "[Voice Disable]", "[Settings]" }, config.Split('\n').Where(l => l.StartsWith('[')).Select(l => l.Trim()));
            // Each setting is written as "key = value", so this counts 13 settings, most of them
            // absent from the start file.
            Assert.Equal(13, config.Split('\n').Count(l => l.Contains(" = ")));
            // The stored 1 survives the rewrite, with the description and the default of 0 added
            // above it.
            Assert.Contains("# Voice actor to use for Mithrix boss.  0: CalsaNex | 1: GrayLark\n# Default value: 0\nMithrix VA = 1", config);
            Assert.Contains("Display Voice Changing UI = True", config);
            // Seven banks load at start, and the Mithrix bank follows the stored voice 1 rather
            // than the default.
            Assert.Equal(7, Output.Split('\n').Count(l => l.StartsWith("bank loaded:")));
            Assert.Contains("bank loaded: vakkingmithrix.bnk", Output);
            Assert.DoesNotContain("vamithrixredux.bnk", Output);

            // Voice 1 keeps the word Heretic, so the chat shows the game's own line unchanged.
            host.Speak("BrotherBody", "BROTHER_SEE_HERETIC_1");
            Assert.Contains("chat: Regret this journey, Heretic.", Output);
        }

        [Fact]
        public void MithrixLineIsVoicedOnTheSpeakersBody()
        {
            Start().Speak("BrotherBody", "BROTHER_SEE_1");
            // Voice 0 is the default, so the event carries 0 after VAMR.
            Assert.Equal(1, Posts("VAMR_0_BROTHER_SEE_1", "BrotherBody"));
        }

        [Fact]
        public void DisabledMithrixShowsTheChatLineWithoutVoice()
        {
            Start("[Voice Disable]\nDisable Mithrix Voice = true\n").Speak("BrotherBody", "BROTHER_SEE_1");
            // The chat still shows the token, since no text was added for it, but no event reaches
            // the engine.
            Assert.Contains("chat: BROTHER_SEE_1", Output);
            Assert.DoesNotContain("post", Output);
        }

        [Fact]
        public void FalseSonLineIsVoicedOnItsBodyAndDeathLineOnTheMeridianCore()
        {
            var host = Start();
            host.Speak("FalseSonBossBody", "FALSESONBOSS_SEE_1");
            host.Spawn("MeridianEventTriggerCore");
            host.Speak("FalseSonBossBody", "FALSESONBOSS_DEATH_1");
            Assert.Equal(1, Posts("VAMR_0_FALSESONBOSS_SEE_1", "FalseSonBossBody"));
            // The death line goes to the core spawned before it, not to the speaking body.
            Assert.Equal(1, Posts("VAMR_0_FALSESONBOSS_DEATH_1", "MeridianEventTriggerCore"));
        }

        [Fact]
        public void SolusHeartLineIsVoicedOnThePlayersBody()
        {
            var host = Start();
            host.Speak("SolusHeartBody", "SOLUSHEART_SEE_1");
            // The line goes to the player's body rather than the speaker's.
            Assert.Equal(1, Posts("VAMR_0_SOLUSHEART_SEE_1", "PlayerBody"));

            // The player dies while the line plays and comes back in a new body: the heart speaks on.
            UnityEngine.Object.Destroy(GameObject.Find("PlayerBody"));
            // The master now points at the new body, which carries the same name, so Posts counts
            // it under PlayerBody.
            GameObject.Find("PlayerMaster").GetComponent<CharacterMaster>().bodyInstanceObject = host.Spawn("PlayerBody");
            host.Wait(3);
            host.Speak("SolusHeartBody", "SOLUSHEART_SEE_2");
            Assert.Equal(1, Posts("VAMR_0_SOLUSHEART_SEE_2", "PlayerBody"));
        }

        [Fact]
        public void EchoLineIsVoicedWithTheEchoVoice()
        {
            Start("[Voices]\nEcho VA = 1\n").Speak("EchoBody", "PROV_SEE_1");
            // Echo VA = 1 puts 1 in the event name.
            Assert.Equal(1, Posts("VAMR_1_PROV_SEE_1", "EchoBody"));
        }

        [Fact]
        public void SpexLineIsVoicedAndKeyCraftedChatIsVoicedOnSpex()
        {
            var host = Start();
            host.Speak("SpexBody", "SOLUS_VENDOR_SEE_1");
            host.Spawn("SolusVendorBody(Clone)");
            // This chat has no speaker of its own, and the test expects it voiced on the vendor
            // clone spawned just before.
            host.Chat("SOLUS_VENDOR_SHRINE_KEY_CRAFTED_1");
            // Spex, chef and vulture events carry no voice number.
            Assert.Equal(1, Posts("VAMR_SOLUS_VENDOR_SEE_1", "SpexBody"));
            Assert.Equal(1, Posts("VAMR_SOLUS_VENDOR_SHRINE_KEY_CRAFTED_1", "SolusVendorBody(Clone)"));
        }

        [Fact]
        public void ChefLineIsVoicedAndTalkAddsTheDistantLine()
        {
            var host = Start();
            host.Speak("MealPrepBody", "MEALPREP_SEE_1");
            Assert.Equal(1, Posts("VAMR_MEALPREP_SEE_1", "MealPrepBody"));

            var pool = host.Talk("MEALPREP_KEY_CRAFTED");
            // Talk returns the response pool, with the distant line appended after the chef's own.
            Assert.Equal(new[] { "MEALPREP_KEY_CRAFTED", "SOLUS_VENDOR_SHRINE_KEY_CRAFTED_DISTANT" }, pool.Select(line => line.token));
        }

        [Fact]
        public void VultureMessageIsVoicedOnThePlayersBody()
        {
            Start().Vulture("VULTURE_TAUNT_1");
            Assert.Contains("chat: VULTURE_TAUNT_1", Output);
            // The game's own vulture sound still plays on the fight object, and the voice line is
            // added on the player's body.
            Assert.Equal(1, Posts("Play_vulture_npc", "VultureFight"));
            Assert.Equal(1, Posts("VAMR_VULTURE_TAUNT_1", "PlayerBody"));
        }

        [Fact]
        public void MutedVultureSkipsTheGamesOwnMessageAndSound()
        {
            Start("[Voice Disable]\nDisable Vulture Voice = true\n").Vulture("VULTURE_TAUNT_1");
            // Muting skips the game's message and sound too, not only the voice.
            Assert.DoesNotContain("chat:", Output);
            Assert.DoesNotContain("post", Output);
        }

        [Fact]
        public void ResponsePoolVoicesOneOfItsLinesAndAnEmptyPoolNothing()
        {
            var host = Start();
            host.Pool("brother", new[] { "BROTHER_KILL_1", "BROTHER_KILL_2" });
            host.Pool("falseson", new[] { "FALSESONBOSS_KILL_1", "FALSESONBOSS_KILL_2" });
            // Each pool voices exactly one of its two lines, whichever is picked.
            Assert.Equal(1, Posts("VAMR_0_BROTHER_KILL_1", "BrotherBody") + Posts("VAMR_0_BROTHER_KILL_2", "BrotherBody"));
            Assert.Equal(1, Posts("VAMR_0_FALSESONBOSS_KILL_1", "FalseSonBossBody") + Posts("VAMR_0_FALSESONBOSS_KILL_2", "FalseSonBossBody"));

            var before = Output.Length;
            host.Pool("brother", new string[0]);
            host.Pool("falseson", new string[0]);
            // Empty pools print nothing at all, so the captured output keeps its length.
            Assert.Equal(before, Output.Length);
        }

        [Fact]
        public void SecondLineWaitsForTheFirstOnesEnd()
        {
            var host = Start();
            host.Speak("BrotherBody", "BROTHER_SEE_1");
            host.Speak("BrotherBody", "BROTHER_SEE_2");
            // After 1.9 seconds the first line is still 0.1 seconds short of its two-second end,
            // so the second line still waits; 0.2 more passes the end and lets it play.
            host.Wait(1.9f);
            Assert.Equal(0, Posts("VAMR_0_BROTHER_SEE_2", "BrotherBody"));
            host.Wait(0.2f);
            Assert.Equal(1, Posts("VAMR_0_BROTHER_SEE_2", "BrotherBody"));
        }

        [Theory]
        [InlineData("BROTHER_SEE_1", "VAMR_0_BROTHER_QUEUEFULL")]
        [InlineData("BROTHERHURT_SEE_1", "VAMR_0_BROTHERHURT_QUEUEFULL")]
        public void OverflowingQueueMakesMithrixAnswerWithinThreeOverflows(string firstLine, string retort)
        {
            var host = Start();
            // The first line's token decides the retort: a BROTHERHURT first line gets the
            // BROTHERHURT retort even though every later line is BROTHER_SEE_2.
            host.Speak("BrotherBody", firstLine);
            // One line plays and three wait; each fourth one overflows the queue.
            for (var line = 0; line < 12; line++) host.Speak("BrotherBody", "BROTHER_SEE_2");
            host.Wait(2.1f);
            // After 2.1 seconds the first line has passed its end, and exactly one retort is
            // expected across the twelve extra lines.
            Assert.Equal(1, Posts(retort, "BrotherBody"));
        }

        [Fact]
        public void PlayerSourcedVoiceIsPostedOnThePlayersMaster()
        {
            Start("[Settings]\nUse Player As Voice Source = true\n").Speak("BrotherBody", "BROTHER_SEE_1");
            // With the player as source, the event goes on the player's master rather than on the
            // boss body.
            Assert.Equal(1, Posts("VAMR_0_BROTHER_SEE_1", "PlayerMaster"));
        }

        [Fact]
        public void ClientPostsWhatTheHostSentOnTheSameObject()
        {
            var host = Start();
            host.Speak("BrotherBody", "BROTHER_SEE_1");
            host.Client();
            // The host posts once and the client posts the same event on the same-named object,
            // giving two.
            Assert.Equal(2, Posts("VAMR_0_BROTHER_SEE_1", "BrotherBody"));
        }

        [Fact]
        public void TitlePanelShowsHoverTextAndCyclesTheVoiceOnClick()
        {
            var host = Start();
            // Menu lists one label per chosen voice, in this order.
            Assert.Equal(new[] { "Mithrix Voice: ActorAlpha", "False Son Voice: ActorGamma", "Solus Heart Voice: ActorDelta", "Echo Voice: ActorBeta" }, host.Menu());
            // B2 is the False Son button, and B1 is the Mithrix button.
            Assert.Equal("Cycle through which voice actor to use for the False Son voice.", host.Hover("B2"));

            // One click moves Mithrix from voice 0 to 1: the new value is saved, the old Mithrix
            // bank is swapped for the new one, and a voice-1 sample plays on the button.
            Assert.Equal("Mithrix Voice: ActorBeta", host.Click("B1"));
            Assert.Contains("Mithrix VA = 1", File.ReadAllText(ConfigFile));
            Assert.Contains("bank unloaded: vamithrixredux.bnk\nbank loaded: vakkingmithrix.bnk", Output);
            Assert.Equal(1, Posts("VAMR_1_BROTHER_SAMPLE", "B1"));
        }

        [Fact]
        public void NoTitlePanelWhenTheSettingHidesIt()
        {
            // Menu returns null when no panel was built.
            Assert.Null(Start("[Settings]\nDisplay Voice Changing UI = false\n").Menu());
        }

        [Fact]
        public void DisabledPluginShowsTheChatLineWithoutVoice()
        {
            var host = Start();
            // Disabling after start lets chat through while all voicing stops.
            host.Disable();
            host.Speak("BrotherBody", "BROTHER_SEE_1");
            Assert.Contains("chat: BROTHER_SEE_1", Output);
            Assert.DoesNotContain("post", Output);
        }
    }
}
