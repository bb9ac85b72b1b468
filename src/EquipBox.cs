using UnityEngine;

/// <summary>
/// Execution and management of equipment box in shop. Handles buying and gold calculations.
/// </summary>
public class EquipBox : MonoBehaviour {
	// Script- Screen elements and reference to player character
	[Header ("Stage References")]
	public UILabel BoxLvl;   	// Label that shows level of box equipment
	public UIButton BuyBtn,SellBtn,ConfirmBtn;   	// Buttons associated with the EquipBox. SellBtn removes levels that were added but not yet confirmed.
	public UILabel RecieptLabel;   	// Shows the cost of new equipment upgrades
	public UILabel EquipLabel;   	// Show infromation about equipment

	// Script- Script Variables
	public string BoxType;   		// Shows type of EquipBox
	/// <summary>
	/// This is set by InitializeEquipBox. Update and the button handlers read it, so that method
	/// must run first.
	/// </summary>
	[HideInInspector]
	public PlayerEntity PlayerCharacter;   		// Reference to player character entity

	private int TempLvl=0;  		// Temporary value for animating level value
	private int TempGold = 0;   	// Temporary variable used to calculate gold value animation while upgrading equipment

	// Script - Start method that executes once at very beginning
	void Start () {
		// These just add the functions to the delegates of each button. And then we set SellBtn to disabled since there is nothing to remove until a level has been added.
		SellBtn.isEnabled = false;
		// BuyBtn and SellBtn only change the pending level. Gold and equipment change only when
		// ConfirmBtn runs ConfirmBuy.
		EventDelegate.Add(BuyBtn.onClick, AddLevel);
		EventDelegate.Add(SellBtn.onClick, SubtractLevel);
		EventDelegate.Add (ConfirmBtn.onClick, ConfirmBuy);
	}
	// Script - Update method that constantly checks for updates
	void Update () {

		// This function checks the condition of the boxes (if levels are pending or not). When levels are pending we display the amount of gold necessary to pay for the upgrades and only allow confirming if the player has enough gold.
		if (TempLvl==0) {
			if ( RecieptLabel.isActiveAndEnabled ){
				RecieptLabel.gameObject.SetActive(false);
				ConfirmBtn.gameObject.SetActive(false);
			}
		} else {
			if (!RecieptLabel.isActiveAndEnabled){
				RecieptLabel.gameObject.SetActive(true);
				ConfirmBtn.gameObject.SetActive(true);
			}

			// ConfirmBtn stays enabled when the pending cost exactly equals the player's gold, so
			// a purchase can leave Gold at 0.
			if ( TempGold > PlayerCharacter.Gold ){
				ConfirmBtn.isEnabled = false;
			} else {
				ConfirmBtn.isEnabled = true;
			}
		}
	}
	// Script - This method confirms and saves the changes made to the player's inventory of equipment. We then save their stats so they don't get erased.
	void ConfirmBuy(){
		// ConfirmBuy relies on Update having disabled ConfirmBtn whenever TempGold is above Gold.
		PlayerCharacter.Gold = PlayerCharacter.Gold - TempGold;
		
		// The new level is read before TempLvl is cleared, so the description can show the
		// upgraded value.
		int CombinedLevel = 0;

		// We apply the pending levels to the matching equipment
		switch(BoxType){
			case "Weapon":
			CombinedLevel = PlayerCharacter.WeaponLvl + TempLvl;
			PlayerCharacter.UpgradeWeapon(TempLvl);
			break;
			case "Armor":
			CombinedLevel = PlayerCharacter.ArmorLvl + TempLvl;
			PlayerCharacter.UpgradeArmor(TempLvl);
			break;
			case "Accessory":
			CombinedLevel = PlayerCharacter.AccessoryLvl + TempLvl;
			PlayerCharacter.UpgradeAccessory(TempLvl);
			break;
		}

		// Clearing both pending values makes Update hide the receipt and ConfirmBtn on the next
		// frame.
		TempLvl = 0;
		TempGold = 0;

		PlayerCharacter.SaveData ();
		// The gold spent may leave too little for the items on the same screen.
		PlayerCharacter.CheckItemPrices ();

		UpdateEquipDescription (CombinedLevel.ToString());

		SellBtn.isEnabled = false;

		UI_Stats.Sel.updatedState = false;
	}
	// Script - This method adds level to LevelBox
	void AddLevel(){
		int CombinedLevel = 0;

		// TempLvl is raised before the level is summed, so the cost charged is for the level being
		// reached.
		TempLvl++;
		switch(BoxType){
			case "Weapon":
			CombinedLevel = PlayerCharacter.WeaponLvl + TempLvl;
			break;
			case "Armor":
			CombinedLevel = PlayerCharacter.ArmorLvl + TempLvl;
			break;
			case "Accessory":
			CombinedLevel = PlayerCharacter.AccessoryLvl + TempLvl;
			break;
		}

		// A level past the limit is taken back before it is charged, as the box was already full.
		if (CombinedLevel > GlobalData.limitx) {
			TempLvl--;
			BuyBtn.isEnabled = false;
			return;
		}

		// We add to the temporary gold variable the cost of the level upgrade.
		TempGold = TempGold + (CombinedLevel) * 50;

		// We then place that gold value in a label so we clearly see each time we upgrade
		RecieptLabel.text = TempGold.ToString();

		UpdateEquipDescription (CombinedLevel.ToString());

		// BuyBtn is disabled once the combined level reaches GlobalData.limitx. The label above
		// has already been set by then.
		if (CombinedLevel >= GlobalData.limitx) {
			CombinedLevel = GlobalData.limitx;
			BuyBtn.isEnabled = false;
		}

		SellBtn.isEnabled = true;
	}
	// Script - This method subtracts level from LevelBox
	void SubtractLevel(){
		int SellCost = 0;
		int CombinedLevel = 0;

		switch(BoxType){
			case "Weapon":
			CombinedLevel = PlayerCharacter.WeaponLvl + TempLvl;
			break;
			case "Armor":
			CombinedLevel = PlayerCharacter.ArmorLvl + TempLvl;
			break;
			case "Accessory":
			CombinedLevel = PlayerCharacter.AccessoryLvl + TempLvl;
			break;
		}

		// The refund is taken at the level before TempLvl is lowered. This mirrors AddLevel, which
		// charges at the raised level, so one buy followed by one sell returns TempGold to its
		// previous value.
		SellCost = CombinedLevel * 50;

		TempGold = TempGold - SellCost;

		TempLvl--;

		switch(BoxType){
			case "Weapon":
			CombinedLevel = PlayerCharacter.WeaponLvl + TempLvl;
			break;
			case "Armor":
			CombinedLevel = PlayerCharacter.ArmorLvl + TempLvl;
			break;
			case "Accessory":
			CombinedLevel = PlayerCharacter.AccessoryLvl + TempLvl;
			break;
		}

		// We show the reduced gold cost of the remaining upgrades.
		RecieptLabel.text = TempGold.ToString();
		UpdateEquipDescription (CombinedLevel.ToString());

		// With nothing pending, TempGold is forced back to 0 and SellBtn is disabled. This stops
		// TempLvl from going negative through this button.
		if (TempLvl == 0){
			SellBtn.isEnabled=false;
			TempGold = 0;
		}

		BuyBtn.isEnabled = true;
	}
	// Script - This method handles writing up a short description of the equipment's current stats
	/* Explanation of Atributtes
	 	Primary- 	Atk	- Atak (used to influence spell/skill damage and reduce enemie's defense
	 				HP - Health points (used as HP fro the player and represents the maximum amount of damage the character can get before being defeated)
	 				CR - Critical Ratio (used to influence critical hit chance for spell/skill damage and also reduces enemie's evasion
	 				Def - Defence (used to decrease amount of damage received by the attacker)
	 				Eva - Evasion (used to evade an incoming attack from the enemie

	 	Extra - 	LS - Lifesteal (used to steal health from enemie. Health restored = LS value x attack or skill damage dealth)
	*/

