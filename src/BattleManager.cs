using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

using System.Collections.Generic;

public class BattleManager : Singleton<BattleManager>
{
    /// <summary>
    /// Pairs a spawner cluster with the boss animation trigger that can run alongside it.
    /// </summary>
    public class Maneuver
    {
        public Cluster Cluster;
        public NemesisTrigger NemesisTrigger;

        public Maneuver(Cluster cluster, NemesisTrigger nemesisTrigger)
        {
            Cluster = cluster;
            NemesisTrigger = nemesisTrigger;
        }

        public override string ToString()
        {
            return Cluster.Tag + ": " + NemesisTrigger.ToString();
        }
    }

    [SerializeField] GameObject nemesisPrefab;                // The Nemesis to spawn during Battle state
    [SerializeField] List <NemesisInfo> nemesisInfos;       // A collection of information about Nemesis

    NemesisController nemesisController;                    // The component containing runtime controls
    [SerializeField] int damagePerSecond;

    // Fields for the HealthBar
    [SerializeField] GameObject healthBar;                  // A slider primitive that can be updated at runtime to show Nemesis health
    [SerializeField] GameObject healthBarInside;
    [SerializeField] GameObject healthBarOutside;
    
    RectTransform rectTransformHealthBar;
    Image imageHealthBarInside;
    Image imageHealthBarOutside;

    [SerializeField] Vector3 healthBarOffset;               // Vertical distance between Nemesis and its health bar
    [SerializeField] [Range(0, 1)] float healthBarAlpha;
    [SerializeField] float healthBarFadeTime;

    // Fields for the flames
    [SerializeField] GameObject flames;                     // A cluster of particles to be displayed when Nemesis is vulnerable

    Transform transformFlames;
    Animator animatorFlames;

    // Collections for Nemesis behavior
    Dictionary<Difficulty, List<Maneuver>> maneuverDictionary;
    List<Maneuver> maneuversAppropriate;                    // The maneuvers the player can experience with their current difficulty
    Maneuver maneuverPrevious;

    // Miscellaneous for the Death animation
    public GameObject austerDeathEffect;
    public int nemesisDefeatCount;
    public GameObject progressBar;

    protected BattleManager() { }

    void Awake ()
    {
        rectTransformHealthBar = healthBar.GetComponent<RectTransform>();
        imageHealthBarOutside = healthBarOutside.GetComponent<Image>();
        imageHealthBarInside = healthBarInside.GetComponent<Image>();
        transformFlames = flames.transform;
        animatorFlames = flames.GetComponent<Animator>();
    }

    /// <summary>
    /// As of right now, the Battle Manager is a monobehavior. If this changes, initialization will need to happen elsewhere.
    /// </summary>
    void Start ()
    {
        PopulateManeuverDictionary();
    }

    // DecideTo... methods to control Nemesis behavior reside here
    void FixedUpdate()
    {
        // The boss spawns on the first Battle tick. Its maneuver list is then fixed for the
        // current difficulty until the boss is despawned.
        if (StateManager.StateRun == StateRun.Battle)
        {
            if (nemesisController == null)
            {
                Spawn();
                maneuversAppropriate = GetAppropriateManeuvers();
            }
            nemesisController.DecideToFollow();
            nemesisController.DecideToAct();
            nemesisController.DecideToShoot();

            RepositionHealthBar();
            RepositionFlames();
        }
    }

    /// <summary>
    /// Groups every cluster's compatible attacks by difficulty. An attack whose difficulty has no
    /// list here is dropped.
    /// </summary>
    void PopulateManeuverDictionary()
    {
        maneuverDictionary = new Dictionary<Difficulty, List<Maneuver>>()
        {
            { Difficulty.Easy, new List<Maneuver>() },
            { Difficulty.Normal, new List<Maneuver>() },
            { Difficulty.Hard, new List<Maneuver>() },
            { Difficulty.Nightmare, new List<Maneuver>() },
            { Difficulty.Hell, new List<Maneuver>() },
            { Difficulty.Impossible, new List<Maneuver>() }
        };

        foreach (Cluster cluster in SpawnerManager.Instance.Clusters)
        {
            foreach (var compatibleNemesisAttack in cluster.CompatibleNemesisAttacks)
            {
                List<Maneuver> difficultyManeuvers = null;
                maneuverDictionary.TryGetValue(compatibleNemesisAttack.Difficulty, out difficultyManeuvers);

                if (difficultyManeuvers != null)
                {
                    difficultyManeuvers.Add(new Maneuver(cluster, compatibleNemesisAttack.NemesisTrigger));
                }
            }
        }
    }


