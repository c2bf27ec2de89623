/*
 * Checks the platform services behind the screens on a desktop player, where no Android plugins or
 * sensors exist: the public-address and region lookup, step counting, going to the background and
 * back, and the integrity and clock checks. The tests drive the running game through helpers
 * inherited from GameHarness, such as ToMain, Restart, Wait, WaitFor, Texts and TapText. Pause
 * stands in for a real app switch by sending the engine's own pause message. Every text assertion
 * goes through the translation lookup, so the tests hold in any language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ixreLia.UI;
using PersistentDataStructures;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs J: the services behind the screens, on a desktop player (no Android plugins, no sensors).</summary>
    public class PlatformTests : GameHarness
    {
        /// <summary>
        /// Returns the active language's text for a key, so dialogs and buttons are matched by what
        /// the player actually sees.
        /// </summary>
        static string T(string key) { return TranslationManager.instance.GetTranslationString(key); }

        /// <summary>The app sent to the background (true) or brought back (false), as the engine tells it.</summary>
        static void Pause(bool paused)
        {
            // SendMessage calls OnApplicationPause by name on the components of /evriniaInternal,
            // so the game's pause handling runs as it would on a real focus change.
            GameObject.Find("/evriniaInternal").SendMessage("OnApplicationPause", paused);
            // The half second lets the frames after the pause run before the caller asserts.
            Wait(0.5f);
        }

        [Fact]
        public void J45_J46_AReturningPlayersStartAsksThePublicAddressKeepsTheRegionWithoutACountryAndCountsNoSteps()
        {
            ToMain();
            Restart();
            // Waits for the lookup to fill the address. The extra second lets later frames run
            // before anything is checked.
            WaitFor(() => Info.externalIPAddress != string.Empty);
            Wait(1f);
            // On the test machine the lookup yields the loopback address, which has no country, so
            // the region stays empty both locally and on the server.
            Assert.Equal("127.0.0.1", Info.externalIPAddress);
            Assert.Equal(string.Empty, Info.userInfo.region);
            string serverRegion = null;
            // Only the last callback is given. It sets serverRegion, so the WaitFor below blocks
            // until the server has answered.
            BackendAPI.instance.GetUserData(null, null, null, null, null, null, null, d => serverRegion = d.userInfo.region);
            WaitFor(() => serverRegion != null);
            Assert.Equal(string.Empty, serverRegion);

            // Without a pedometer the step total must stay 0, and no step challenge may gain
            // progress, even after a second of running.
            Assert.False(PedometerManager.instance.isSupported);
            Wait(1f);
            Assert.Equal(0, Info.userInfo.totalSteps);
            Assert.All(ChallengesManager.instance.activeChallenges.OfType<ChallengeStepsWalked>(), c => Assert.Equal(0L, c.progressCount));
        }

        [Fact]
        public void CountriesMapToTheirLeaderboardRegionWithAfricaForTheRestAndNoneWithoutACountry()
        {
            // Case does not matter: both "de" and "US" map. "ZA" falls into the Africa catch-all,
            // and an empty code gives no region.
            Assert.Equal("eu", IPAdressStuff.CountryCodeToRegion("de"));
            Assert.Equal("na", IPAdressStuff.CountryCodeToRegion("US"));
            Assert.Equal("af", IPAdressStuff.CountryCodeToRegion("ZA"));
            Assert.Equal(string.Empty, IPAdressStuff.CountryCodeToRegion(string.Empty));
            // The country field is trimmed and upper-cased, so " br " becomes "BR". An empty
            // country_code yields an empty string.
            Assert.Equal("BR", IPAdressStuff.ExtractCountryCode("{\"country\":\" br \"}", false));
            Assert.Equal(string.Empty, IPAdressStuff.ExtractCountryCode("{\"country_code\":\"\"}", true));
        }

        [Fact]
        public void J47_GoingToTheBackgroundAndBackSchedulesNoNotificationAndFailsNothing()
        {
            ToMain();
            // Both notification switches are on, so any notification work done on pause would show
            // up in the recorded logs.
            Info.generalNotifications = true;
            Info.locationNotifications = true;
            List<string> logs = new List<string>();
            // Each log line is stored as "Type text". The lock guards the list if the callback
            // comes in concurrently.
            Application.LogCallback record = (text, stack, type) => { lock (logs) logs.Add(type + " " + text); };
            Application.logMessageReceived += record;
            try
            {
                Pause(true);
                Pause(false);
            }
            finally
            {
                // Unsubscribing in finally keeps the handler from staying attached after a failed
                // pause.
                Application.logMessageReceived -= record;
            }
            // LogType names lead each line, so the "Error" and "Exception" prefixes catch
            // failures. The package name catches calls into the notifications plugin.
            Assert.DoesNotContain(logs, l => l.StartsWith("Error") || l.StartsWith("Exception") || l.Contains("com.ixrelia.notifications"));
            Assert.Same(S.main, State);
            // The "prefs" key shows the pause wrote the save.
            Assert.True(PlayerPrefs.HasKey("prefs"));
            // Neither an OK nor a QUIT button may be on screen, so no dialog came up.
            Assert.DoesNotContain(Texts(), t => t == T("OK") || t == T("QUIT"));
        }

        [Fact]
        public void J48_TheIntegrityChecksPassOffAndroidAndAClockSetBackIsCaughtOnResume()
        {
            // Starting with no quit request proves that the quit seen at the end comes from this
            // test.
            Assert.False(PlayerLoop.quitRequested);
            // Off Android both checks pass. With &&, CheckBundleId runs only if CheckForIntegrity
            // passed.
            Assert.True(ixreLia.Security.Android.CheckForIntegrity() && ixreLia.Security.Android.CheckBundleId());
            Assert.Equal(true, new Request<Empty>(new Empty()).genuine);

            // The last save is dated one hour in the future, as if the clock had been set back
            // since then. Resuming must then catch it.
            Info.timestampWhenWasPlayerPrefsWritten = DateTimeOffset.UtcNow.UtcTicks + TimeSpan.TicksPerHour;
            Pause(false);
            // If the check fails, the message lists every text on screen.
            Assert.True(Shows(T("DIALOG_TIME_CHEAT_TITLE")), string.Join(" | ", Texts()));
            // The dialog's QUIT button is what sets quitRequested.
            TapText(T("QUIT"));
            Assert.True(PlayerLoop.quitRequested);
        }
    }
}
