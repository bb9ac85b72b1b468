/*
 * Runs the character select screen. On start it moves an older save, kept under unprefixed keys
 * and marked by "Class", onto keys prefixed with that class name, such as "RoninGold". The popup
 * buttons hide every popup through OffBoxes before showing their own, so only one is visible.
 * SelectCharacter resets GlobalData and records the class. On the first pick of a class it writes
 * starting stats and a starting kit through Save. It then loads StatScreen, so a class picked
 * before keeps its stored values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharPickMgt : MonoBehaviour {
    public GameObject RoninPop;
    public GameObject SamuraiPop;
    public GameObject ShinobiPop;
    public GameObject KyonshiPop;

    public GameObject ButtonMother;


	void Start () {
		// TransferData deletes the "Class" key, so this migration runs at most once per save.
		if (PlayerPrefs.HasKey("Class"))
		{
			TransferData();
		}
	}
	
	void Update () {
        // Escape returns to TitleScreen from the select screen.
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.LoadLevel("TitleScreen");
	}

	public void ShowButtons()
	{
		ButtonMother.SetActive(true);
	}

	public void OffBoxes()
	{
		RoninPop.SetActive(false);
		SamuraiPop.SetActive(false);
		ShinobiPop.SetActive(false);
		KyonshiPop.SetActive(false);
	}

	public void SelectRonin()
	{
		OffBoxes();
		RoninPop.SetActive(true);
	}

	public void SelectSamurai()
	{
		OffBoxes();
		SamuraiPop.SetActive(true);
	}

	public void SelectShinobi()
	{
		OffBoxes();
		ShinobiPop.SetActive(true);
	}

	public void SelectKyonshi()
	{
		OffBoxes();
		KyonshiPop.SetActive(true);
	}

	/// <summary>
	/// Selection must match a switch case exactly. Any other name skips stat setup, so Save stores
	/// PrimaryStats as ResetAll left them.
	/// </summary>
	public void SelectCharacter(string Selection)
	{
		GlobalData.ResetAll();
		GlobalData.SelectedClass = Selection;
		// The "<class>Class" key marks a class that already has a save. Writing it here makes
		// every later pick of that class skip the starting setup.
		if (!PlayerPrefs.HasKey(Selection + "Class"))
		{
			PlayerPrefs.SetString(Selection + "Class", Selection);
			// Example: choosing "Shinobi" gives 55 hitpoints, 6 damage, and 0.09 for crit chance,
			// evasion and recovery.
			switch (Selection)
			{
				case "Ronin":
					GlobalData.PrimaryStats.Block = 0f;
					GlobalData.PrimaryStats.CritChance = .025f;
					GlobalData.PrimaryStats.CritDamage = .25f;
					GlobalData.PrimaryStats.Damage = 20f;
					GlobalData.PrimaryStats.Defense = 1f;
					GlobalData.PrimaryStats.Evasion = 0f;
					GlobalData.PrimaryStats.Hitpoints = 80f;
					GlobalData.PrimaryStats.Recovery = .03f;
					break;
				case "Samurai":
					GlobalData.PrimaryStats.Block = .1f;
					GlobalData.PrimaryStats.CritChance = .025f;
					GlobalData.PrimaryStats.CritDamage = .0f;
					GlobalData.PrimaryStats.Damage = 15f;
					GlobalData.PrimaryStats.Defense = 3f;
					GlobalData.PrimaryStats.Evasion = 0f;
					GlobalData.PrimaryStats.Hitpoints = 100f;
					GlobalData.PrimaryStats.Recovery = .03f;
					break;
				case "Shinobi":
					GlobalData.PrimaryStats.Block = 0f;
					GlobalData.PrimaryStats.CritChance = .09f;
					GlobalData.PrimaryStats.CritDamage = 1f;
					GlobalData.PrimaryStats.Damage = 6f;
					GlobalData.PrimaryStats.Defense = 0f;
					GlobalData.PrimaryStats.Evasion = .09f;
					GlobalData.PrimaryStats.Hitpoints = 55f;
					GlobalData.PrimaryStats.Recovery = .09f;
					break;
                case "Kannushi":
                    GlobalData.PrimaryStats.Block = 0f;
                    GlobalData.PrimaryStats.CritChance = .025f;
                    GlobalData.PrimaryStats.CritDamage = 0.25f;
                    GlobalData.PrimaryStats.Damage = 10f;
                    GlobalData.PrimaryStats.Defense = 1f;
                    GlobalData.PrimaryStats.Evasion = 0.1f;
                    GlobalData.PrimaryStats.Hitpoints = 60f;
                    GlobalData.PrimaryStats.Recovery = 0.03f;
                    break;
			}

			Save(Selection);
		}
        SceneManager.LoadScene("StatScreen");
	}

	/// <summary>
	/// Writes the starting kit under the class prefix: one of each item, equipment levels of 1,
	/// 1000 gold, and the stats now in PrimaryStats. PlayerPrefs.Save then writes them to disk.
	/// </summary>
	void Save(string Selection)
	{
		PlayerPrefs.SetInt(Selection + "LifeVial", 1);
		PlayerPrefs.SetInt(Selection + "JadeStone", 1);
		PlayerPrefs.SetInt(Selection + "GlidedScope", 1);
		PlayerPrefs.SetInt(Selection + "TeleTalism", 1);
		PlayerPrefs.SetFloat(Selection + "Damage", GlobalData.PrimaryStats.Damage);
		PlayerPrefs.SetFloat(Selection + "Defense", GlobalData.PrimaryStats.Defense);
		PlayerPrefs.SetFloat(Selection + "Evasion", GlobalData.PrimaryStats.Evasion);
		PlayerPrefs.SetFloat(Selection + "Recovery", GlobalData.PrimaryStats.Recovery);
		PlayerPrefs.SetFloat(Selection + "Block", GlobalData.PrimaryStats.Block);
		PlayerPrefs.SetFloat(Selection + "CritChance", GlobalData.PrimaryStats.CritChance);
		PlayerPrefs.SetFloat(Selection + "CritDamage", GlobalData.PrimaryStats.CritDamage);
		PlayerPrefs.SetFloat(Selection + "Hitpoints", GlobalData.PrimaryStats.Hitpoints);
		PlayerPrefs.SetInt(Selection + "WeaponLvl", 1);
		PlayerPrefs.SetInt(Selection + "ArmorLvl", 1);
		PlayerPrefs.SetInt(Selection + "AccessoryLvl", 1);
		PlayerPrefs.SetInt(Selection + "Gold", 1000);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Copies each unprefixed legacy value to the key with the class prefix, overwriting what is
	/// there, isBlind excepted. A legacy key that is missing reads as PlayerPrefs' default of 0 and
	/// is copied as 0.
	/// </summary>
	public void TransferData()
	{
		// The legacy class name becomes the prefix for every key copied below.
		string temp = PlayerPrefs.GetString("Class");
		PlayerPrefs.SetString(temp + "Class", temp);
		PlayerPrefs.SetInt(temp + "LifeVial", PlayerPrefs.GetInt("LifeVial"));
		PlayerPrefs.SetInt(temp + "JadeStone", PlayerPrefs.GetInt("JadeStone"));
		PlayerPrefs.SetInt(temp + "GlidedScope", PlayerPrefs.GetInt("GlidedScope"));
		PlayerPrefs.SetInt(temp + "TeleTalism", PlayerPrefs.GetInt("TeleTalism"));
		PlayerPrefs.SetFloat(temp + "Damage", PlayerPrefs.GetFloat("Damage"));
		PlayerPrefs.SetFloat(temp + "Defense", PlayerPrefs.GetFloat("Defense"));
		PlayerPrefs.SetFloat(temp + "Evasion", PlayerPrefs.GetFloat("Evasion"));
		PlayerPrefs.SetFloat(temp + "Recovery", PlayerPrefs.GetFloat("Recovery"));
		PlayerPrefs.SetFloat(temp + "Block", PlayerPrefs.GetFloat("Block"));
		PlayerPrefs.SetFloat(temp + "CritChance", PlayerPrefs.GetFloat("CritChance"));
		PlayerPrefs.SetFloat(temp + "CritDamage", PlayerPrefs.GetFloat("CritDamage"));
		PlayerPrefs.SetFloat(temp + "Hitpoints", PlayerPrefs.GetFloat("Hitpoints"));
		PlayerPrefs.SetInt(temp + "WeaponLvl", PlayerPrefs.GetInt("WeaponLvl"));
		PlayerPrefs.SetInt(temp + "ArmorLvl", PlayerPrefs.GetInt("ArmorLvl"));
		PlayerPrefs.SetInt(temp + "AccessoryLvl", PlayerPrefs.GetInt("AccessoryLvl"));
		// Copies the old isBlind only when the class has no value yet, so an existing setting is kept.
		if (!PlayerPrefs.HasKey(temp + "isBlind"))
		{
			PlayerPrefs.SetInt(temp + "isBlind", PlayerPrefs.GetInt("isBlind"));
			GlobalData.isBlind = PlayerPrefs.GetInt("isBlind");
		}
		PlayerPrefs.SetInt(temp + "Gold", PlayerPrefs.GetInt("Gold"));
		
		// The deletes must come after all the copies, since reading a deleted key would only
		// return the default.
		PlayerPrefs.DeleteKey("Class");
		PlayerPrefs.DeleteKey("LifeVial");
		PlayerPrefs.DeleteKey("JadeStone");
		PlayerPrefs.DeleteKey("GlidedScope");
		PlayerPrefs.DeleteKey("TeleTalism");
		PlayerPrefs.DeleteKey("Damage");
		PlayerPrefs.DeleteKey("Defense");
		PlayerPrefs.DeleteKey("Evasion");
		PlayerPrefs.DeleteKey("Recovery");
		PlayerPrefs.DeleteKey("Block");
		PlayerPrefs.DeleteKey("CritChance");
		PlayerPrefs.DeleteKey("CritDamage");
		PlayerPrefs.DeleteKey("Hitpoints");
		PlayerPrefs.DeleteKey("WeaponLvl");
		PlayerPrefs.DeleteKey("ArmorLvl");
		PlayerPrefs.DeleteKey("AccessoryLvl");
		PlayerPrefs.DeleteKey("isBlind");
		PlayerPrefs.DeleteKey("Gold");

		PlayerPrefs.Save();
	}
}