    // Instantiates the Nemesis and sets it up
    public void Spawn()
    {
        AudioManager.ChangeState(AudioManager.Main_Music_Container, AudioManager.Music_Boss_State);
        AudioManager.RenderAudio();

        // Get the properties of a random NemesisInfo from the list of prefab properties
        List<NemesisInfo> appropriateNemesisInfos = GetAppropriateNemesisInfos();
        NemesisInfo nemesisInfo = null;

        // Falls back to any boss info when none matches the current difficulty. An empty
        // nemesisInfos gives index 0 and an out-of-range exception.
        if (appropriateNemesisInfos.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, appropriateNemesisInfos.Count);
            nemesisInfo = appropriateNemesisInfos[index];
        }
        else
        {
            var index = UnityEngine.Random.Range(0, nemesisInfos.Count);
            nemesisInfo = nemesisInfos[index];
        }

        Vector3 position = transform.position;
        Quaternion rotation = transform.rotation;
        Transform parent = transform;

        GameObject nemesis = Instantiate(nemesisPrefab, position, rotation, parent);
        nemesisController = nemesis.GetComponent<NemesisController>();
        nemesisController.Initialize(nemesisInfo);
        
        UIManager.Instance.Refresh(UpdateMode.Gradual);
    }


    List<NemesisInfo> GetAppropriateNemesisInfos()
    {
        List<NemesisInfo> appropriateNemesisInfos = new List<NemesisInfo>();

        foreach (NemesisInfo info in nemesisInfos)
        {
            if (info.Difficulty == ProgressionManager.Instance.Difficulty)
            {
                appropriateNemesisInfos.Add(info);
            }
        }

        return appropriateNemesisInfos;
    }

    /// <summary>
    /// Walks the difficulties upward with wraparound until it finds a non-empty list, for example
    /// Hell, then Impossible, then Easy. After a full loop it returns a single Blizzard maneuver
    /// that has no cluster.
    /// </summary>
    public List<Maneuver> GetAppropriateManeuvers()
    {
        List<Maneuver> appropriateManeuvers = null;

        maneuverDictionary.TryGetValue(ProgressionManager.Instance.Difficulty, out appropriateManeuvers);

        // Check for an empty difficulty move collections
        int difficultyIndex = (int)ProgressionManager.Instance.Difficulty;
        while (appropriateManeuvers == null || appropriateManeuvers.Count == 0)
        {
            // Increment the index, wrapping if overflow is imminent
            difficultyIndex++;
            if (difficultyIndex >= System.Enum.GetValues(typeof(Difficulty)).Length)
            {
                difficultyIndex = 0;
            }

            // Check for an invalid full loop
            if (difficultyIndex == (int)ProgressionManager.Instance.Difficulty)
            {
                Debug.LogError("No Maneuvers are available. Using default Maneuver.");

                // If all difficulty move collections are empty, just return a new Maneuver
                return new List<Maneuver>() { new Maneuver(null, NemesisTrigger.Blizzard) };
            }

            // Attempt to get the next populated difficulty move collection
            maneuverDictionary.TryGetValue((Difficulty)difficultyIndex, out appropriateManeuvers);

        }

        return appropriateManeuvers;
    }

    /// <summary>
    /// Rerolls so the previous maneuver is not repeated when more than one exists. It then rerolls
    /// until the trigger name is a parameter on the boss Animator, so a spawned boss is required.
    /// If no trigger matches, the loop never ends.
    /// </summary>
    public Maneuver GetAppropriateManeuver()
    {

        // Get a new Maneuver different from the previous
        Maneuver appropriateManeuver = maneuversAppropriate[Random.Range(0, maneuversAppropriate.Count)];
        if (maneuversAppropriate.Count > 1)
        {
            while (appropriateManeuver == maneuverPrevious)
            {
                appropriateManeuver = maneuversAppropriate[Random.Range(0, maneuversAppropriate.Count)];
            }
        }

        // Safeguard there are no formatting mistakes - simply reroll
        while (!IsValidAnimationParameter(appropriateManeuver.NemesisTrigger.ToString()))
        {
            Debug.LogWarning("Maneuver is malformed: " + appropriateManeuver);
            appropriateManeuver = maneuversAppropriate[Random.Range(0, maneuversAppropriate.Count)];
        }

        // Save the Maneuver for next check and return it
        maneuverPrevious = appropriateManeuver;
        return appropriateManeuver;

    }

    bool IsValidAnimationParameter(string parameterToTest)
    {
        foreach (var parameter in nemesisController.Animator.parameters)
        {
            if (parameterToTest == parameter.name)
            {
                return true;
            }
        }

        return false;
    }

    // The jet has flown overhead, damaging the Nemesis.
    public void Hurt()
    {
        // Damage is multiplied by frame time so damagePerSecond holds at any frame rate. Kill
        // reporting runs once, on the hit that brings health to zero, because the outer check
        // skips a dead boss.
        if (nemesisController != null && nemesisController.HealthPercentage() > 0)
        {
            nemesisController.Hurt(damagePerSecond * Time.deltaTime);
            imageHealthBarInside.fillAmount = nemesisController.HealthPercentage();

            if (nemesisController.HealthPercentage() <= 0)
            {
                SocialManager.Instance.SubmitAchievement(1, SocialManager.Killed_Auster);
                SocialManager.Instance.UploadScore(ReadWriteSaveManager.Instance.GetData("stats_auster_kills", 0, false), "YOUR_LEADERBOARD_ID");

                HideHealthBar();
                HideFlames();
            }
        }
    }

    // Notifies private lock that damage should occur
    public void StartFlash()
    {
        if (nemesisController != null)
        {
            nemesisController.StartFlash();
        }
    }

    // Notifies private lock that damage should stop
    public void StopFlash()
    {
        if (nemesisController != null)
        {
            nemesisController.StopFlash();
        }
    }

	/// <summary>
	/// Fades both bar images to healthBarAlpha, but only while a living boss exists.
	/// </summary>
	public void ShowHealthBar() {
        if (nemesisController != null && nemesisController.HealthPercentage() > 0)
        {
            imageHealthBarInside.DOFade(healthBarAlpha, healthBarFadeTime);
            imageHealthBarOutside.DOFade(healthBarAlpha, healthBarFadeTime);
        }
	}

    public void HideHealthBar()
    {
        imageHealthBarInside.DOFade(0, healthBarFadeTime);
        imageHealthBarOutside.DOFade(0, healthBarFadeTime);
    }

    void RepositionHealthBar()
    {
        rectTransformHealthBar.position = nemesisController.TransformBodyFollower.position + healthBarOffset;
    }

    public void ShowFlames()
    {
        if (nemesisController.HealthPercentage() > 0)
        {
            animatorFlames.SetTrigger("Show");
            animatorFlames.ResetTrigger("Hide");
        }
    }

    public void HideFlames()
    {
        animatorFlames.ResetTrigger("Show");
        animatorFlames.SetTrigger("Hide");
    }

    void RepositionFlames()
    {
        transformFlames.position = nemesisController.TransformBodyFollower.position;
    }

    // Returns the boss to the "Travel" run state and updates the UI.
    public void Defeat()
    {
        Despawn();
        AudioManager.ChangeState(AudioManager.Main_Music_Container, AudioManager.Music_Idle_State);
        AudioManager.RenderAudio();

        // GameAnalytics: log loss at battle
        GameAnalyticsManager.GameAnalyticsDesignEvent("NemesisNew:" + ProgressionManager.Instance.Difficulty + ":TimeTaken", TimerManager.Instance.Stop("Nemesis") / 1000f);

        //log health remaining post nemesis fight
        GameAnalyticsManager.GameAnalyticsDesignEvent("Player:Health:PostNemesis:" + ProgressionManager.Instance.Difficulty, PayloadController.Instance.Health.Current);

        //get new meter count and update difficulty
        ProgressionManager.Instance.SetDifficultyBasedOnMeters();

        //restart timer, have to call it here because it is dependent on difficulty
        progressBar.GetComponent<ProgressionBarController>().meterReset = true;

        if (StateManager.StateRun == StateRun.Battle)
        {
            PayloadController.Instance.TriggerCheer();
            StateManager.ChangeStateRun(StateRun.Travel);
            UIManager.Instance.Refresh(UpdateMode.Gradual);
        }
    }

    // Destroys Nemesis GameObject and raises kill count
    void Despawn()
    {
        // Clearing the reference keeps the defeat count from rising twice for the same boss.
        if (nemesisController != null)
        {
            Destroy(nemesisController.gameObject);
            nemesisController = null;

            nemesisDefeatCount++;
        }
    }

    // Returns normalized Nemesis health or 0 if no Nemesis exists
    public float HealthPercentage()
    {
        if (nemesisController != null)
        {
            return nemesisController.HealthPercentage();
        }
        else
        {
            return 0;
        }
    }

    public void Reset()
    {
        if (nemesisController != null)
        {
            Despawn();
        }
    }

    void OnEnable()
    {
        EventsManager.StartListening("reset", Reset);
    }

    void OnDisable()
    {
        EventsManager.StopListening("reset", Reset);
    }

    /// <summary>
    /// Returns the prefab, not the spawned instance.
    /// </summary>
    public GameObject GetNemesis()
    {
        return nemesisPrefab;
    }

    public System.Collections.IEnumerator DestroyAusterDeathEffects(GameObject first, GameObject second, GameObject third)
    {
        // Gives the death effects one second to play before they are destroyed.
        yield return new WaitForSeconds(1.0f);

        Destroy(first);
        Destroy(second);
        Destroy(third);

    }

}
