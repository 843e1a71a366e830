/*
 * Plays the game end to end. Each fact opens a Session and drives it with the text commands wait,
 * tap, touch, release, key and show. A session may be seeded through RuleSupport.Veteran with
 * key=value save entries, or started as a development build. The fact then checks the text Run
 * returns, along with live components, singletons and the save file. Touch turns a world point
 * into pixels, Guard and Until keep the payload alive with short taps while polling in fixed steps
 * of played time, and Shows, Count and Meters read the printed screen. Time.timeScale, the
 * singletons and Engine flags are static, so each check reads them straight after the Run that set
 * them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What a player does with the game, each part played through the player's "Game" scene with the commands a person types.
/// </summary>
public class JobTests
{
    // A finger at a world point (the camera shows x -5.625..5.625, y -10..10 on 1080 x 1920 pixels).
    static string Touch(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}",
        (p.x / 5.625f + 1) / 2 * 1080, (p.y / 10 + 1) / 2 * 1920);

    // Short taps above the payload: each new touch grows the reticle, which pushes the falling ice away.
    static readonly string[] Guard = { "touch 540 672", "wait 0.2", "release", "wait 0.02" };

    /// <summary>
    /// Flattens times copies of Guard into one command list; Guarding(6) gives 24 commands and 6 ×
    /// 0.22 = 1.32 s of play, so callers can keep guarding for a known stretch after a condition is
    /// met.
    /// </summary>
    static string[] Guarding(int times) => Enumerable.Repeat(Guard, times).SelectMany(c => c).ToArray();

    // Plays until done() holds, guarding the payload or not; with a failure message, fails the test when it doesn't
    // within the time. Returns what was printed meanwhile.
    static string Until(Session game, Func<bool> done, double seconds, string failure = null, bool guard = false)
    {
        string printed = "";
        // t grows by exactly the time each step plays (0.22 s for a Guard: 0.2 held plus 0.02
        // released; 0.1 s for a plain wait), so seconds counts played time, not loop turns. done
        // is checked before every step, so a condition already true plays nothing; seconds 10
        // unguarded allows at most 100 steps.
        for (double t = 0; t < seconds && !done(); t += guard ? 0.22 : 0.1) printed += game.Run(guard ? Guard : new[] { "wait 0.1" });
        // Without a failure message the call only waits and never fails, so a caller can accept
        // either outcome and branch on the state afterwards.
        Assert.True(failure == null || done(), failure);
        return printed;
    }

    static void Shows(string screen, params string[] parts)
    {
        // Each part is a plain substring check, so a part such as "ui Title" also matches inside a
        // longer state line.
        foreach (string part in parts) Assert.Contains(part, screen);
    }

    /// <summary>
    /// Regex.Escape makes names like "HeartIcon(Clone)" match literally instead of as a group;
    /// Matches counts non-overlapping occurrences, so three full hearts on one screen give 3.
    /// </summary>
    static int Count(string screen, string part) => Regex.Matches(screen, Regex.Escape(part)).Count;

    /// <summary>
    /// Gives the first live component of type T that which accepts (any one when which is null), or
    /// null when none is found, so callers can poll for a hazard to appear.
    /// </summary>
    static T Live<T>(Func<T, bool> which = null) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => which == null || which(c));

    /// <summary>
    /// Takes the last match because a string may join several shows; "???m" during a battle has no
    /// digits and is skipped, and a screen with no numeric meters line makes Last throw.
    /// </summary>
    static int Meters(string screen) => int.Parse(Regex.Matches(screen, @"MetersText: (\d+)m").Last().Groups[1].Value);

    /// <summary>
    /// Reads whichever save manager is live, so after Restart it is the new session's.
    /// </summary>
    static ReadWriteSaveManager Save => Singleton<ReadWriteSaveManager>.Instance;

    /// <summary>
    /// Reads the save as written to disk under the session's data path, in key=value lines such as
    /// options_gdpr=True, to prove a choice was stored and not only held in memory.
    /// </summary>
    static string SaveFile(Session game) => File.ReadAllText(Path.Combine(game.DataPath, "save.txt"));

    [Fact]
    public void Start_ShowsLoadingThenTitleAndAsksForConsentOnFirstLaunch()
    {
        using var game = new Session();
        // The first show comes before any wait, while loading is still on screen.
        Assert.Contains("LoadingPanel", game.Run("show"));
        string title = game.Run("wait 3", "show");
        // "run None, ui Title, title Title" is the state line; an AcceptButton on a new save shows
        // the consent prompt is up.
        Shows(title, "run None, ui Title, title Title", "PlayButton: Play", "AcceptButton");
        Assert.DoesNotContain("LoadingPanel", title);
    }

    [Fact]
    public void Consent_AcceptStartsAnalyticsDeclineRecordsAndRevokingRestarts()
    {
        // Not a using declaration because Restart replaces game; the finally disposes whichever
        // session is last in use.
        var game = new Session();
        try
        {
            // The privacy button prints the OpenURL line from Application.OpenURL.
            Assert.Contains("OpenURL: https://privacy.example/policy", game.Run("wait 3", "tap PrivacyPolicyButton"));
            string accepted = game.Run("tap AcceptButton", "wait 1");
            Shows(accepted, "GameAnalytics: initialize", "GameAnalytics: command center updated", "Heyzap: GDPR consent True");
            // Accepting is written to the save file at once, not only at quit.
            Assert.Contains("options_gdpr=True", SaveFile(game));
            Assert.DoesNotContain("PopupHeader", game.Run("show"));

            // Revoking in the settings asks to restart; the restart quits, and the next launch neither tracks nor asks.
            string prompt = game.Run("tap SettingsButton", "wait 1", "tap PrivacyButton", "wait 1", "tap DeclineButton", "wait 1", "show");
            Assert.Contains("PopupHeader: Restart", prompt);
            game.Run("tap AcceptButton");
            // Accepting the restart popup calls Application.Quit, which sets this static flag.
            Assert.True(Engine.QuitRequested);
            // game now holds the session that Restart returned; the old one is not used again.
            game = game.Restart();
            string again = game.Run("wait 3", "show");
            Assert.Contains("We do not have GDPR consent.", again);
            Assert.DoesNotContain("GameAnalytics: initialize", again);
            Assert.DoesNotContain("PopupHeader", again);
        }
        finally { game.Dispose(); }

        // Declining on the first launch closes the prompt and is remembered.
        using var declined = new Session();
        string no = declined.Run("wait 3", "tap DeclineButton", "wait 1", "show");
        Assert.DoesNotContain("GameAnalytics: initialize", no);
        Assert.DoesNotContain("PopupHeader", no);
        // The ad SDK's consent flag is static, so it can be read after the session has run.
        Assert.False(Heyzap.HeyzapAds.GdprConsent);
        Assert.Contains("options_gdpr_asked=True", SaveFile(declined));
    }

    [Fact]
    public void ABTest_RemoteValuesPickTheShortTutorial()
    {
        // Set before the Session is created because the launch reads it; the four remote values
        // are separated by semicolons, and the finally clears the process-wide variable so later
        // facts see no remote values.
        Environment.SetEnvironmentVariable("GA_COMMAND_CENTER", "ab_tutorial=short;ab_shopPopup=false;ab_ratingUntil=5;ab_ratingGems=20");
        try
        {
            using var game = new Session();
            game.Run("wait 3", "tap AcceptButton", "wait 1");
            AB_TestHolder ab = Singleton<AB_TestHolder>.Instance;
            // One tuple compares all four remote values at once, the last two parsed to ints.
            Assert.Equal(("short", "false", 5, 20), (ab.abTutorial, ab.abShopPopup, ab.abRatingUntil, ab.abRatingGems));
            Assert.True(ab.TutorialShort.activeSelf);
            Assert.False(ab.TutorialLong.activeSelf);

            // The run shows the short text, and no hint stops the time.
            string run = game.Run("tap PlayButton", "wait 4", "show");
            Assert.Contains("TutorialShort: Touch and hold", run);
            // A time scale of 1 means no tutorial hint stopped the clock, unlike a fresh launch
            // where the hint sets it to 0.
            Assert.Equal(1f, Time.timeScale);
            // Four seconds of travel reach at least 10 m.
            Assert.True(Meters(run) >= 10);
        }
        finally { Environment.SetEnvironmentVariable("GA_COMMAND_CENTER", null); }
    }

    [Fact]
    public void StartRun_TransitionThenHeartsMetersPayloadAndHeadStartBackground()
    {
        // A veteran save at head start stage 2, used below for the start distance, the difficulty
        // and the background.
        using var game = new Session(RuleSupport.Veteran("upgrade_head start=2"));
        // No payload exists while on the title.
        Assert.DoesNotContain("Payload at", game.Run("wait 2", "show"));
        string covering = game.Run("tap PlayButton", "wait 0.2", "show");
        // 0.2 s after Play the cover is up while the ui state is still Title.
        Shows(covering, "ui Title", "TransitionCover: Cover");

        string run = game.Run("wait 1.5", "show");
        Assert.Contains("run Travel, ui Run", run);
        Assert.DoesNotContain("TransitionCover", run);
        // A save with no health upgrade starts with three hearts.
        Assert.Equal(3, Count(run, "HeartIcon(Clone): HeartFull"));
        // Head start stage 2 puts the run at 200 m, and 1.5 s of travel adds under 10.
        Assert.InRange(Meters(run), 200, 210);
        Assert.Contains("Payload at 0,-6", run);
        // Starting at 200 m already gives the Hard difficulty.
        Assert.Equal(Difficulty.Hard, Singleton<ProgressionManager>.Instance.Difficulty);
        // backgroundCurrent is private, so reflection reads it; it is 2, matching the head start
        // stage.
        Assert.Equal(2, typeof(BackgroundController).GetField("backgroundCurrent", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Session.Find<BackgroundController>()));
    }

    [Fact]
    public void Travel_MetersRiseClustersSpawnAndScrollAndGemsRoll()
    {
        // Gem chance and health upgrades make a gem likelier and let the payload survive the
        // minute of guarding below.
        using var game = new Session(RuleSupport.Veteran("upgrade_gem chance up=3", "upgrade_health up=3"));
        string first = game.Run("wait 2", "tap PlayButton", "wait 2", "show");
        // The first cluster, untouched, scrolls down at the travel speed.
        Transform hazard = Live<HazardController>().transform;
        float y = hazard.position.y;
        string later = game.Run("wait 1", "show");
        // Compared to one decimal place: in one second the untouched cluster fell 5 units, the
        // travel scroll speed.
        Assert.Equal(y - 5, hazard.position.y, 1);
        Assert.True(Meters(later) >= Meters(first) + 4);

        // More clusters come, and special hazards roll with them.
        string log = first + later + Until(game, () => Live<HazardControllerCurrency>() != null, 60, "no gem rolled", guard: true);
        log += game.Run(Guarding(16));
        // At least two spawn events at Easy difficulty were printed over the whole stretch.
        Assert.True(Regex.Matches(log, "ClustersSpawned:Easy:").Count >= 2);
    }

    [Fact]
    public void Reticle_GrowsWhereTouchedPushesAndKnocksIceFallingAndShrinksOnRelease()
    {
        using var game = new Session(RuleSupport.Veteran());
        game.Run("wait 2", "tap PlayButton", "wait 1.5");
        // Waits for ice below y 4, low enough that a touch beneath it is on screen and can reach
        // it.
        Until(game, () => Live<HazardControllerDefault>(h => h.transform.position.y < 4) != null, 10, "no ice came");
        HazardControllerDefault ice = Live<HazardControllerDefault>(h => h.transform.position.y < 4);
        Rigidbody2D body = ice.GetComponent<Rigidbody2D>();
        // The touch is one unit below the ice, so the growing reticle meets it from beneath and
        // must push it upward.
        string hit = game.Run(Touch(ice.transform.position + Vector3.down), "wait 0.2");
        Assert.True(body.velocity.y > 0, "the ice was not pushed away");
        // A gravity scale of 1 after the hit shows the ice was knocked into falling.
        Assert.Equal(1, body.gravityScale);
        Assert.Contains("PostEvent sfx_ret_col_hit", hit);

        Transform follower = Session.Find<ReticleControllerFollower>().transform;
        // Pixel (270, 960) is world x = (270 / 1080 × 2 − 1) × 5.625 = −2.8125 and y = 0, printed
        // as -2.81,0 for both sprites.
        string moved = game.Run("wait 0.5", "touch 270 960", "wait 0.1", "show");
        // While held, the follower sits at full scale.
        Assert.Equal(1, follower.localScale.x);
        Shows(moved, "LeaderSprite at -2.81,0", "FollowerSprite at -2.81,0");

        string released = game.Run("release", "wait 0.5", "show");
        // Half a second after release the follower has shrunk to 0 and the leader sprite is gone.
        Assert.Equal(0, follower.localScale.x);
        Assert.DoesNotContain("LeaderSprite", released);
    }

    [Fact]
    public void Hits_IceHurtsHeartHealsGemPays()
    {
        // Three health upgrades give six hearts, and the heart and gem upgrades make those hazards
        // likelier.
        using var game = new Session(RuleSupport.Veteran("upgrade_heart chance up=3", "upgrade_gem chance up=3", "upgrade_health up=3"));
        game.Run("wait 2", "tap PlayButton", "wait 1.5");
        Health health = Singleton<PayloadController>.Instance.Health;
        // Waits unguarded until the ice hits once, so health goes from 6 to 5 and exactly one
        // heart icon turns empty.
        string hurt = Until(game, () => health.Current < 6, 10, "the ice missed") + game.Run("wait 0.1", "show");
        Assert.Equal(5, health.Current);
        Shows(hurt, "PostEvent sfx_alp_col_hit", "Vibrate", "CameraShaker: shake 20 20 0.5 0.5");
        Assert.Equal(1, Count(hurt, "HeartIcon(Clone): HeartEmpty"));

        // A gem that meets the payload pays. The player pushes one from the side so that, knocked falling, it meets
        // the payload: waits till it is low enough for a push of about 5 m/s, or pushes at once as hard as needed.
        Func<HazardControllerCurrency> gem = () => Live<HazardControllerCurrency>(h => Math.Abs(h.transform.position.y - 0.5f) < 1.5f && Math.Abs(h.transform.position.x) < 5);
        string paid = Until(game, () => gem() != null, 60, "no gem came", guard: true);
        Transform g = gem().transform;
        // x is the gem's distance from the centre line, s the side it is on, and soon the time a
        // push of about 4.8 m/s takes to bring it across.
        float x = Math.Abs(g.position.x), s = Math.Sign(g.position.x), soon = x / 4.8f;
        while (g.position.y > soon * (5 + 4.9f * soon) - 5.75f && g.gameObject.activeSelf) paid += game.Run("wait 0.02");
        // The push aims 0.25 below the gem's centre.
        Vector3 p = g.position + new Vector3(0, -0.25f, 0), v = g.GetComponent<Rigidbody2D>().velocity;
        // fall is the downward speed once knocked, t solves fall × t + 4.905 t² = p.y + 6, and
        // push is the sideways speed needed, x / t plus cancelling drift outward. Example: x =
        // 2.4, p.y = −1, v = 0 gives fall 5, t = (√(25 + 98.1) − 5) / 9.81 ≈ 0.62 s and push ≈
        // 3.9.
        float fall = 5 - v.y, t = (MathF.Sqrt(fall * fall + 19.62f * (p.y + 6)) - fall) / 9.81f, push = x / t + s * v.x;
        // The harder the push, the nearer the touch sits to the gem, from 1.45 units out down to
        // 1; push 3.9 gives 1.6 − 0.13 = 1.47, clamped to 1.45.
        float d = Math.Clamp(1.6f - push * push / 120, 1, 1.45f);
        // With the gem already within 1 unit of the centre or needing under 1 of push, the player
        // only waits; otherwise the touch goes on the outer side so the reticle drives the gem
        // inward.
        paid += game.Run(x < 1 || push < 1 ? "wait 0" : Touch(p + new Vector3(s * d, 0, 0)), "wait 0.15", "release", "wait 1.5");
        Assert.True(Save.GetData("stats_currency", 0) > 0, "no gem paid");
        Assert.Contains("PostEvent sfx_alp_col_getMoney", paid);

        // Hearts roll only while the payload is hurt and the run travels: the player plays runs until one comes, then
        // touches it with the reticle.
        Func<bool> heart = () => Live<HazardControllerHeart>(h => h.transform.position.y < 6) != null;
        // At most five runs: each run first takes a hit (hearts need a hurt payload), then guards
        // until a heart shows or a battle starts with no heart on screen.
        for (int run = 1; !heart(); run++)
        {
            Assert.True(run <= 5, "no heart came");
            // Later runs leave the last one by giving up on the revive screen or by pausing, then
            // go home and play again.
            if (run > 1) game.Run(StateManager.StateUI == StateUI.Dead ? "tap GiveUpButton" : "tap PauseButton", "tap HomeButton", "wait 1.5", "tap PlayButton", "wait 1.5");
            Until(game, () => health.Current < 6, 10, "the ice missed");
            // No failure message, so running into a battle with no heart just ends this run's wait
            // and the loop tries another run.
            Until(game, () => heart() || StateManager.StateRun == StateRun.Battle && Live<HazardControllerHeart>() == null, 40, guard: true);
        }
        // The guard's touch is released first so the next touch starts a fresh reticle on the
        // heart.
        string healed = game.Run("release", "wait 0.05", Touch(Live<HazardControllerHeart>().transform.position), "wait 0.1", "release");
        Assert.Equal(6, health.Current);
        Assert.Contains("PostEvent sfx_alp_col_getHealth", healed);
    }

    [Fact]
    public void TutorialHints_StopTimeUntilAHeldTouchAndAreShownOnce()
    {
        // A fresh save, so the first-run reticle hint is shown; game is reassigned by Restart and
        // disposed in finally.
        var game = new Session();
        try
        {
            string hint = game.Run("wait 3", "tap DeclineButton", "tap PlayButton", "wait 3", "show");
            Assert.Contains("InfoText: Touch and hold to grow the reticle", hint);
            // The hint stops time: the scale is 0 and a further second of waiting leaves the
            // meters unchanged.
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(Meters(hint), Meters(game.Run("wait 1", "show")));

            // A short touch doesn't dismiss it; a held one fills the ring and does.
            Assert.Contains("InfoText: Touch", game.Run("touch 540 900", "wait 0.2", "release", "wait 0.2", "show"));
            Assert.Contains("InfoHoldBar: HoldRing", game.Run("touch 540 900", "wait 0.3", "show"));
            // Held 0.6 s in all, the ring fills and the hint goes; after release the time scale is
            // back to 1.
            string gone = game.Run("wait 0.3", "show", "release", "wait 1");
            // Multiline match for an InfoText line left empty, allowing a carriage return before
            // the line end.
            Assert.Matches("(?m)^InfoText: \r?$", gone);
            Assert.Equal(1, Time.timeScale);
            // The flag is saved, so after Restart the hint is not shown again.
            Assert.Contains("tutorial_tutorial_reticle=True", SaveFile(game));

            game = game.Restart();
            Assert.DoesNotContain("Touch and hold to grow", game.Run("wait 3", "tap PlayButton", "wait 3", "show"));
        }
        finally { game.Dispose(); }

        // A hint left by going home from the pause screen doesn't stay on the title.
        using var left = new Session();
        // Going home from the pause screen while the hint is still up must clear its text on the
        // title.
        left.Run("wait 3", "tap DeclineButton", "tap PlayButton", "wait 3", "tap PauseButton", "tap HomeButton");
        Assert.Matches("(?m)^InfoText: \r?$", left.Run("wait 1.5", "show"));
    }

    [Fact]
    public void Boss_ComesAt100mActsShootsAndMeltsThenTravelGoesOnHarder()
    {
        // Six hearts let the payload outlast the guarded wait for the boss and the battle.
        using var game = new Session(RuleSupport.Veteran("upgrade_health up=3"));
        game.Run("wait 2", "tap PlayButton", "wait 1.5");
        Transform cloud = Live<MeshRenderer>(r => r.name == "CloudLeft").transform;
        // The only scrollbar found in the scene, read here as the run's boss progress.
        Scrollbar progress = Session.Find<Scrollbar>();
        string battle = Until(game, () => StateManager.StateRun == StateRun.Battle, 30, "no boss came", guard: true) + game.Run("wait 1.5", "show");
        Assert.Contains("PostEvent sfx_bos_vo_stormIn", battle);
        Assert.Equal(0, cloud.localPosition.x);
        // The boss sits at (0, 6) and the meters read ???m during the battle.
        Shows(battle, "NemesisBody at 0,6", "MetersText: ???m");
        Assert.Equal(1, progress.value, 2);

        // It shoots (the shot leaves an icicle) and acts (a maneuver).
        string acts = Until(game, () => Live<HazardController>(h => h.name.StartsWith("Icicle")) != null, 8, "no shot", guard: true) + game.Run(Guarding(6));
        Shows(acts, "PostEvent sfx_bos_abi_castBlizzard", "PostEvent sfx_bos_abi_sway");

        // The melter on the reticle burns it; its health bar shows while it burns.
        string burning = game.Run("touch 540 1536", "wait 1", "show");
        Assert.Contains("HealthBarInside: HealthBarInside", burning);
        // After one second of burning, the boss's health is partway down, between 10 % and 90 %.
        Assert.InRange(Singleton<BattleManager>.Instance.HealthPercentage(), 0.1f, 0.9f);
        string defeat = Until(game, () => StateManager.StateRun == StateRun.Travel, 8, "the boss wasn't defeated") + game.Run("release", "wait 3", "show");
        Assert.Contains("PlayGames: IncrementAchievement YOUR_KILLS_ACHIEVEMENT_ID_1 1", defeat);
        // Both the in-memory defeat count and the saved kills stat are 1 after the first boss.
        Assert.Equal((1, 1), (Singleton<BattleManager>.Instance.nemesisDefeatCount, Save.GetData("stats_auster_kills", 0)));
        // After the first boss the difficulty is Normal, and new clusters spawn at it.
        Assert.Equal(Difficulty.Normal, Singleton<ProgressionManager>.Instance.Difficulty);
        Assert.Contains("ClustersSpawned:Normal:", defeat);
        Assert.DoesNotContain("NemesisBody", defeat);
        // Meters read a number again, between 100 and 120.
        Assert.InRange(Meters(defeat), 100, 120);
        // The clouds move back out to |x| = 1 and the progress restarts near 0.
        Assert.Equal(1, Math.Abs(cloud.localPosition.x));
        Assert.InRange(progress.value, 0f, 0.2f);
    }

    [Fact]
    public void Pause_FreezesTheRunUntilResumeHelpReturnsAndHomeEndsIt()
    {
        using var game = new Session(RuleSupport.Veteran());
        string paused = game.Run("wait 2", "tap PlayButton", "wait 3", "tap PauseButton", "wait 0.5", "show");
        Shows(paused, "run Travel, ui Pause", "HeaderText: Paused", "PostEvent ww_pause");
        Assert.Equal(0, Time.timeScale);
        // Paused play sets the time scale to 0, so two seconds leave the meters unchanged.
        Assert.Equal(Meters(paused), Meters(game.Run("wait 2", "show")));

        string resumed = game.Run("tap ResumeButton", "wait 1", "show");
        Assert.Contains("ui Run", resumed);
        Assert.True(Meters(resumed) > Meters(paused));

        // Help from the pause screen opens the four tutorial pages; four Next presses return to
        // Pause instead of the title.
        Assert.Contains("ui Tutorial", game.Run("tap PauseButton", "tap HelpButton", "wait 0.5", "show"));
        Assert.Contains("ui Pause", game.Run("tap TutorialNextButton", "tap TutorialNextButton", "tap TutorialNextButton", "tap TutorialNextButton", "wait 0.5", "show"));
        string home = game.Run("tap HomeButton", "wait 1.5", "show");
        Assert.Contains("run None, ui Title", home);
        Assert.DoesNotContain("Payload at", home);
        // Going home removes the payload and every spawned clone from the scene.
        Assert.DoesNotContain("(Clone) at", home);
    }

    [Fact]
    public void Death_OffersARevivePastTheMarkGiveUpScoresAndAnAdRevivesOnce()
    {
        using var game = new Session(RuleSupport.Veteran());
        // The player guards the payload until the boss comes at 100 m, then lets it die.
        Func<string> dieAtTheBoss = () => game.Run("tap PlayButton", "wait 1.5") + Until(game, () => StateManager.StateRun == StateRun.Battle, 30, "no boss came", guard: true)
            + Until(game, () => StateManager.StateUI != StateUI.Run, 60, "the payload didn't die") + game.Run("wait 1.5", "show");
        string dead = game.Run("wait 2") + dieAtTheBoss();
        Shows(dead, "ui Dead", "HeaderText: Revive?", "ReviveButton");
        // The run counts as played on death, before the player chooses.
        Assert.Equal(1, Save.GetData("stats_games_played", 0));

        string high = game.Run("tap GiveUpButton", "wait 1.5", "show");
        // Giving up scores the 100 m death as the new high score and reports the distance
        // achievement and the leaderboard score.
        Shows(high, "run None, ui Title, title High", "FocusText: New high score!", "HighestMeterText: 100m",
            "PlayGames: ReportProgress YOUR_DISTANCE_ACHIEVEMENT_ID_1 100",
            "PlayGames: ReportScore 100 YOUR_HIGH_SCORE_LEADERBOARD_ID");

        // Past half the high score the revive is offered again; the ad revives the payload, and only once a run.
        Assert.Contains("ui Dead", dieAtTheBoss());
        string revived = game.Run("tap ReviveButton", "wait 0.1", "show");
        Shows(revived, "Heyzap: hide", "ui Run");
        // The revive restores three full hearts and puts the payload back at its start point.
        Assert.Equal(3, Count(revived, "HeartIcon(Clone): HeartFull"));
        Assert.Contains("Payload at 0,-6", game.Run("wait 1", "show"));
        // After the one revive of this run, the next death goes straight to Game over.
        string over = Until(game, () => StateManager.StateUI != StateUI.Run, 60, "the payload didn't die") + game.Run("wait 1.5", "show");
        Shows(over, "run None, ui Title, title Over", "FocusText: Game over");
    }

    [Fact]
    public void Shop_BadgeBrowseBuyWithGemsNubsAndTheUpgradeApplies()
    {
        // 60 gems: enough for one 50-gem upgrade and not for the next tier.
        using var game = new Session(RuleSupport.Veteran("stats_currency=60"));
        string title = game.Run("wait 2", "show");
        // All three upgrades unseen mark the shop button as new.
        Shows(title, "ShopButton: ShopNew", "ShopBulbText: 3 NEW!");

        string shop = game.Run("tap ShopButton", "wait 1", "show");
        Shows(shop, "UpgradeName: Health Up", "UpgradeCostText: 50");
        Assert.Equal(3, Count(shop, "Nub(Clone): NubEmpty"));

        string bought = game.Run("tap UpgradeButton", "wait 1", "show");
        // 60 − 50 leaves 10 gems; the next tier costs 150, and one nub fills.
        Shows(bought, "GemsText: 10", "UpgradeCostText: 150");
        Assert.Equal(1, Count(bought, "Nub(Clone): NubFull"));
        Assert.Contains("PostEvent sfx_ui_mnu_shopPurchase", bought);
        // The purchase is saved as upgrade stage 1.
        Assert.Equal(1, Save.GetData("upgrade_health up", 0));

        // Too dear: the button does nothing. Browsing wraps around.
        string dear = game.Run("tap ShopNextButton", "tap UpgradeButton", "wait 1", "show");
        // Head Start costs more than 10 gems, so the tap changes nothing and the gems stay 10.
        Shows(dear, "UpgradeName: Head Start", "GemsText: 10");
        // Two Back presses from Head Start pass Health Up and wrap round to the last upgrade.
        Assert.Contains("UpgradeName: Bomb Chance Down", game.Run("tap ShopBackButton", "tap ShopBackButton", "wait 1", "show"));

        string back = game.Run("tap ShopExitButton", "wait 1", "show");
        // Exact line match: the button no longer shows as new after the shop was visited.
        Assert.Matches("(?m)^ShopButton: Shop\r?$", back);
        Assert.DoesNotContain("ShopBulb", back);
        // Health Up stage 1 adds a fourth heart to the three a run starts with.
        Assert.Equal(4, Count(game.Run("tap PlayButton", "wait 2", "show"), "HeartIcon(Clone): HeartFull"));
    }

    [Fact]
    public void Settings_TogglesVersionDeleteByCountdownAndPopupsAndBugReport()
    {
        using var game = new Session(RuleSupport.Veteran("stats_currency=70"));
        string settings = game.Run("wait 2", "tap SettingsButton", "wait 1", "tap MusicButton", "tap EffectsButton", "tap VibrateButton", "tap ScreenshakeButton", "show");
        Assert.Contains("VersionText: v1.0", settings);
        // Every toggled option shows its off tip.
        foreach (string tip in new[] { "Music off", "Effects off", "Vibration off", "Screen shake off" }) Assert.Contains("Tip: " + tip, settings);
        Shows(settings, "SetRTPCValue Ww_rtpc_mxSlide 0", "SetRTPCValue Ww_rtpc_sfxSlide 0");
        // GetData's default true stands for an option never saved, so false means vibration was
        // turned off and saved.
        Assert.False(Save.GetData("options_vibrate", true));

        // Without screen shake a hit shakes nothing.
        string hit = game.Run("tap SettingsExitButton", "wait 1", "tap PlayButton", "wait 1.5")
            + Until(game, () => Singleton<PayloadController>.Instance.Health.Current < 3, 10, "the ice missed");
        Assert.DoesNotContain("CameraShaker", hit);

        // Deleting by the two popups wipes the save (the consent answer stays) and restores the sound.
        game.Run("tap PauseButton", "tap HomeButton", "wait 1.5", "tap SettingsButton", "wait 1");
        Assert.Contains("PopupHeader: Delete Save", game.Run("tap DeleteSaveButton", "wait 1", "show"));
        Assert.Contains("PopupHeader: Are You Sure?", game.Run("tap AcceptButton", "wait 1", "show"));
        string wiped = game.Run("tap AcceptButton", "wait 2", "show");
        // The wipe zeroes the gems and restores the music level to 100.
        Shows(wiped, "ui Title", "GemsText: 0", "SetRTPCValue Ww_rtpc_mxSlide 100");
        // Screen shake reads as the default true again after the wipe.
        Assert.True(Save.GetData("options_screenshake", true));
        // The consent answer survives the wipe, so the prompt is not asked again.
        Assert.True(Save.GetData("options_gdpr_asked", false));

        // Deleting by the countdown button: the third press wipes.
        string counting = game.Run("tap SettingsButton", "wait 1", "tap ScreenshakeButton", "tap DeleteButton", "tap DeleteButton", "show");
        Assert.Contains("DeleteCounter: 1", counting);
        Assert.False(Save.GetData("options_screenshake", true));
        // The third press wipes and returns to the title.
        Assert.Contains("ui Title", game.Run("tap DeleteButton", "wait 2", "show"));
        Assert.True(Save.GetData("options_screenshake", true));

        string report = game.Run("tap SettingsButton", "wait 1", "tap BugReportButton", "wait 1", "show", "tap AcceptButton");
        // Accepting the bug report popup opens the report page.
        Shows(report, "PopupHeader: Bug Report", "OpenURL: https://feedback.example/bug-report");
    }

    [Fact]
    public void Credits_FormattedTextScrollsAndItsEndGivesTheAchievementOnce()
    {
        using var game = new Session(RuleSupport.Veteran());
        string credits = game.Run("wait 2", "tap CreditsButton", "wait 1", "show");
        // Heading lines come out bold, and an empty line shows as nothing between two separators.
        Assert.Contains("CreditsText: <b>Credits</b> /  / <b>Design</b> / The design team", credits);
        RectTransform content = Live<RectTransform>(r => r.name == "CreditsContent");
        float y = content.anchoredPosition.y;
        string scrolling = game.Run("wait 2");
        // Two seconds at a tenth of the 1920-pixel height per second move the content 384 units,
        // compared to whole units.
        Assert.Equal(y + 2 * 0.1f * 1920, content.anchoredPosition.y, 0);
        Assert.DoesNotContain("CREDITS_ACHIEVEMENT", scrolling);

        string end = game.Run("wait 10");
        // Ten more seconds reach the end, and the achievement is reported exactly once.
        Assert.Equal(1, Count(end, "PlayGames: ReportProgress YOUR_CREDITS_ACHIEVEMENT_ID 100"));
        game.Run("tap CreditsExitButton", "wait 1", "tap CreditsButton", "wait 0.1");
        // Reopening the credits starts the content back near the top.
        Assert.True(content.anchoredPosition.y < 100, "the credits didn't start over");
    }

    [Fact]
    public void TutorialPages_NextAndBackPageThroughThenTitle()
    {
        using var game = new Session(RuleSupport.Veteran());
        // Back on the first page stays on the first page.
        string first = game.Run("wait 2", "tap HowToPlayButton", "wait 1", "tap TutorialBackButton", "show");
        Shows(first, "ui Tutorial", "HeaderText: How to Play", "TutorialText: Touch and hold anywhere to place the reticle.",
            "TutorialImage: TutorialPage1");

        string second = game.Run("tap TutorialNextButton", "show");
        Shows(second, "TutorialText: Push the falling ice away", "TutorialImage: TutorialPage2");
        Assert.Contains("TutorialImage: TutorialPage1", game.Run("tap TutorialBackButton", "show"));
        // Three Next presses from page 1 reach page 4.
        Assert.Contains("TutorialImage: TutorialPage4", game.Run("tap TutorialNextButton", "tap TutorialNextButton", "tap TutorialNextButton", "show"));
        // Next on the last page returns to the title.
        Assert.Contains("ui Title", game.Run("tap TutorialNextButton", "wait 1", "show"));
    }

    [Fact]
    public void Social_SignsInAndShowsLeaderboardsAndAchievements()
    {
        // The reports themselves come with their jobs: distance on death (Death), kills (Boss), credits (Credits).
        using var game = new Session(RuleSupport.Veteran());
        // Sign-in happens within two seconds of launch, without any tap.
        Assert.Contains("PlayGames: signed in", game.Run("wait 2"));
        Assert.Contains("PlayGames: ShowLeaderboardUI", game.Run("tap LeaderboardsButton"));
        Assert.Contains("PlayGames: ShowAchievementsUI", game.Run("tap AchievementsButton"));
    }

    [Fact]
    public void DevelopmentCheats_WorkOnlyInADevelopmentBuild()
    {
        // A development build, where the cheat keys are read.
        using (var game = new Session(RuleSupport.Veteran(), development: true))
        {
            string title = game.Run("wait 2", "key M", "key S", "key D", "wait 0.1", "show");
            // After the three keys the cheat list is shown and the gems read 10; BackQuote hides
            // the list.
            Shows(title, "CheatsText: Available cheats: / [BackQuote] ToggleCheatsList / [Q] Jump100", "GemsText: 10");
            Assert.DoesNotContain("CheatsText", game.Run("key BackQuote", "wait 0.1", "show"));

            string run = game.Run("tap PlayButton", "wait 2", "show");
            // The cheats taken on the title carry into the run: four hearts and a start at 100–110
            // m.
            Assert.Equal(4, Count(run, "HeartIcon(Clone): HeartFull"));
            Assert.InRange(Meters(run), 100, 110);
            game.Run("key E", "wait 0.1");
            Assert.Equal(Difficulty.Hard, Singleton<ProgressionManager>.Instance.Difficulty);
            game.Run("key W", "key Q", "wait 0.1");
            Assert.Equal(StateRun.Battle, StateManager.StateRun);
            // Q jumps straight to the battle, and the payload's health reads int.MaxValue.
            Assert.Equal(int.MaxValue, Singleton<PayloadController>.Instance.Health.Current);
        }
        using (var game = new Session(RuleSupport.Veteran()))
        {
            // The same keys in a normal build show no list and change neither gems nor upgrades.
            string title = game.Run("wait 2", "key M", "key S", "wait 0.1", "show");
            Assert.DoesNotContain("CheatsText", title);
            Assert.Contains("GemsText: 0", title);
            Assert.Equal(0, Singleton<UpgradeManager>.Instance.GetUpgradeStage("health up"));
        }
    }

    [Fact]
    public void Save_CurrencyHighScoreOptionsAndUpgradesPersistAcrossARestart()
    {
        // 60 gems buy one upgrade; game is reassigned by Restart and disposed in finally.
        var game = new Session(RuleSupport.Veteran("stats_currency=60"));
        try
        {
            // Two Back presses from the first upgrade reach Gem Chance Up, checked after the
            // restart, which is bought for 50.
            game.Run("wait 2", "tap ShopButton", "wait 1", "tap ShopBackButton", "tap ShopBackButton", "tap UpgradeButton", "tap ShopExitButton", "wait 1",
                "tap SettingsButton", "wait 1", "tap MusicButton", "tap ScreenshakeButton", "tap SettingsExitButton", "wait 1", "tap PlayButton", "wait 1.5");
            Until(game, () => StateManager.StateUI != StateUI.Run, 60, "the payload didn't die");
            // Gives up only when the revive screen is showing; otherwise the run already ended on
            // the title.
            string over = game.Run(StateManager.StateUI == StateUI.Dead ? "tap GiveUpButton" : "", "wait 1.5", "show");
            string high = Regex.Match(over, @"HighestMeterText: \d+m").Value, gems = Regex.Match(over, @"GemsText: \d+").Value;
            Assert.NotEqual("HighestMeterText: 0m", high);
            // 10 gems are left after the purchase, or more if the run collected some.
            Assert.StartsWith("GemsText: 1", gems);    // 10, or more with gems met on the way

            game = game.Restart();
            string title = game.Run("wait 2", "show");
            // The high score and gems seen before the restart are shown unchanged after it.
            Assert.Contains(high, title);
            Assert.Contains(gems, title);
            Assert.Equal(1, Singleton<UpgradeManager>.Instance.GetUpgradeStage("gem chance up"));
            string settings = game.Run("tap SettingsButton", "wait 1", "show");
            Shows(settings, "MusicTip: Music off", "ScreenshakeTip: Screen shake off");
        }
        finally { game.Dispose(); }
    }

    [Fact]
    public void PublicCalls_AdRewardPopupsCreditsPauseAndOneTapToggles()
    {
        using var game = new Session(RuleSupport.Veteran("upgrade_gem multiplier=1"));
        game.Run("wait 2");
        // Twenty draws, each checked to be even and within 10..20, and not all equal.
        int[] rewards = Enumerable.Range(0, 20).Select(_ => Singleton<BankManager>.Instance.GetAdReward()).ToArray();
        Assert.All(rewards, r => Assert.True(r % 2 == 0 && r >= 10 && r <= 20, "reward " + r));
        Assert.True(rewards.Distinct().Count() > 1);

        var itemGet = Session.Find<ItemGetPopupController>();
        // Refresh is called directly with the sprite taken from the gem display's icon.
        itemGet.Refresh(7, Session.Find<GemDisplayController>().transform.Find("GemIcon").GetComponent<Image>().sprite);
        Assert.Equal("7", itemGet.transform.Find("ItemGetAmount").GetComponent<Text>().text);
        Assert.Equal("Gem", itemGet.transform.Find("ItemGetImage").GetComponent<Image>().sprite.name);

        game.Run("tap SettingsButton", "wait 1", "tap PrivacyButton", "wait 1");
        var privacy = Session.Find<InfoPopupController>();
        // The content is scrolled first, so the check at the end shows Refresh returns it to the
        // top.
        privacy.Content.anchoredPosition = new Vector2(0, 300);
        // Both "==Head==" and "=Sub=" come out bold, and a plain line stays as it is.
        privacy.Refresh(new TextAsset("==Head==\n=Sub=\nline"));
        Assert.Contains("PrivacyText(Clone): <b>Head</b> / <b>Sub</b> / line", game.Run("show"));
        Assert.Equal(0, privacy.Content.anchoredPosition.y);

        // The old one-tap toggles flip the option, save it at once and change the icon.
        game.Run("tap DeclineButton", "wait 1");
        // Called directly, not by a tap; each call flips the option, saves it and swaps the icon.
        Session.Find<ShakeButtonController>().Toggle();
        Session.Find<VibrateButtonController>().Toggle();
        string toggled = game.Run("show");
        Shows(toggled, "ScreenshakeIcon: ScreenshakeOff", "VibrateIcon: VibrateOff");
        Assert.Contains("options_screenshake=False", SaveFile(game));
        Assert.Contains("options_vibrate=False", SaveFile(game));

        game.Run("tap SettingsExitButton", "wait 1", "tap CreditsButton", "wait 1");
        var credits = Session.Find<CreditsManager>();
        RectTransform content = Live<RectTransform>(r => r.name == "CreditsContent");
        // Pausing holds the content still through a second of play, and unpausing lets it move on.
        credits.PauseScrolling(true);
        float y = content.anchoredPosition.y;
        game.Run("wait 1");
        Assert.Equal(y, content.anchoredPosition.y);
        credits.PauseScrolling(false);
        game.Run("wait 1");
        Assert.True(content.anchoredPosition.y > y);
    }
}
