/*
 * Drives development cheats from the keyboard. Awake builds a fixed list of key-to-tag pairs and
 * writes their summary into textCheats. Update polls every listed key each frame and passes the
 * tag of any key just pressed to ExecuteCheat, which switches on the tag string and acts directly
 * on the other managers. ExecuteCheat is public, so tags with no key, such as "Heal" and
 * "KillBoss", can still run when it is called directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Manages development-only features. For example, you can jump ahead to certain areas easily within the game.
/// </summary>
public class DevManager : Singleton<DevManager> {

	// INNER CLASSES

	private class Cheat {

		public Cheat (KeyCode Key, string Tag, string Description) {
			this.Key = Key;
			this.Tag = Tag;
			this.Description = Description;
		}

		public KeyCode Key { get; private set; }
		public string Tag { get; private set; }
		public string Description { get; private set; }

		/// <summary>
		/// Builds the line shown in the cheat list from the KeyCode enum name, for example
		/// "[BackQuote] ToggleCheatsList".
		/// </summary>
		public override string ToString () {
			return "[" + Key + "] " + Tag;
		}
	}

	// INSPECTOR PROPERTIES

	[SerializeField]
	private Text textCheats;

	[SerializeField]
	private Text textMessages;

	// AWAKE METHODS

	private List<Cheat> cheats;

	public GameObject heartHazard;
	public GameObject payload;

	protected DevManager () {
	}

	void Awake () {
		AudioManager.Initialize();

		// Each tag here must match a case string in ExecuteCheat exactly, because an unmatched tag
		// falls through the switch and does nothing.
		cheats = new List<Cheat>() {
			new Cheat(KeyCode.BackQuote, "ToggleCheatsList", "Shows or hides the list of cheats"),
			new Cheat(KeyCode.Q, "Jump100", "Advance 100 meters"),
			new Cheat(KeyCode.W, "ToggleGodMode", "Toggle Payload collider"),
			new Cheat(KeyCode.E, "BoostDifficulty", "Increment game difficulty"), 
			new Cheat(KeyCode.R, "BoostHealth", "Set Payload health to a high number"), 
			new Cheat(KeyCode.T, "StartBattle", "Summons a Nemesis to start a battle"), 
			new Cheat(KeyCode.A, "TriggerBombEffect", "Demonstrates the Bomb explosion effect"),
            new Cheat(KeyCode.S, "UpgradeHealth", "Buys an upgrade to Payload health"),
            new Cheat(KeyCode.D, "UpgradeBoost", "Buys an upgrade to start distance boost"),
            new Cheat(KeyCode.F, "ToggleSlowDown", "Slows down or speeds up time"),
            new Cheat(KeyCode.M, "GainMoney", "Increments the player's currency balance by 10"),
		};

		// Must come after the list assignment, since Instructions iterates cheats.
		textCheats.text = Instructions();
	}

	// UPDATE METHODS

	// Listens for when the player presses cheat keys and executes the corresponding cheat
	void Update () {
		foreach (Cheat cheat in cheats) {
			// GetKeyDown is true only on the frame the key goes down, so holding a key fires its
			// cheat once.
			if (Input.GetKeyDown(cheat.Key)) {
				ExecuteCheat(cheat.Tag);
			}
		}
	}

	// PUBLIC METHODS

	public void PrintMessage (string message) {
		// Every message starts with a line break, so even the first one begins on a new line.
		textMessages.text += "\r\n" + message;
	}

	// Executes functionality associated with the provided cheat tag
	public void ExecuteCheat (string tag) {

		switch (tag) {
			case "ToggleCheatsList":
				textCheats.enabled = !textCheats.enabled;
				break;
			case "Jump100":
				ProgressionManager.Instance.meters += 100;
				// Runs after the meter change so difficulty is recomputed from the new distance.
				ProgressionManager.Instance.SetDifficultyBasedOnMeters();
				break;
			case "ToggleGodMode":
				// Works as a toggle through health: below 10 it jumps to int.MaxValue, and
				// otherwise it is set to what UpgradeManager returns for "health up" with 3.
				if (PayloadController.Instance.Health.Current < 10) {
					PayloadController.Instance.Health.Current = int.MaxValue;
				} else {
					PayloadController.Instance.Health.Current = 
						UpgradeManager.Instance.GetUpgradeEffect("health up", 3);
				}
				break;
			case "BoostDifficulty":
				int newDifficulty = (int)ProgressionManager.Instance.Difficulty + 1;
				int min = 0;
				// The top index is the name count minus one, which assumes Difficulty values run
				// from 0 to count-1; with four names, the highest value 3 plus one gives 4, which
				// clamps back to 3.
				int max = System.Enum.GetNames(typeof(Difficulty)).Length - 1;
				ProgressionManager.Instance.Difficulty = (Difficulty)Mathf.Clamp(newDifficulty, min, max);
				break;
			case "BoostHealth":
				PayloadController.Instance.Health.Current = int.MaxValue;
				break;
			case "StartBattle":
                StateManager.ChangeStateRun(StateRun.Battle);
				break;
			case "TriggerBombEffect":
				BombEffectManager.Instance.Explode(PayloadController.Instance.gameObject.transform.position);
				break;
			case "UpgradeHealth":
				UpgradeManager.Instance.UpgradeUpgrade("health up");
				break;
			case "UpgradeBoost":
				UpgradeManager.Instance.UpgradeUpgrade("head start");
				break;
			case "ToggleSlowDown":
				// Any positive scale, including a partial one during a fade, goes to 0; only an
				// exact 0 goes back to 1.
				if (Time.timeScale > 0) {
					TimeScaleManager.Instance.ScaleTime(0.0f, 2.0f);
				} else {
					TimeScaleManager.Instance.ScaleTime(1.0f, 2.0f);
				}
				break;
			case "GainMoney":
				ReadWriteSaveManager.Instance.SetData("stats_currency", 
					ReadWriteSaveManager.Instance.GetData("stats_currency", 0) + 10, true);
				break;
			case "Heal": PayloadController.Instance.Health.Heal(1); break;
			case "KillBoss":
				GameObject nemesis = BattleManager.Instance.GetNemesis();
				nemesis.GetComponent<NemesisController>().Defeat();
				break;
		}
	}

	// PRIVATE METHODS

	// Generates a list of line-separated cheats
	private string Instructions () {
		string output = "Available cheats:\r\n";
		foreach (Cheat cheat in cheats) {
			output += cheat + "\r\n";
		}
		return output;
	}
}