	void UpdateEquipDescription(string CombinedLevel, string EquipStr = ""){
		// CombinedLevel is parsed back with float.Parse below, so it must be a numeric string.
		EquipLabel.text = "Level " + CombinedLevel + "\n\r";

		// The switch matches on the GameObject name. Any other name leaves only the "Level" line,
		// and BoxLvl is left unchanged.
		switch (PlayerCharacter.name) { 
			case "Ronin": 
				switch (BoxType) { 
					case "Weapon":
                        BoxLvl.text = "Noragami";
                        // A "0" format rounds to a whole number and "N1" shows one decimal. At
                        // level 5 this gives Atk +10, Crit* +5 and Crit +2.5.
                        EquipLabel.text += "Atk +" + (float.Parse(CombinedLevel) * 2f).ToString("0") + "\n\r";
                        EquipLabel.text += "Crit* +" + (float.Parse(CombinedLevel) * 1f).ToString("0") + "\n\r";
                        EquipLabel.text += "Crit +" + (float.Parse(CombinedLevel) * 0.5f).ToString("N1");
						break; 
					case "Armor":
                        BoxLvl.text = "Mercenary Armor\n\r";
                        EquipLabel.text += "HP +" + (float.Parse(CombinedLevel) * 3f).ToString("N1") + "\n\r";
                        EquipLabel.text += "Def +" + (float.Parse(CombinedLevel) * 2f).ToString("0") + "\n\r";
                        EquipLabel.text += "Eva +" + (float.Parse(CombinedLevel) * 0.2f).ToString("N1");
						break;
					case "Accessory":
                        BoxLvl.text = "Wanderer Hat\n\r";
                        EquipLabel.text += "Atk +" + (float.Parse(CombinedLevel) * 1f).ToString("0") + "\n\r";
                        EquipLabel.text += "LS +" + (float.Parse(CombinedLevel) * 0.3f).ToString("N1");
						break;
				} 	
			break; 
			case "Samurai": 
				switch (BoxType) { 
					case "Weapon": 
                        BoxLvl.text = "Imperial Katana\n\r";
                        EquipLabel.text += "Atk +" + (float.Parse(CombinedLevel) * 2f).ToString("0") + "";
						break; 
					case "Armor":
                        BoxLvl.text = "Royal Guard\n\r";
                        EquipLabel.text += "HP +" + (float.Parse(CombinedLevel) * 5f).ToString("0") + "\n\r";
                        EquipLabel.text += "Def +" + (float.Parse(CombinedLevel) * 2f).ToString("0") + "";
						break;
					case "Accessory":
                        BoxLvl.text = "Dragon Shoulders\n\r";
                        EquipLabel.text += "Atk +" + (float.Parse(CombinedLevel) * 2f).ToString("0") + "\n\r";
                        EquipLabel.text += "HP +" + (float.Parse(CombinedLevel) * 3f).ToString("0") + "\n\r";
                        EquipLabel.text += "Def +" + (float.Parse(CombinedLevel) * 1f).ToString("0") + "";
						break;
				} 	
			break; 
			case "Shinobi": 
				switch (BoxType) { 
					case "Weapon":
                        BoxLvl.text = "Assassin's Blades\n\r";
                        EquipLabel.text += "Atk +" + (float.Parse(CombinedLevel) * 1f).ToString("0") + "\n\r";
                        EquipLabel.text += "Crit* +" + (float.Parse(CombinedLevel) * 1f).ToString("N1") + "\n\r";
                        EquipLabel.text += "Crit +" + (float.Parse(CombinedLevel) * 0.8f).ToString("N1");
						break; 
					case "Armor":
                        BoxLvl.text = "Tempest\n\r";
                        EquipLabel.text += "HP +" + (float.Parse(CombinedLevel) * 3f).ToString("0") + "\n\r";
                        EquipLabel.text += "Def +" + (float.Parse(CombinedLevel) * 1f).ToString("0") + "\n\r";
                        EquipLabel.text += "Eva +" + (float.Parse(CombinedLevel) * 0.4f).ToString("N1");
						break;
					case "Accessory":
                        BoxLvl.text = "Kitsune Mask\n\r";
                        EquipLabel.text += "Crit* +" + (float.Parse(CombinedLevel) * 1f).ToString("N1") + "\n";
                        EquipLabel.text += "LS +" + (float.Parse(CombinedLevel) * 0.6f).ToString("N1");
						break;
				} 	
			break;
			case "Kannushi": 
				switch (BoxType) { 
					case "Weapon":
                        BoxLvl.text = "Fans of Wise\n\r";
                        EquipLabel.text += "Atk +" + (float.Parse(CombinedLevel) * 1.5f).ToString("N1") + "\n\r";
                        EquipLabel.text += "Crit* +" + (float.Parse(CombinedLevel) * 2f).ToString("N1");
						break; 
					case "Armor":
                        BoxLvl.text = "Scholar's Robe\n\r";
                        EquipLabel.text += "HP +" + (float.Parse(CombinedLevel) * 4f).ToString("0") + "\n\r";
                        EquipLabel.text += "Def +" + (float.Parse(CombinedLevel) * 1f).ToString("0") + "\n\r";
                        EquipLabel.text += "Eva +" + (float.Parse(CombinedLevel) * 0.2f).ToString("N1");
						break;
					case "Accessory":
                        BoxLvl.text = "Blessed Talisman\n\r";
                        EquipLabel.text += "LS +" + (float.Parse(CombinedLevel) * 0.5f).ToString("N1") + "\n\r";
                        EquipLabel.text += "Crit* +" + (float.Parse(CombinedLevel) * 2f).ToString("N1");
						break;
				} 	
			break; 
		} 
	}
	// Script - Inititalizes the box with the character's starting stats
	public void InitializeEquipBox(PlayerEntity PEntity){
		// The description shows the saved level only, because no pending levels exist at this
		// point.
		PlayerCharacter = PEntity;

		switch(BoxType){
		case "Weapon":
			UpdateEquipDescription(PlayerCharacter.WeaponLvl.ToString());
			break;
		case "Armor":
			UpdateEquipDescription(PlayerCharacter.ArmorLvl.ToString());
			break;
		case "Accessory":
			UpdateEquipDescription(PlayerCharacter.AccessoryLvl.ToString());
			break;
		}
	}
	// Script - Resets the box back to it's original state
	public void ResetBox(){
		// Since we already know the bulk of the box's buttons are set up we can simply disable the sell button, reset the gold and temporary level to zero, and call the switch again to set the levels and descriptions back to normal.

		SellBtn.isEnabled = false;
		// Pending levels are dropped without any gold changing hands, since gold is only deducted
		// in ConfirmBuy.
		TempGold = 0;
		TempLvl = 0;
		int CombinedLevel = 0;
		switch(BoxType){
		case "Weapon":
			CombinedLevel = PlayerCharacter.WeaponLvl + TempLvl;
			break;
		case "Armor":
			CombinedLevel = PlayerCharacter.ArmorLvl + TempLvl;
			break;
		case "Accessory":
			CombinedLevel = PlayerCharacter.AccessoryLvl + TempLvl;
			break;
		}
		// BuyBtn is re-enabled only below the limit, so a box that is already at the maximum stays
		// unbuyable.
		if ( CombinedLevel < GlobalData.limitx ){ BuyBtn.isEnabled = true; }
		UpdateEquipDescription (CombinedLevel.ToString());
	}
}
