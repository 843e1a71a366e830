/*
 * Runs xUnit checks of a game's rules by driving a Session built on a fresh temporary save folder,
 * either left at the title or tapped into a run. Tests then call the game's singletons directly
 * and advance time with frames or script commands such as tap and wait. They read back the sound
 * posts, actions and states recorded on AkSoundEngine, the reports on PlayGamesPlatform, and the
 * save file on disk. RuleSupport holds the shared setup. Several tests use reflection to reach
 * lists and flags the game keeps private. Each test disposes its Session with using, and its
 * expected numbers pin one concrete rule of the game's tuning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>What the rule tests share: a game at its title or in a run, frames, counts of posted sounds.</summary>
static class RuleSupport
{
    /// <summary>A save folder holding these key=value lines.</summary>
    public static string Save(params string[] lines)
    {
        // A new GUID per call gives every test its own folder, so one test's save writes cannot
        // leak into another test's reads.
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The file is always named save.txt, and tests later read Path.Combine(game.DataPath,
        // "save.txt") to check what the game wrote back.
        File.WriteAllLines(Path.Combine(dir, "save.txt"), lines);
        return dir;
    }

    // Consent already asked and every hint already seen, so nothing stops the time of a run (later lines win).
    static readonly string[] seen = { "options_gdpr_asked=True", "tutorial_tutorial_reticle=True", "tutorial_tutorial_hazard=True",
        "tutorial_tutorial_heart=True", "tutorial_tutorial_currency=True", "tutorial_tutorial_bomb=True" };

    /// <summary>The save folder of a returning player, plus these lines.</summary>
    public static string Veteran(params string[] lines) => Save(seen.Concat(lines).ToArray());

    /// <summary>
    /// Starts a game on a returning player's save, then runs the wait 3 script command before
    /// handing it back. Extra lines come after the seen flags, so a test can unset one, for example
    /// with tutorial_tutorial_bomb=False.
    /// </summary>
    public static Session AtTitle(params string[] save)
    {
        var game = new Session(Veteran(save));
        game.Run("wait 3");
        return game;
    }

    /// <summary>
    /// Builds on AtTitle, taps the play button and waits 1.5 s. The assertion fails the calling
    /// test at once if the game did not reach the run state, so no run check ever starts from the
    /// title.
    /// </summary>
    public static Session InRun(params string[] save)
    {
        Session game = AtTitle(save);
        game.Run("tap PlayButton", "wait 1.5");
        Assert.Equal(StateUI.Run, StateManager.StateUI);
        return game;
    }

    /// <summary>
    /// Steps the engine one frame at a time, for checks that need an exact frame count rather than
    /// a wait in seconds, such as Frames(8) then Frames(2) to cross the sound throttle window.
    /// </summary>
    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    /// <summary>
    /// Counts the entries in the recorded post list that equal the name. Tests often take a count
    /// first and compare the difference later, because the title may already have posted the same
    /// event.
    /// </summary>
    public static int Posted(string name) => AkSoundEngine.Posted.Count(p => p == name);

    /// <summary>
    /// Reads an instance field by name, public or not. A wrong name makes GetField return null, so
    /// the call throws a NullReferenceException, and a wrong T throws an InvalidCastException.
    /// </summary>
    public static T Field<T>(object obj, string name) =>
        (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);

    public static ReadWriteSaveManager SaveData => Singleton<ReadWriteSaveManager>.Instance;
    public static ProgressionManager Progression => Singleton<ProgressionManager>.Instance;
    /// <summary>
    /// Health is reached through the payload controller singleton, so it reflects whatever payload
    /// the current run holds.
    /// </summary>
    public static Health Health => Singleton<PayloadController>.Instance.Health;
}

/// <summary>
/// Checks AudioManager's posting rules: a per-event throttle measured in real time, escalating
/// tiers for repeated hazard hits, and the layered pause, master pause and stop behaviour, all read
/// back from the recorded actions.
/// </summary>
public class AudioRuleTests
{
    [Fact]
    public void Throttle_PostsAnEventOncePerWindowOfRealTime_ButtonSoundsAlways()
    {
        using Session game = RuleSupport.AtTitle();
        // Two posts in the same frame: the throttle lets the first through and drops the second,
        // so the count stays at 1.
        AudioManager.PlaySound(AudioManager.Alpy_Hit);
        AudioManager.PlaySound(AudioManager.Alpy_Hit);
        Assert.Equal(1, RuleSupport.Posted(AudioManager.Alpy_Hit));

        // The window is real time: it passes while the game time stands still.
        Singleton<TimeScaleManager>.Instance.ScaleTime(0, 0);
        // Eight frames are still inside the window even though the time scale is 0, so this post
        // is dropped. Two more frames then carry past the window.
        RuleSupport.Frames(8);
        AudioManager.PlaySound(AudioManager.Alpy_Hit);
        Assert.Equal(1, RuleSupport.Posted(AudioManager.Alpy_Hit));
        RuleSupport.Frames(2);
        // Past the window, only the first of these two posts gets through, which brings the count
        // to 2.
        AudioManager.PlaySound(AudioManager.Alpy_Hit);
        AudioManager.PlaySound(AudioManager.Alpy_Hit);
        Assert.Equal(2, RuleSupport.Posted(AudioManager.Alpy_Hit));

        // Presses are counted as a baseline first. All three presses then count, so this event is
        // never throttled.
        int presses = RuleSupport.Posted(AudioManager.UI_ButtonPress);
        for (int i = 0; i < 3; i++) AudioManager.PlaySound(AudioManager.UI_ButtonPress);
        // The shop slide is exempt from the throttle too: both of its posts count.
        AudioManager.PlaySound(AudioManager.UI_Shop_Slide);
        AudioManager.PlaySound(AudioManager.UI_Shop_Slide);
        Assert.Equal(presses + 3, RuleSupport.Posted(AudioManager.UI_ButtonPress));
        Assert.Equal(2, RuleSupport.Posted(AudioManager.UI_Shop_Slide));
    }

    [Fact]
    public void ClusterHits_EscalateWithinABurst_AndStartOverAfterTheTimeout()
    {
        using Session game = RuleSupport.AtTitle();
        // A hazard posts on itself; the holder needs a behaviour to run the fade-out on.
        GameObject holder = Singleton<SpawnerManager>.Instance.gameObject;
        // PlaySound is always called with the small tier. The medium and large counts rise only
        // because the manager swaps in a bigger tier as a burst grows.
        const string small = AudioManager.Obs_Hazard_Hit_Hazard, medium = AudioManager.Obs_Hazard_Hit_Hazard_2, large = AudioManager.Obs_Hazard_Hit_Hazard_3;
        void Hits(int n) { for (int i = 0; i < n; i++) AudioManager.PlaySound(small, holder); }
        // One hit followed by 30 quiet frames lets that burst time out, so the next hits start a
        // fresh burst from a known baseline.
        Hits(1);
        RuleSupport.Frames(30);
        int smalls = RuleSupport.Posted(small);

        // Hits one to four of the new burst: only the first posts the small sound, and the rest
        // are absorbed.
        Hits(4);
        Assert.Equal(smalls + 1, RuleSupport.Posted(small));
        Assert.Equal(0, RuleSupport.Posted(medium));
        // The fifth hit of the burst posts the medium tier once.
        Hits(1);
        Assert.Equal(1, RuleSupport.Posted(medium));
        // Hits six to thirty-one post nothing new, and hit thirty-two posts the large tier.
        Hits(26);
        Assert.Equal(0, RuleSupport.Posted(large));
        Hits(1);
        Assert.Equal(1, RuleSupport.Posted(large));
        // Ten more hits at the top tier repost nothing, so each tier has sounded exactly once in
        // this burst.
        Hits(10);
        Assert.Equal((smalls + 1, 1, 1), (RuleSupport.Posted(small), RuleSupport.Posted(medium), RuleSupport.Posted(large)));

        // A hit within 0.3 s keeps the burst going; the big sound fades once the hits stop.
        RuleSupport.Frames(12);
        // Twelve frames are still within the burst timeout, so this hit extends the burst. It
        // posts no new small sound, and the large sound has not been stopped.
        Hits(1);
        Assert.Equal(smalls + 1, RuleSupport.Posted(small));
        Assert.DoesNotContain("Stop " + large, AkSoundEngine.Actions);
        // Twenty-four silent frames outlast the timeout, so the large sound receives its Stop
        // action and the burst ends.
        RuleSupport.Frames(24);
        Assert.Contains("Stop " + large, AkSoundEngine.Actions);
        // A new burst restarts from the bottom tier: its first hit posts small again and its fifth
        // hit posts medium a second time.
        Hits(5);
        Assert.Equal((smalls + 2, 2), (RuleSupport.Posted(small), RuleSupport.Posted(medium)));

        // Hits posted on the shared holder (no holder given) escalate and fade the same way.
        RuleSupport.Frames(24);
        // Forty holderless hits climb to the large tier again at hit thirty-two. The quiet frames
        // that follow give a second Stop, leaving two large posts and two stops.
        for (int i = 0; i < 40; i++) AudioManager.PlaySound(small);
        RuleSupport.Frames(24);
        Assert.Equal((2, 2), (RuleSupport.Posted(large), AkSoundEngine.Actions.Count(a => a == "Stop " + large)));
    }

    [Fact]
    public void MasterPause_BlocksEveryPostUntilMasterResume_PauseReachesOnlyPausable_StopTakesOneAtATime()
    {
        using Session game = RuleSupport.AtTitle();
        GameObject holder = Singleton<SpawnerManager>.Instance.gameObject;
        // One sound posted as not pausable and one as pausable. The third argument decides which
        // of them PauseSound may reach.
        AudioManager.PlaySound(AudioManager.Alpy_Hit, holder, false);
        AudioManager.PlaySound(AudioManager.Auster_Sway, holder, true);
        // Skips everything recorded before this point and keeps only actions naming these two
        // events, so other game sounds cannot disturb the compared lists.
        int start = AkSoundEngine.Actions.Count;
        List<string> Actions() => AkSoundEngine.Actions.Skip(start).Where(a => a.EndsWith(AudioManager.Alpy_Hit) || a.EndsWith(AudioManager.Auster_Sway)).ToList();

        // A plain pause touches only the sound posted as pausable, and a plain resume brings that
        // one back.
        AudioManager.PauseSound();
        Assert.Equal(new[] { "Pause " + AudioManager.Auster_Sway }, Actions());
        AudioManager.ResumeSound();
        Assert.Equal("Resume " + AudioManager.Auster_Sway, Actions().Last());

        start = AkSoundEngine.Actions.Count;
        // Master pause reaches both sounds, in the order they were posted.
        AudioManager.MasterPauseSound();
        Assert.Equal(new[] { "Pause " + AudioManager.Alpy_Hit, "Pause " + AudioManager.Auster_Sway }, Actions());
        int posted = AkSoundEngine.Posted.Count;
        // Both a gameplay sound and a button press are refused while master paused, unlike the
        // throttle, where button presses always pass.
        AudioManager.PlaySound(AudioManager.Alpy_Scared);
        AudioManager.PlaySound(AudioManager.UI_ButtonPress);
        // A gameplay resume (the pause button's) neither resumes nor lifts the master pause.
        AudioManager.ResumeSound();
        AudioManager.PlaySound(AudioManager.Alpy_Scared);
        // No post got through, and the list still holds just the two master pauses, with no resume
        // added.
        Assert.Equal(posted, AkSoundEngine.Posted.Count);
        Assert.Equal(2, Actions().Count);

        // Master resume brings both sounds back in the same order, after the two pauses. Posting
        // works again, and this Alpy_Scared is the first one counted.
        AudioManager.MasterResumeSound();
        Assert.Equal(new[] { "Resume " + AudioManager.Alpy_Hit, "Resume " + AudioManager.Auster_Sway }, Actions().Skip(2));
        AudioManager.PlaySound(AudioManager.Alpy_Scared);
        Assert.Equal(1, RuleSupport.Posted(AudioManager.Alpy_Scared));

        // Two playing copies: each StopSound stops one; with none left it does nothing.
        RuleSupport.Frames(10);
        AudioManager.PlaySound(AudioManager.Auster_Sway, holder, true);
        start = AkSoundEngine.Actions.Count;
        // Three stops against two playing copies yield exactly two Stop actions, because the third
        // finds nothing left to stop.
        for (int i = 0; i < 3; i++) AudioManager.StopSound(AudioManager.Auster_Sway);
        Assert.Equal(new[] { "Stop " + AudioManager.Auster_Sway, "Stop " + AudioManager.Auster_Sway }, Actions());
    }
}

/// <summary>
/// Checks the bank's limits and saving, the health limits under upgrades and revive, and what
/// happens when the spawner's heart or bomb reaches the payload.
/// </summary>
public class BankAndHealthRuleTests
{
    [Fact]
    public void Bank_WithdrawRefusesMoreThanHeld_DepositSavesAtOnce_AdRewardInRange()
    {
        using Session game = RuleSupport.AtTitle();
        BankManager bank = Singleton<BankManager>.Instance;
        // The balance is read from the save data key, so every check also proves that the bank
        // wrote through to the save.
        int Balance() => RuleSupport.SaveData.GetData("stats_currency", 0);
        bank.Deposit(30);
        // Withdrawing 31 from a balance of 30 fails and leaves it at 30. Withdrawing exactly 30
        // succeeds and leaves 0.
        Assert.False(bank.Withdraw(31));
        Assert.Equal(30, Balance());
        Assert.True(bank.Withdraw(30));
        Assert.Equal(0, Balance());
        bank.Deposit(12);
        // The file on disk already holds the 12 without any explicit write call.
        Assert.Contains("stats_currency=12", File.ReadAllLines(Path.Combine(game.DataPath, "save.txt")));

        // Three hundred draws are enough to reach both ends of the ad reward range, 5 and 10
        // inclusive, and to show nothing falls outside it.
        int[] rewards = Enumerable.Range(0, 300).Select(_ => bank.GetAdReward()).ToArray();
        Assert.Equal((5, 10), (rewards.Min(), rewards.Max()));
    }

    [Fact]
    public void Health_HurtKillsAtZeroOrBelow_HealCapsAtTheUpgradedMaximum_ReviveRefills()
    {
        using Session game = RuleSupport.InRun();
        // A new run starts at 3. Healing at full stays at 3, Hurt(1) gives 2 and alive, and
        // Heal(5) caps back at 3.
        Health health = RuleSupport.Health;
        Assert.Equal(3, health.Current);
        health.Heal(1);
        Assert.Equal(3, health.Current);
        health.Hurt(1);
        Assert.Equal((2, false), (health.Current, health.IsDead));
        health.Heal(5);
        Assert.Equal(3, health.Current);

        // One health up stage raises the cap to 4, matching the effect the shop test reads, so
        // Heal(5) now reaches 4.
        Singleton<UpgradeManager>.Instance.UpgradeUpgrade("health up");
        health.Heal(5);
        Assert.Equal(4, health.Current);
        // Hurt(3) leaves 1, and Heal with no amount brings it back up to 4.
        health.Hurt(3);
        health.Heal();
        Assert.Equal(4, health.Current);
        // After a tenth of a second the show output is split into lines, and exactly four of them
        // must read as full heart icons.
        string shown = game.Run("wait 0.1", "show");
        Assert.Equal(4, shown.Split('\n').Count(line => line.Trim() == "HeartIcon(Clone): HeartFull"));

        // Hurt equal to current health kills: current is 0, IsDead is true, and the UI leaves the
        // run state.
        health.Hurt(4);
        Assert.Equal((0, true), (health.Current, health.IsDead));
        Assert.NotEqual(StateUI.Run, StateManager.StateUI);
        // Revive refills to the upgraded 4. A later Hurt(9) overshoots, yet current is still
        // clamped at 0.
        health.Revive();
        Assert.Equal((4, false), (health.Current, health.IsDead));
        health.Hurt(9);
        Assert.Equal((0, true), (health.Current, health.IsDead));
    }

    [Fact]
    public void Payload_ABombThatReachesItEndsTheRun_AHeartHeals()
    {
        using Session game = RuleSupport.InRun("upgrade_health up=3");
        // The spawner's private list of specials. Index 0 is the heart and index 2 is the bomb, in
        // the same order the spawn tests use.
        var specials = RuleSupport.Field<List<SpawnerManager.SpawnInfo>>(Singleton<SpawnerManager>.Instance, "spawnInfos");
        // The spawner's own heart and bomb, put just above the payload as the spawner puts a special hazard.
        void Drop(SpawnerManager.SpawnInfo info)
        {
            GameObject prefab = RuleSupport.Field<GameObject>(info, "spawnPrefab");
            // The hazard is pooled at y = -4.5 under the spawner, and the 60 frames that follow
            // give it time to reach the payload before Drop returns.
            GameObject spawned = Singleton<PoolManager>.Instance.Instantiate(prefab, new Vector3(0, -4.5f, 0), Quaternion.identity, Singleton<SpawnerManager>.Instance.transform);
            HazardController hazard = spawned.GetComponent<HazardController>();
            hazard.Initialize(hazard.GetType().ToString(), true, false);
            RuleSupport.Frames(60);
        }
        Health health = RuleSupport.Health;
        // With health up at stage 3 in the save, the cap is 6. Hurt(2) gives 4, and the heart
        // brings it back to 6.
        health.Hurt(2);
        Drop(specials[0]);
        Assert.Equal(6, health.Current);

        // The bomb ends the run despite six hearts: current is 0, IsDead is true, and the UI
        // leaves the run state.
        Drop(specials[2]);
        Assert.Equal((0, true), (health.Current, health.IsDead));
        Assert.NotEqual(StateUI.Run, StateManager.StateUI);
    }
}

/// <summary>
/// Checks when battles begin and how defeats raise difficulty, the difficulty clamp, when revive
/// and a high score apply on death, and how rewarded ads affect sound.
/// </summary>
public class ProgressionRuleTests
{
    [Fact]
    public void Battle_ComesOneIntervalAfterWhereTheLastBegan_DistanceStandsStillInBattle_DifficultyRisesOnDefeat()
    {
        using Session game = RuleSupport.InRun();
        ProgressionManager progression = RuleSupport.Progression;
        // Still travelling at `before` meters, in battle at `at`.
        void BattleBetween(float before, float at)
        {
            // Meters are set directly, and one frame lets the progression update read the new
            // distance and switch the run state.
            progression.meters = before;
            RuleSupport.Frames(1);
            Assert.Equal(StateRun.Travel, StateManager.StateRun);
            progression.meters = at;
            RuleSupport.Frames(1);
            Assert.Equal(StateRun.Battle, StateManager.StateRun);
        }
        // The jump to 130.5 overshoots the first threshold. The next battle is still travel at
        // 229.9, so it is measured from where this battle began, not from the 100 threshold.
        BattleBetween(99.9f, 130.5f);
        float meters = progression.meters;
        // Thirty frames in battle leave meters exactly unchanged.
        RuleSupport.Frames(30);
        Assert.Equal(meters, progression.meters);

        // A defeat returns to travel, counts one nemesis defeat and sets difficulty to Normal.
        Singleton<BattleManager>.Instance.Defeat();
        Assert.Equal((StateRun.Travel, Difficulty.Normal, 1), (StateManager.StateRun, progression.Difficulty, Singleton<BattleManager>.Instance.nemesisDefeatCount));
        BattleBetween(229.9f, 230f);
        // The second defeat steps difficulty up to Hard.
        Singleton<BattleManager>.Instance.Defeat();
        Assert.Equal(Difficulty.Hard, progression.Difficulty);

        // A new run with a head start begins at it, and its first battle is one interval further.
        Singleton<UpgradeManager>.Instance.UpgradeUpgrade("head start");
        Singleton<RestartManager>.Instance.ToRun();
        game.Run("wait 1.5");
        // The new run starts between 100 and 110 meters, with difficulty and defeat count reset.
        // Its first battle is due at 200, one interval past the start, not at 100.
        Assert.InRange(progression.meters, 100f, 110f);
        Assert.Equal((StateRun.Travel, Difficulty.Normal, 0), (StateManager.StateRun, progression.Difficulty, Singleton<BattleManager>.Instance.nemesisDefeatCount));
        BattleBetween(199.9f, 200f);
    }

    [Fact]
    public void Difficulty_IsClampedToTheLast()
    {
        using Session game = RuleSupport.AtTitle();
        ProgressionManager progression = RuleSupport.Progression;
        // Both 599 and 10000 meters map to Impossible, so distance alone does not move difficulty
        // past it across this range.
        foreach (var (meters, difficulty) in new[] { (599f, Difficulty.Impossible), (10000f, Difficulty.Impossible) })
        {
            progression.meters = meters;
            progression.SetDifficultyBasedOnMeters();
            Assert.Equal(difficulty, progression.Difficulty);
        }
    }

    [Fact]
    public void Death_OffersReviveOnlyPastHalfTheHighScoreAndTheFloor_OncePerRun_ThenRecordsAFlooredHighScore()
    {
        using Session game = RuleSupport.InRun("stats_score_high=400");
        ProgressionManager progression = RuleSupport.Progression;
        // With a high score of 400, revive needs more than half of it: 200 is refused and 200.5 is
        // allowed.
        progression.meters = 200f;
        Assert.False(progression.IsReviveAvailable());
        progression.meters = 200.5f;
        Assert.True(progression.IsReviveAvailable());
        // With no high score, the floor decides: 75 is refused and 75.5 is allowed.
        RuleSupport.SaveData.SetData("stats_score_high", 0);
        progression.meters = 75f;
        Assert.False(progression.IsReviveAvailable());
        progression.meters = 75.5f;
        Assert.True(progression.IsReviveAvailable());
        // A new high score must beat 400 after flooring: 400.9 floors to 400 and does not count,
        // while 401 does.
        RuleSupport.SaveData.SetData("stats_score_high", 400);
        progression.meters = 400.9f;
        Assert.False(progression.IsHighScore());
        progression.meters = 401f;
        Assert.True(progression.IsHighScore());

        // The first death at 300 meters offers revive, because 300 is above 200, and records one
        // game played. Tapping revive restores 3 hearts and uses up this run's revive.
        progression.meters = 300f;
        RuleSupport.Health.Hurt(10);
        Assert.Equal(StateUI.Dead, StateManager.StateUI);
        Assert.Equal(1, RuleSupport.SaveData.GetData("stats_games_played", 0));
        game.Run("tap ReviveButton", "wait 0.5");
        Assert.Equal((StateUI.Run, 3, false), (StateManager.StateUI, RuleSupport.Health.Current, RuleSupport.Health.IsDead));
        Assert.False(progression.IsReviveAvailable());

        // The second death, at 450.7, is a high score. With no revive left it goes straight to the
        // title's high-score view and saves 450, floored.
        progression.meters = 450.7f;
        RuleSupport.Health.Hurt(10);
        Assert.Equal((StateUI.Title, StateTitle.High), (StateManager.StateUI, StateManager.StateTitle));
        Assert.Equal(450, RuleSupport.SaveData.GetData("stats_score_high", 0));

        // A new run may revive again.
        game.Run("tap PlayButton", "wait 1.5");
        progression.meters = 300f;
        Assert.True(progression.IsReviveAvailable());
        Assert.False(progression.IsHighScore());
        // While no ad is ready (one is showing) there is no revive either.
        Singleton<AdManager>.Instance.PlayRewardedAd(Ad.Revive, () => { });
        Assert.False(progression.IsReviveAvailable());
        progression.meters = 100f;
        RuleSupport.Health.Hurt(10);
        Assert.Equal((StateUI.Title, StateTitle.Over), (StateManager.StateUI, StateManager.StateTitle));
        Assert.Equal(450, RuleSupport.SaveData.GetData("stats_score_high", 0));
    }

    [Fact]
    public void RewardedAd_SilencesOnlyWhileAnAdShows_AFailedAdGivesTheSoundBackWithoutItsReward()
    {
        using Session game = RuleSupport.AtTitle();
        bool rewarded = false;
        // Right after the first request, the Alpy_Scared post still goes through.
        Singleton<AdManager>.Instance.PlayRewardedAd(Ad.DoubleGems, () => rewarded = true);
        AudioManager.PlaySound(AudioManager.Alpy_Scared);
        Assert.Equal(1, RuleSupport.Posted(AudioManager.Alpy_Scared));

        // Reflection turns the ad library's static availability flag off, so the next request
        // fails.
        typeof(Heyzap.HZIncentivizedAd).GetField("available", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        Singleton<AdManager>.Instance.PlayRewardedAd(Ad.Revive, () => rewarded = true);
        // Half a second lets the failure reach the session output. Posting then works again, and
        // neither reward callback has run.
        Assert.Contains("Heyzap: failed", game.Run("wait 0.5"));
        AudioManager.PlaySound(AudioManager.Alpy_Scared);
        Assert.Equal((2, false), (RuleSupport.Posted(AudioManager.Alpy_Scared), rewarded));
    }
}

/// <summary>
/// Checks text formatting, popup flow, and the conditions under which a button acts.
/// </summary>
public class InterfaceRuleTests
{
    [Fact]
    public void TextProcessor_FormatsHeadersBeforeSubHeaders_TrimsLines_KeepsBlankLines()
    {
        using Session game = RuleSupport.AtTitle();
        // Lines wrapped in == become headers and lines wrapped in single = become subheaders after
        // trimming. Both \r\n and \n split lines, and the blank line survives empty. =a=b yields
        // subheader a, while plain = text stays body.
        string text = Singleton<TextProcessorManager>.Instance.ProcessText("== Team ==\r\n=Art=\n  Someone  \n\n=a=b\nplain = text", "<H>$text</H>", "<S>$text</S>", "[$text]");
        Assert.Equal("<H>Team</H>\n<S>Art</S>\n[Someone]\n\n<S>a</S>\n[plain = text]", text);
    }

    [Fact]
    public void Popups_AcceptRunsItsEventAndCloses_DeclineClosesWithoutIt_CloseTakesEveryCopy()
    {
        using Session game = RuleSupport.AtTitle();
        PopupManager popups = Singleton<PopupManager>.Instance;
        // The popup indexes currently open, in list order.
        List<int> Open() => popups.PopupControllers.Select(p => p.popupIndex).ToList();
        Singleton<BankManager>.Instance.Deposit(5);
        // Depositing 5 gives the save something a delete would wipe. The delete button opens popup
        // 8.
        game.Run("tap SettingsButton", "wait 0.5", "tap DeleteSaveButton", "wait 0.5");
        Assert.Equal(new[] { 8 }, Open());
        int presses = RuleSupport.Posted(AudioManager.UI_ButtonPress);
        // Accepting popup 8 opens popup 9 while 8 is still listed, and it posts one button press.
        game.Run("tap AcceptButton");
        Assert.Equal(new[] { 8, 9 }, Open());
        Assert.Equal(presses + 1, RuleSupport.Posted(AudioManager.UI_ButtonPress));
        // Half a second later popup 8 has finished closing.
        game.Run("wait 0.5");
        Assert.Equal(new[] { 9 }, Open());
        // Declining popup 9 closes it without running its event, so the 5 currency survives.
        game.Run("tap DeclineButton", "wait 0.5");
        Assert.Empty(Open());
        Assert.Equal(5, RuleSupport.SaveData.GetData("stats_currency", 0));

        SettingsManager settings = Session.Find<SettingsManager>();
        // Two prompts open two copies of popup 3. A single Close(3, false) takes both, and once
        // that close finishes no PopupController is left in the scene.
        settings.PromptBugFeedbackReport();
        settings.PromptBugFeedbackReport();
        Assert.Equal(new[] { 3, 3 }, Open());
        popups.Close(3, false);
        game.Run("wait 0.5");
        Assert.Empty(Open());
        Assert.Null(Session.Find<PopupController>());
        settings.PromptBugFeedbackReport();
        settings.PromptBugFeedbackReport();
        // Close(3, true) empties the list at once, with no wait needed.
        popups.Close(3, true);
        Assert.Empty(Open());
    }

    [Fact]
    public void Button_PushesOnlyInItsStatesAndWhileInteractable_AnEmptyListInAnyState()
    {
        using Session game = RuleSupport.AtTitle();
        // The title's play button is driven directly with a bare pointer event rather than with a
        // tap.
        ButtonController play = Session.Find<TitleManager>().transform.Find("PlayButton").GetComponent<ButtonController>();
        Image image = play.GetComponent<Image>();
        var data = new PointerEventData(null);
        // The music state last set, read from the states recorded by the sound engine.
        string Music() => AkSoundEngine.States["Ww_sta_music"];

        // Once marked not interactable, the image turns to half-transparent grey within 0.3 s, and
        // a click leaves the music on the menu state.
        play.Interactable = false;
        game.Run("wait 0.3");
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), image.color);
        play.OnPointerClick(data);
        Assert.Equal("Ww_sta_music_menu", Music());
        play.Interactable = true;
        game.Run("wait 0.3");
        Assert.Equal(Color.white, image.color);

        // With settings open, the title's play button does nothing, because pushing is limited to
        // its listed states.
        game.Run("tap SettingsButton", "wait 0.5");
        play.OnPointerClick(data);
        Assert.Equal("Ww_sta_music_menu", Music());
        // The popup's button lists no states.
        string opened = game.Run("tap BugReportButton", "wait 0.5", "tap AcceptButton");
        // The accept button acts while settings are open, and its output shows the bug report page
        // being opened.
        Assert.Contains("OpenURL: https://feedback.example/bug-report", opened);

        // Back at the title a click works: the music switches to idle, and 1.5 s later the run has
        // started.
        game.Run("tap SettingsExitButton", "wait 0.5");
        play.OnPointerClick(data);
        Assert.Equal("Ww_sta_music_idle", Music());
        game.Run("wait 1.5");
        Assert.Equal(StateUI.Run, StateManager.StateUI);
    }
}

/// <summary>
/// Checks upgrade stages, costs and effects, the defaults for unknown tags, and that the shop buys
/// only what the balance covers.
/// </summary>
public class ShopRuleTests
{
    [Fact]
    public void Upgrades_CostTheNextTier_MinusOneAtTheTop_DefaultsForUnknownTags_StagesSavedAndPulled()
    {
        using Session game = RuleSupport.AtTitle();
        UpgradeManager upgrades = Singleton<UpgradeManager>.Instance;
        // Health up starts at stage 0 with cost 50 and effect 3. One upgrade moves it to stage 1
        // with cost 150 and effect 4, and the stage is saved at once.
        Assert.Equal((0, 50, 3), (upgrades.GetUpgradeStage("health up"), upgrades.GetUpgradeCost("health up"), upgrades.GetUpgradeEffect("health up")));
        upgrades.UpgradeUpgrade("health up");
        Assert.Equal((1, 150, 4), (upgrades.GetUpgradeStage("health up"), upgrades.GetUpgradeCost("health up"), upgrades.GetUpgradeEffect("health up")));
        Assert.Contains("upgrade_health up=1", File.ReadAllLines(Path.Combine(game.DataPath, "save.txt")));
        // Three more upgrades reach stage 3, the top: cost becomes -1 even when 99 is given as a
        // default, and the effect is 6.
        for (int i = 0; i < 3; i++) upgrades.UpgradeUpgrade("health up");
        Assert.Equal((3, -1, 6), (upgrades.GetUpgradeStage("health up"), upgrades.GetUpgradeCost("health up", 99), upgrades.GetUpgradeEffect("health up", 99)));

        // An unknown tag returns the given default for cost or -1, stage -1, and the given default
        // for effect or 0. The nub call hands back the very sprite passed in.
        Assert.Equal((-1, 7, -1), (upgrades.GetUpgradeCost("jetpack"), upgrades.GetUpgradeCost("jetpack", 7), upgrades.GetUpgradeStage("jetpack")));
        Assert.Equal((0, 9), (upgrades.GetUpgradeEffect("jetpack"), upgrades.GetUpgradeEffect("jetpack", 9)));
        Sprite nub = Sprite.Create(new Texture2D(1, 1), new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero);
        Assert.Same(nub, upgrades.GetUpgradeNub("jetpack", 1, nub));

        // The shop buys only what the balance covers.
        game.Run("tap ShopButton", "wait 0.5", "tap ShopNextButton");
        ShopManager shop = Session.Find<ShopManager>();
        Assert.Equal(1, shop.CurrentItem);
        // With a balance of 99 the purchase is refused. One more coin makes 100, the exact cost,
        // and buying leaves 0.
        Singleton<BankManager>.Instance.Deposit(99);
        shop.UpgradeUpgrade();
        Assert.Equal((0, 99), (upgrades.GetUpgradeStage("head start"), RuleSupport.SaveData.GetData("stats_currency", 0)));
        Singleton<BankManager>.Instance.Deposit(1);
        shop.UpgradeUpgrade();
        Assert.Equal((1, 0), (upgrades.GetUpgradeStage("head start"), RuleSupport.SaveData.GetData("stats_currency", 0)));
    }
}

/// <summary>
/// Checks typed save values and their defaults, rereading the file, and wiping.
/// </summary>
public class SaveRuleTests
{
    [Fact]
    public void Save_KeepsIntFloatBool_DefaultsForMissingOrWrongType_ReadFirstTakesTheFile_WipeEmpties()
    {
        using Session game = RuleSupport.AtTitle();
        ReadWriteSaveManager save = RuleSupport.SaveData;
        string file = Path.Combine(game.DataPath, "save.txt");
        save.SetData("i", 42);
        save.SetData("f", 2.71828f);
        save.SetData("b", true);
        // Each type reads back as written, and a missing key returns whatever default is passed.
        Assert.Equal((42, 2.71828f, true), (save.GetData("i", 0), save.GetData("f", 0f), save.GetData("b", false)));
        Assert.Equal((7, 1.5f, true), (save.GetData("none", 7), save.GetData("none", 1.5f), save.GetData("none", true)));
        // Reading a key as a different type from the one stored gives the default: f as int gives
        // 5, i as bool gives false, and b as float gives 2.5.
        Assert.Equal((5, false, 2.5f), (save.GetData("f", 5), save.GetData("i", false), save.GetData("b", 2.5f)));

        save.Write();
        // The file is overwritten outside the manager. A normal read still sees the in-memory 42,
        // while passing true rereads the file and gets 7.
        File.WriteAllText(file, "i=7\n");
        Assert.Equal(42, save.GetData("i", 0));
        Assert.Equal(7, save.GetData("i", 0, true));
        // f still reads back as 2.71828 after the reread, so a key missing from the file is kept.
        Assert.Equal(2.71828f, save.GetData("f", 0f));
        // Wipe clears both the values in memory and the file on disk.
        save.Wipe();
        Assert.Equal(-1, save.GetData("i", -1));
        Assert.Empty(File.ReadAllText(file));
    }
}

/// <summary>
/// Checks how special hazards roll and where they land, and how the object pool reuses copies.
/// </summary>
public class SpawnRuleTests
{
    /// <summary>
    /// The spawner's private list of specials, indexed as heart, gem and bomb.
    /// </summary>
    static List<SpawnerManager.SpawnInfo> Specials() => RuleSupport.Field<List<SpawnerManager.SpawnInfo>>(Singleton<SpawnerManager>.Instance, "spawnInfos");

    [Fact]
    public void SpecialHazards_RollTheirChancePlusUpgrade_NotInBattleOrAtFullHealthUnlessAllowed()
    {
        using Session game = RuleSupport.AtTitle();
        List<SpawnerManager.SpawnInfo> specials = Specials();
        SpawnerManager.SpawnInfo heart = specials[0], gem = specials[1], bomb = specials[2];
        // Each check makes 2000 rolls. The ranges allow for random spread: gem's 400 to 600 is
        // about one in four, and the heart's 120 to 280 about one in ten.
        int Rolls(SpawnerManager.SpawnInfo info) => Enumerable.Range(0, 2000).Count(_ => info.IsInCluster());
        UpgradeManager upgrades = Singleton<UpgradeManager>.Instance;

        StateManager.ChangeStateRun(StateRun.Travel);
        // At full health 3 the heart never rolls, and the bomb never rolls at the starting
        // difficulty. At 2 health the heart starts rolling.
        RuleSupport.Health.Current = 3;
        Assert.Equal(0, Rolls(heart));
        Assert.InRange(Rolls(gem), 400, 600);
        Assert.Equal(0, Rolls(bomb));
        RuleSupport.Health.Current = 2;
        Assert.InRange(Rolls(heart), 120, 280);

        // At Impossible the bomb rolls about 30% of the time. Three bomb chance down stages lower
        // it to about 21%, and three gem chance up stages raise gem to about 40%.
        RuleSupport.Progression.Difficulty = Difficulty.Impossible;
        Assert.InRange(Rolls(bomb), 500, 700);
        for (int i = 0; i < 3; i++) upgrades.UpgradeUpgrade("bomb chance down");
        for (int i = 0; i < 3; i++) upgrades.UpgradeUpgrade("gem chance up");
        Assert.InRange(Rolls(bomb), 330, 510);
        Assert.InRange(Rolls(gem), 700, 900);

        // In battle, hearts and bombs are off entirely, while gems keep their upgraded rate.
        StateManager.ChangeStateRun(StateRun.Battle);
        Assert.Equal(0, Rolls(heart));
        Assert.Equal(0, Rolls(bomb));
        Assert.InRange(Rolls(gem), 700, 900);
    }

    [Fact]
    public void SpecialHazard_LandsInItsSectorOfTheCluster_AndClearsTheHazardsUnderIt()
    {
        using Session game = RuleSupport.AtTitle();
        SpawnerManager spawner = Singleton<SpawnerManager>.Instance;
        StateManager.ChangeStateRun(StateRun.Travel);
        RuleSupport.Health.Current = 1;
        RuleSupport.Progression.Difficulty = Difficulty.Impossible;
        // A cluster 8 wide and 4 tall centred at y = 20, so it spans y 18 to 22 and x -4 to 4.
        var cluster = new Bounds(new Vector3(0, 20, 0), new Vector3(8, 4, 0));
        // Each special has its own band: the heart 19 to 21, the gem the upper half from 20 to 22,
        // and the bomb the lower half from 18 to 20.
        foreach (var (info, low, high) in new[] { (Specials()[0], 19f, 21f), (Specials()[1], 20f, 22f), (Specials()[2], 18f, 20f) })
        {
            // A 30 by 30 blocker sits at the cluster's centre, so any spawn there must clear it.
            GameObject blocker = Singleton<PoolManager>.Instance.Instantiate(spawner.heartHazard, new Vector3(0, 20, 0), Quaternion.identity, spawner.transform);
            blocker.GetComponent<HazardController>().Initialize(new Vector2(30, 30), 1, "Blocker", false, false);
            var before = new HashSet<HazardController>(spawner.GetComponentsInChildren<HazardController>());
            int tries = 0;
            while (!info.DecideToSpawn(cluster, 20, 10)) Assert.True(++tries < 200);
            // The new hazard is the only child not present before, and Single also proves that
            // exactly one was made.
            HazardController spawned = spawner.GetComponentsInChildren<HazardController>().Single(h => !before.Contains(h));
            Vector3 at = spawned.transform.position;
            Assert.InRange(at.y, low, high);
            Assert.InRange(at.x, -5f, 5f);
            // The spawned hazard's scale is reset to one, and the blocker under it has been
            // deactivated.
            Assert.Equal(Vector3.one, spawned.transform.localScale);
            Assert.False(blocker.activeSelf);
        }
    }

    [Fact]
    public void Pool_HandsOutADespawnedCopyAgainAtTheNewPlace_DropsDestroyedOnes()
    {
        using Session game = RuleSupport.AtTitle();
        PoolManager pool = Singleton<PoolManager>.Instance;
        GameObject prefab = Singleton<SpawnerManager>.Instance.heartHazard;
        Transform parent = Singleton<SpawnerManager>.Instance.transform;
        GameObject first = pool.Instantiate(prefab, new Vector3(1, 2, 0), Quaternion.identity, parent);
        // A second request while the first copy is active returns a different object.
        Assert.NotSame(first, pool.Instantiate(prefab, Vector3.zero, Quaternion.identity, parent));
        // Despawning deactivates the copy, and the next request reuses that same object, active
        // again at the new position.
        pool.Despawn(first);
        Assert.False(first.activeSelf);
        GameObject again = pool.Instantiate(prefab, new Vector3(3, 4, 0), Quaternion.identity, parent);
        Assert.Same(first, again);
        Assert.Equal((true, new Vector3(3, 4, 0)), (again.activeSelf, again.transform.position));
        pool.Despawn(again);
        // The reused copy is despawned and then destroyed, and a tenth of a second lets the
        // deferred destroy happen. The pool then hands out a live, active object.
        UnityEngine.Object.Destroy(again);
        game.Run("wait 0.1");
        GameObject fresh = pool.Instantiate(prefab, Vector3.zero, Quaternion.identity, parent);
        Assert.True(fresh != null && fresh.activeSelf);
    }
}

/// <summary>
/// Checks how maneuvers are picked and fall back, and that blast shots end cleanly on a reset.
/// </summary>
public class BattleRuleTests
{
    [Fact]
    public void Maneuvers_NeverRepeatInARow_FallBackUpwardWithWrap_ThenADefaultBlizzard()
    {
        using Session game = RuleSupport.InRun();
        BattleManager battle = Singleton<BattleManager>.Instance;
        // Jumping to 100 meters and stepping three frames starts the first battle.
        RuleSupport.Progression.meters = 100f;
        RuleSupport.Frames(3);
        Assert.Equal(StateRun.Battle, StateManager.StateRun);
        // Sixty picks use three distinct maneuvers, and no pick is the same object as the one
        // before it.
        BattleManager.Maneuver[] picks = Enumerable.Range(0, 60).Select(_ => battle.GetAppropriateManeuver()).ToArray();
        Assert.Equal(3, picks.Distinct().Count());
        for (int i = 1; i < picks.Length; i++) Assert.NotSame(picks[i - 1], picks[i]);

        // The private table of maneuvers per difficulty. Clearing its lists one by one exposes the
        // fallback order.
        var maneuvers = RuleSupport.Field<Dictionary<Difficulty, List<BattleManager.Maneuver>>>(battle, "maneuverDictionary");
        RuleSupport.Progression.Difficulty = Difficulty.Hell;
        // Hell uses its own list. When that is empty it falls to Impossible, and when that is
        // empty too it wraps around to Easy.
        Assert.Same(maneuvers[Difficulty.Hell], battle.GetAppropriateManeuvers());
        maneuvers[Difficulty.Hell].Clear();
        Assert.Same(maneuvers[Difficulty.Impossible], battle.GetAppropriateManeuvers());
        maneuvers[Difficulty.Impossible].Clear();
        Assert.Same(maneuvers[Difficulty.Easy], battle.GetAppropriateManeuvers());
        // With every list empty, the result holds a single maneuver with no cluster that triggers
        // the Blizzard.
        foreach (List<BattleManager.Maneuver> list in maneuvers.Values) list.Clear();
        List<BattleManager.Maneuver> fallback = battle.GetAppropriateManeuvers();
        BattleManager.Maneuver only = Assert.Single(fallback);
        Assert.Equal((null, NemesisTrigger.Blizzard), (only.Cluster, only.NemesisTrigger));
    }

    [Fact]
    public void Shots_InFlightWhenARunResets_GoBackToThePoolWithoutLeavingTheirHazard()
    {
        using Session game = RuleSupport.InRun();
        // The nemesis prefab's private fields supply the hazard and the blast shot it uses.
        NemesisController boss = RuleSupport.Field<GameObject>(Singleton<BattleManager>.Instance, "nemesisPrefab").GetComponent<NemesisController>();
        GameObject hazard = RuleSupport.Field<GameObject>(boss, "nemesisHazard");
        Transform parent = Singleton<SpawnerManager>.Instance.transform;
        GameObject blastShot = RuleSupport.Field<GameObject>(boss, "blastShot");
        // This shot comes straight from the pool without any PrepareSpawn call.
        GameObject bare = Singleton<PoolManager>.Instance.Instantiate(blastShot, Vector3.zero, Quaternion.identity, parent);
        game.Run("wait 1.5");
        Assert.False(bare.activeSelf);    // nothing prepared to follow it: it ends all the same
        GameObject shot = Singleton<PoolManager>.Instance.Instantiate(blastShot, Vector3.zero, Quaternion.identity, parent);
        // This shot is prepared to spawn the hazard after it, and the reset event deactivates it
        // at once. Two seconds later, no object whose name starts with the hazard prefab's name
        // exists.
        shot.GetComponent<BlastControllerShot>().PrepareSpawn(hazard, Vector3.zero, Quaternion.identity, parent);
        EventsManager.TriggerEvent("reset");
        Assert.False(shot.activeSelf);
        game.Run("wait 2");
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<HazardController>(), h => h.name.StartsWith(hazard.name));
    }
}

/// <summary>
/// Checks time scale fades and the playable hints.
/// </summary>
public class TimeAndHintRuleTests
{
    [Fact]
    public void TimeScale_FadesInRealTimeWithThePhysicsStep_ANewCallCancelsTheFade()
    {
        using Session game = RuleSupport.AtTitle();
        TimeScaleManager time = Singleton<TimeScaleManager>.Instance;
        // During a fade from 0 to 1 over one second, after 30 frames the scale sits between 0.4
        // and 0.6, and the fixed step tracks it as 0.02 times the scale.
        time.ScaleTime(0, 1f);
        RuleSupport.Frames(30);
        Assert.InRange(Time.timeScale, 0.4f, 0.6f);
        Assert.Equal(0.02f * Time.timeScale, Time.fixedDeltaTime, 5);
        Assert.True(time.IsScalingTime);
        // A new call with duration 0 replaces the fade. After 60 frames the scale is 1, the fixed
        // step is back at 0.02, and no fade is running.
        time.ScaleTime(1, 0);
        RuleSupport.Frames(60);
        Assert.Equal((1f, 0.02f, false), (Time.timeScale, Time.fixedDeltaTime, time.IsScalingTime));
    }

    [Fact]
    public void Hints_ShowOnceAfterTheirDelay_OneAtATime_AnUnbrokenHoldDismisses()
    {
        using Session game = RuleSupport.InRun("tutorial_tutorial_bomb=False", "tutorial_tutorial_currency=False");
        PlayableTutorialManager hints = Singleton<PlayableTutorialManager>.Instance;
        string Info() => Session.Find<PlayableTutorialManager>().transform.Find("InfoText").GetComponent<Text>().text;
        // Heart is seen in the save, while bomb and currency are unseen. Bomb is requested with a
        // 0.5 s delay, and currency after it with 0.1 s.
        hints.DecideToShowInfo("heart", 0.1f);
        hints.DecideToShowInfo("jetpack", 0.1f);
        hints.DecideToShowInfo("bomb", 0.5f);
        hints.DecideToShowInfo("currency", 0.1f);
        // At 0.3 s nothing shows, even though currency's delay has passed. At 0.6 s the bomb hint
        // is up and already saved as seen.
        game.Run("wait 0.3");
        Assert.Equal("", Info());
        game.Run("wait 0.3");
        Assert.StartsWith("Bombs", Info());
        Assert.Contains("tutorial_tutorial_bomb=True", File.ReadAllLines(Path.Combine(game.DataPath, "save.txt")));

        // A 0.34 s hold and release leaves the hint up, and so does a second 0.34 s hold. Letting
        // that hold run a further 0.25 s dismisses it, and the time scale is back at 1.
        game.Run("wait 1", "touch 540 960", "wait 0.34", "release", "wait 0.1", "touch 540 960", "wait 0.34");
        Assert.StartsWith("Bombs", Info());
        game.Run("wait 0.25", "release", "wait 1");
        Assert.Equal(("", 1f), (Info(), Time.timeScale));
        // A hint already seen does not return, while currency, still unseen, now shows after its
        // delay.
        hints.DecideToShowInfo("bomb", 0.1f);
        game.Run("wait 0.3");
        Assert.Equal("", Info());
        hints.DecideToShowInfo("currency", 0.1f);
        game.Run("wait 0.3");
        Assert.StartsWith("Gems", Info());
    }
}

/// <summary>
/// Checks tutorial paging, what the settings screen shows, and the social reports.
/// </summary>
public class ScreenRuleTests
{
    [Fact]
    public void TutorialPages_BackIsOffOnTheFirstPageOnly()
    {
        using Session game = RuleSupport.InRun();
        // Opens the tutorial from the pause menu. Back is off on the first page, and one Next
        // turns it on.
        game.Run("tap PauseButton", "wait 0.5", "tap HelpButton", "wait 0.5");
        ButtonController back = Session.Find<TutorialManager>().transform.Find("TutorialBackButton").GetComponent<ButtonController>();
        Assert.False(back.Interactable);
        game.Run("tap TutorialNextButton");
        Assert.True(back.Interactable);
    }

    [Fact]
    public void Settings_ShowMusicMutedBelowFull_OptionsOnWhenTrueOrMissing()
    {
        using Session game = RuleSupport.AtTitle("options_music=99.5", "options_vibrate=False");
        string shown = game.Run("tap SettingsButton", "wait 0.5", "show");
        foreach (string tip in new[] { "MusicTip: Music off", "EffectsTip: Effects on", "VibrateTip: Vibration off", "ScreenshakeTip: Screen shake on" })
            Assert.Contains(tip, shown);
        // Tapping music turns it on, setting both the saved value and the music RTPC to 100.
        game.Run("tap MusicButton");
        Assert.Equal((100f, 100f), (RuleSupport.SaveData.GetData("options_music", 0f), AkSoundEngine.RTPCs["Ww_rtpc_mxSlide"]));
    }

    [Fact]
    public void Social_DistanceAchievementsByThreshold_ScoresTruncated_KillsCountedInTheSave()
    {
        using Session game = RuleSupport.AtTitle();
        // Returns only the reports the action adds, by skipping those recorded before it.
        List<string> Reports(Action act)
        {
            int before = GooglePlayGames.PlayGamesPlatform.Reports.Count;
            act();
            return GooglePlayGames.PlayGamesPlatform.Reports.Skip(before).ToList();
        }
        // Thresholds sit at 99, 199, 499 and 1000 meters, so 98.9 reports none and 999.9 still
        // three. Each StopRun also submits the score truncated to a long, so 999.9 becomes 999.
        foreach (var (meters, count) in new[] { (98.9f, 0), (99f, 1), (199f, 2), (499f, 3), (999.9f, 3), (1000f, 4) })
        {
            RuleSupport.Progression.meters = meters;
            List<string> reports = Reports(() => RuleSupport.Progression.StopRun(ProgressionManager.StopType.DieWithoutHighScore));
            Assert.Equal(count, reports.Count(r => r.StartsWith("ReportProgress YOUR_DISTANCE_ACHIEVEMENT_ID_")));
            Assert.Contains("ReportScore " + (long)meters + " YOUR_HIGH_SCORE_LEADERBOARD_ID", reports);
        }
        SocialManager social = Singleton<SocialManager>.Instance;
        // Two kills raise the saved count to 2 and produce eight increment reports, four per kill.
        List<string> kills = Reports(() => { social.SubmitAchievement(1, SocialManager.Killed_Auster); social.SubmitAchievement(1, SocialManager.Killed_Auster); });
        Assert.Equal(2, RuleSupport.SaveData.GetData("stats_auster_kills", 0));
        Assert.Equal(8, kills.Count(r => r.StartsWith("IncrementAchievement YOUR_KILLS_ACHIEVEMENT_ID_")));
    }
}
