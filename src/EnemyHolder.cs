/*
 * Runs one enemy slot of a quiz battle: it holds the spawned EnemyEntity, shows a prompt kanji
 * with answer labels, and settles each answer the player picks. LoadEnemyEntity attaches an
 * entity, and AssignKanji then fills one random label with the right meaning or reading and the
 * others with distractors. A click arrives through TriggerPlayerAttack, whose coroutine sends a
 * right answer to TriggerPlayerAttackCorrect and a wrong one to TriggerPlayerAttackWrong. Those
 * paths change shared state on BattleScreenMgt (combo, remaining and used kanji, gold, stage
 * clear) and either load a new kanji or kill the entity. Every frame, Update keeps the collider
 * and HP display in step with whether an entity is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class EnemyHolder : MonoBehaviour
{
	[Header("Reference Objects")]
	public GameObject UIComponent;
	public GameObject KanjiBall;
	public UISprite HPBar;
	public UISprite ActionBar;
	public KanjiData ThisEnemyKanji;
	public UILabel KanjiLabel;
	public UILabel[] MeaningLabels;
	public FX_Handler FXHandler_Ref;
	public UILabel DaCorrectAnsa;
	public TweenPosition TweenIdle;
	public TweenPosition TweenAtk;
	/// <summary>
	/// Holds no value in the code here; coroutines are started without keeping a handle.
	/// </summary>
	Coroutine RoutineRef;

	[HideInInspector]
	public UILabel CorrectLabel;
	[HideInInspector]
	public BoxCollider Collider;
	[HideInInspector]
	public EnemyEntity EnemyEntity;
	[HideInInspector]
	public FX_Handler PEntity_Handler;

	/// <summary>
	/// Tags the prompt label and every answer label in Awake, so they are tagged before Start or
	/// any later setup runs.
	/// </summary>
	void Awake()
	{
		foreach (UILabel x in MeaningLabels)
		{
			x.tag = "KanjiLabel";
		}
			
		KanjiLabel.tag = "KanjiLabel";
	}

	// Use this for initialization
	void Start()
	{
		// Start caches the collider, finds the player-side effects handler by object name, and
		// binds this slot to one of the three shared HP bars.
		Collider = this.GetComponent<BoxCollider>();
		PEntity_Handler = GameObject.Find("PEntity_Handler").GetComponent<FX_Handler>();
		foreach (UILabel x in MeaningLabels)
		{
			// With NGUI auto-resize off, the widget does not overwrite the collider center and
			// size that ShowUIComponent sets by hand.
			x.autoResizeBoxCollider = false;
		}

		// The slot number comes from the object name: "Enemy2" has no "1" but has a "2", so it
		// gets HPBar2. A name with none of the three digits keeps the HPBar set in the Inspector.
		if (this.name.Contains("1"))
		{
			HPBar = BattleUI.instance.HPBar1;
		}

		else if (this.name.Contains("2"))
		{
			HPBar = BattleUI.instance.HPBar2;
		}

		else if (this.name.Contains("3"))
		{
			HPBar = BattleUI.instance.HPBar3;
		}
	}

	void Update()
	{
		// Keeps the click collider in step with the slot: an empty slot is disabled and hidden
		// once, and a filled slot is enabled again unless the game is over.
		if (EnemyEntity == null && Collider.enabled)
		{
			Collider.enabled = false;
			this.HideKanjiBall();
			this.HideUIComponent();
		}

		if (EnemyEntity != null && !Collider.enabled && !BattleScreenMgt.instance.isGameOver)
		{
			Collider.enabled = true;
		}
		UpdateHPUI();
	}

	public void ShowUIComponent()
	{
		// Opening this panel marks this holder as the selected enemy; HideUIComponent clears that
		// mark.
		UIComponent.SetActive(true);
		BattleScreenMgt.instance.CurrentlySelectedEnemy = this;

		foreach (UILabel x in MeaningLabels)
		{
			// Labels whose name holds "left" get their collider shifted 80 units left, all others
			// 80 units right, each with a 200 by 150 hit box.
			if (x.name.ToLower().Contains("left"))
			{
				x.GetComponent<BoxCollider>().center = new Vector3(-80.0f, 0, 0);
			}

			else 
			{
				x.GetComponent<BoxCollider>().center = new Vector3(80.0f, 0, 0);
			}
			x.GetComponent<BoxCollider>().size = new Vector3(200, 150);
		}

		// In kanji mode this plays an effect showing the current kanji's reading when the quiz
		// asks for meanings, and its meaning when the quiz asks for readings. Non-boss fights look
		// the kanji up in the current group; boss fights use GetKanji.
		if (StageConfig.KanjiMode)
		{
			if (!StageConfig.KanjiReading)
			{
				if (!BattleScreenMgt.instance.isBoss)
				{
					FXHandler_Ref.Trigger_ReadingFX2(KanjiLibrary.instance.CurrentKanjiGroup.Find(delegate (KanjiData KData) {
						return KData.Kanji == KanjiLabel.text;
					}).Reading);
				}

				else 
				{
					FXHandler_Ref.Trigger_ReadingFX2(KanjiLibrary.instance.GetKanji(KanjiLabel.text).Reading);
				}
	        }

			else 
			{
				if (!BattleScreenMgt.instance.isBoss)
				{
					FXHandler_Ref.Trigger_ReadingFX2(KanjiLibrary.instance.CurrentKanjiGroup.Find(delegate (KanjiData KData) {
						return KData.Kanji == KanjiLabel.text;
					}).Meaning);
				}

				else
				{
					FXHandler_Ref.Trigger_ReadingFX2(KanjiLibrary.instance.GetKanji(KanjiLabel.text).Meaning);
				}
			}
		}
	}

	public void HideUIComponent()
	{
		UIComponent.SetActive(false);
		// Clears the selection only when it points at this holder, so hiding one slot does not
		// deselect another.
		if (BattleScreenMgt.instance.CurrentlySelectedEnemy != null && BattleScreenMgt.instance.CurrentlySelectedEnemy == this)
		{
			BattleScreenMgt.instance.CurrentlySelectedEnemy = null;
		}
	}

	public void ShowKanjiBall()
	{
		KanjiBall.gameObject.SetActive(true);
		HPBar.gameObject.SetActive(true);
	}

	public void HideKanjiBall()
	{
		KanjiBall.gameObject.SetActive(false);
		HPBar.gameObject.SetActive(false);
	}

	//This is to be tied with the spawning of enemies.
	public void LoadEnemyEntity(EnemyEntity Entity)
	{
		// Links both ways, so the entity can reach its holder through EHolder.
		EnemyEntity = Entity;
		Entity.EHolder = this;
		// Parenting under the attack tween's transform means TweenAtk moves the entity; the false
		// argument keeps local coordinates, which are then zeroed and set to unit scale.
		Entity.transform.SetParent(TweenAtk.transform, false);
		Entity.transform.localPosition = Vector3.zero;
		Entity.transform.localScale = Vector3.one;
		// A newly loaded entity starts with a full action timer.
		EnemyEntity.CurrentAction_Time = EnemyEntity.Action_Time;
		ShowKanjiBall();
	}

	public void AssignKanji(string Kanji)
	{
		// Looks up the kanji data, picks which label holds the right answer, writes that answer,
		// then draws three distractor kanji and writes them into the other labels.
		KanjiLabel.text = Kanji;
		KanjiData ThisKanji = null;
		List<KanjiData> ChosenKanji = new List<KanjiData>();

		//Can be boss characters that are not part of the 6 kanji groups
		if (!EnemyEntity.isBoss)
		{
			ThisKanji = KanjiLibrary.instance.CurrentKanjiGroup.Find(delegate (KanjiData KData) {
				return KData.Kanji == Kanji; 
			});
		}

		else
		{
			ThisKanji = KanjiLibrary.instance.GetKanji(Kanji);
		}

		// Random.Range with int bounds excludes the upper bound, so any of the labels can be
		// chosen, e.g. index 0 to 3 for four labels.
		CorrectLabel = MeaningLabels[UnityEngine.Random.Range(0, MeaningLabels.Length)];
		string MeaningReading = string.Empty;

		// Meaning quizzes use either one meaning from a semicolon list, colored through EncolorBB
		// (multi), or the Concise text. Reading quizzes pick by ReadingOpt: 3 for all readings, 1
		// for OnyomiReading, 2 for KunyomiReading. For any other ReadingOpt value the label gets
		// the empty string.
		if (StageConfig.KanjiMode)
		{
			if (!StageConfig.KanjiReading)
			{
				if (StageConfig.multi)
				{
					MeaningReading = SortMeaning(ThisKanji.Meaning);
					CorrectLabel.text = KanjiLibrary.EncolorBB(ThisKanji, MeaningReading, false);
				}

				else
				{
					MeaningReading = ThisKanji.Concise;
					CorrectLabel.text = MeaningReading;
				}
			}

			else
			{
				if (StageConfig.ReadingOpt == 3)
				{
					MeaningReading = SortReading(ThisKanji.Reading);
				}

				else if (StageConfig.ReadingOpt == 1)
				{
					MeaningReading = SortReading(ThisKanji.OnyomiReading);	
				}

				else if (StageConfig.ReadingOpt == 2)
				{
					MeaningReading = SortReading(ThisKanji.KunyomiReading);
				}
				
				CorrectLabel.text = MeaningReading;
			}
		}

		else
		{
			// Outside kanji mode the answer is always the kanji's Reading, put through
			// SortReading.
			MeaningReading = SortReading(ThisKanji.Reading);
			CorrectLabel.text = MeaningReading;
		}	

		//ChosenKanji is there to serve as a false positive check so that we can generate kanji
		//that is DIFFERENT from the intended Kanji.
		List<string> AccumulatedAnswers = new List<string>();
		// Keeps drawing random kanji from the database chosen by CurrentJLPT (5 to 1, or KDB for
		// 0) until three distinct distractors are accepted.
		while (ChosenKanji.Count < 3)
		{
			KanjiData RandomKanji = null;
			switch (KanjiLibrary.instance.CurrentJLPT)
			{
				case 5 : 
					RandomKanji = KanjiLibrary.instance.DB5[UnityEngine.Random.Range(0, KanjiLibrary.instance.DB5.Length)]; break;
				case 4 : 
					RandomKanji = KanjiLibrary.instance.DB4[UnityEngine.Random.Range(0, KanjiLibrary.instance.DB4.Length)]; break;
				case 3 :
					RandomKanji = KanjiLibrary.instance.DB3[UnityEngine.Random.Range(0, KanjiLibrary.instance.DB3.Length)]; break;
				case 2 :
					RandomKanji = KanjiLibrary.instance.DB2[UnityEngine.Random.Range(0, KanjiLibrary.instance.DB2.Length)]; break;
				case 1 :
					RandomKanji = KanjiLibrary.instance.DB1[UnityEngine.Random.Range(0, KanjiLibrary.instance.DB1.Length)]; break;
				case 0 :
					RandomKanji = KanjiLibrary.instance.KDB[UnityEngine.Random.Range(0, KanjiLibrary.instance.KDB.Length)]; break;
			}

			//Checks that the current Kanji doesnt share the same Meaning as the other kanji
			//That includes checking that the current Meaning doesnt also match the correct kanji
			if (!ChosenKanji.Exists(u => u.Kanji == RandomKanji.Kanji) && ThisKanji.Kanji != RandomKanji.Kanji)
			{
				List<string> TempList = new List<string>(AccumulatedAnswers);

				if (StageConfig.KanjiMode)
				{
					if (!StageConfig.KanjiReading)
					{
						if (StageConfig.multi)
						{
							if (!AccumulatedAnswers.Intersect(RandomKanji.ConvertedMeaning).Any() && (!ThisKanji.ConvertedMeaning.Intersect(RandomKanji.ConvertedMeaning).Any()))
							{
								ChosenKanji.Add(RandomKanji);
								TempList.AddRange(AccumulatedAnswers);
								TempList.AddRange(RandomKanji.ConvertedMeaning);
							}
						}

						else 
						{
							if (AccumulatedAnswers.Exists(u => u == RandomKanji.Concise) == false && ThisKanji.Concise != RandomKanji.Concise)
							{
								ChosenKanji.Add(RandomKanji);
								TempList.AddRange(AccumulatedAnswers);
								TempList.Add(RandomKanji.Concise);
							}
	                    }
					}

					else 
					{
						if (!AccumulatedAnswers.Intersect(RandomKanji.ConvertedReadingForComparison).Any() && !ThisKanji.ConvertedReadingForComparison.Intersect(RandomKanji.ConvertedReadingForComparison).Any())
						{
							ChosenKanji.Add(RandomKanji);
							TempList.AddRange(AccumulatedAnswers);
							TempList.AddRange(RandomKanji.ConvertedReadingForComparison);
						}
					}
				}

				else 
				{
					if (!AccumulatedAnswers.Intersect(RandomKanji.ConvertedMeaning).Any() && (!ThisKanji.ConvertedMeaning.Intersect(RandomKanji.ConvertedMeaning).Any()))
					{
						ChosenKanji.Add(RandomKanji);
						TempList.AddRange(AccumulatedAnswers);
						TempList.AddRange(RandomKanji.ConvertedMeaning);
					}
				}

				// Rebuilt through TempList, which starts from the collected answers, so a rejected
				// candidate leaves them unchanged. Distinct keeps the list free of repeats.
				AccumulatedAnswers.Clear();
				AccumulatedAnswers.AddRange(TempList.Distinct().ToList());
			}
		}
		
		// Every label except CorrectLabel is a wrong choice to fill.
		List<UILabel> NullLabels = new List<UILabel>();

		for (int i = 0; i < MeaningLabels.Length; i++)
		{
			if (MeaningLabels[i] != CorrectLabel) 
			{
				NullLabels.Add(MeaningLabels[i]);
			}
		}

		//Now distribuute and Randomise
		foreach (UILabel x in NullLabels)
		{
			// A wrong label's position in NullLabels picks its distractor; with four MeaningLabels
			// the three wrong ones take ChosenKanji[0] to [2].
			KanjiData ChoiceData = ChosenKanji[NullLabels.IndexOf(x)];
			if (StageConfig.KanjiMode)
			{
				if (!StageConfig.KanjiReading)
				{
					if (StageConfig.multi)
					{
						string ChosenData = ChoiceData.ConvertedMeaning[UnityEngine.Random.Range(0, ChoiceData.ConvertedMeaning.Count)];
						x.text = KanjiLibrary.EncolorBB(ChoiceData, ChosenData, false);
					}

					else 
					{
						x.text = ChoiceData.Concise;
		            }
				}

				else
				{
					// Blind mode shows the kana reading as is; otherwise it is converted to
					// romaji, as SortReading does for the right answer.
					if (BattleScreenMgt.instance.isBlind)
					{
						x.text = ChoiceData.ConvertedReading[UnityEngine.Random.Range(0, ChoiceData.ConvertedReading.Count)];
					}

					else 
					{
						x.text = KanjiLibrary.instance.ConvertToRomaji(ChoiceData.ConvertedReading[UnityEngine.Random.Range(0, ChoiceData.ConvertedReading.Count)]);
					}
				}
			}

			else 
			{
				// Kana mode shows the full Reading of the distractor, not one random part.
				x.text = ChoiceData.Reading;
			}
		}

		ThisEnemyKanji = ThisKanji;
	}

	public string SortMeaning(string MeaningStr)
	{
		// Picks one meaning at random from a semicolon list: "water; river" gives "water" or
		// "river", trimmed. Text with no semicolon comes back only trimmed.
		string StrReturned = MeaningStr.Trim();
		if (StrReturned.Contains(";"))
		{
			string[] Data = StrReturned.Split(';');
			StrReturned = Data[UnityEngine.Random.Range(0, Data.Length)].Trim();
		}

		return StrReturned;
	}

	public string SortReading(string ReadingStr)
	{
		string StrReturned = ReadingStr;
		// Splits on the middle dot and picks one reading at random; text without that separator is
		// used whole.
		if (StrReturned.Contains("・"))
		{
			string[] Data = StrReturned.Split('・');
			StrReturned = Data[UnityEngine.Random.Range(0, Data.Length)];
		}

		//When not blind, we will convert the ROmaji.
		if (!BattleScreenMgt.instance.isBlind)
		{
			StrReturned = KanjiLibrary.instance.ConvertToRomaji(StrReturned);
		}

		return StrReturned;
	}

	public void TriggerPlayerAttack(GameObject Choice)
	{		
		UILabel ChoiceLabel = Choice.GetComponent<UILabel>();
		// The choice is passed on as the UILabel on the clicked object, and TriggerAttackAnimation
		// compares it with CorrectLabel.
		StartCoroutine(TriggerAttackAnimation(ChoiceLabel));
	}

	public void ClearEnemey()
	{
		if (EnemyEntity != null)
		{
			// Removes the entity with KillSelfSp instead of KillSelf, then hides the slot and
			// rewinds its scale tween.
			EnemyEntity.KillSelfSp();
		}
		Collider.enabled = false;
		this.HideKanjiBall();
		this.HideUIComponent();
        this.GetComponent<TweenScale>().ResetToBeginning();
	}

	public void TriggerPlayerAttackJade() 
	{		
		// The correct answer is read before ResetExceptCorrect empties the choices, and
		// ResetChoices then wipes the shown answer again.
		string DisplayVal = CorrectLabel.text;
		ResetExceptCorrect();
		FXHandler_Ref.Trigger_FX("-" + DisplayVal);
		ResetChoices(true);

		// A non-boss drops to zero hitpoints here and so is killed below. A boss keeps its
		// hitpoints and gets a fresh kanji drawn from KanjiRemaining.
		if (!EnemyEntity.isBoss)
		{
			EnemyEntity.ComputedHitpoints = 0f;
		}

		if (EnemyEntity.ComputedHitpoints > 0)
		{
			string KanjiSel = string.Empty;

			// When KanjiRemaining is empty it is refilled with every kanji of the current group
			// not listed in KanjiUsed.
			if (BattleScreenMgt.instance.KanjiRemaining.Count == 0)
			{
				foreach (KanjiData x in KanjiLibrary.instance.CurrentKanjiGroup)
				{
					if (!BattleScreenMgt.instance.KanjiUsed.Contains(x.Kanji))
					{
						BattleScreenMgt.instance.KanjiRemaining.Add(x.Kanji);
					}
				}
			}

			KanjiSel = BattleScreenMgt.instance.KanjiRemaining[UnityEngine.Random.Range(0, BattleScreenMgt.instance.KanjiRemaining.Count)];

			// The old kanji's entry in KanjiUsed is swapped for the new one, and the new one
			// leaves KanjiRemaining, so KanjiUsed tracks what is on screen.
			for (int i = 0; i < BattleScreenMgt.instance.KanjiUsed.Count; i++)
			{
				if (BattleScreenMgt.instance.KanjiUsed[i] == KanjiLabel.text)
				{
					BattleScreenMgt.instance.KanjiUsed[i] = KanjiSel;
				}
			}

			BattleScreenMgt.instance.KanjiRemaining.Remove(KanjiSel);

			AssignKanji(KanjiSel);
		}

		else 
		{
			this.EnemyEntity.KillSelf();
			EnemyEntity = null;
		}

		this.HideUIComponent();
	}

	IEnumerator TriggerAttackAnimation(UILabel ChoiceSelected)
	{
		// A right answer first runs TriggerPlayerAttackCorrect, then sets the animator flag named
		// for the player character and waits frame by frame until that flag is cleared. For a name
		// outside the four cases AnimCheck stays false, so the loop ends after one wait.
		if (ChoiceSelected == CorrectLabel)
		{
			TriggerPlayerAttackCorrect();
			switch (BattleScreenMgt.instance.PlayerCharacter.name)
			{
				case "Ronin":
					BattleScreenMgt.instance.PlayerCharacter.ModelReference.SetBool("isRonin", true);
				break;

				case "Samurai":
					BattleScreenMgt.instance.PlayerCharacter.ModelReference.SetBool("isSamurai", true);
				break;

				case "Shinobi":
					BattleScreenMgt.instance.PlayerCharacter.ModelReference.SetBool("isShinobi", true);
				break;

				case "Kannushi":
					BattleScreenMgt.instance.PlayerCharacter.ModelReference.SetBool("isKannushi", true);
                break;
			}

			bool AnimCheck = false;
			while (true)
			{
				yield return new WaitForSeconds(Time.deltaTime);
				switch (BattleScreenMgt.instance.PlayerCharacter.name)
				{
					case "Ronin":
						AnimCheck = BattleScreenMgt.instance.PlayerCharacter.ModelReference.GetBool("isRonin");
						break;

					case "Samurai":
						AnimCheck = BattleScreenMgt.instance.PlayerCharacter.ModelReference.GetBool("isSamurai");
						break;

					case "Shinobi":
						AnimCheck = BattleScreenMgt.instance.PlayerCharacter.ModelReference.GetBool("isShinobi");
						break;

					case "Kannushi":
						AnimCheck = BattleScreenMgt.instance.PlayerCharacter.ModelReference.GetBool("isKannushi");
						break;
				}

				if (!AnimCheck)
				{
					break;
				}
			}
		}

		else 
		{
			// A wrong answer plays the enemy's lunge for 0.1 seconds, returns it to idle, applies
			// the damage, then waits until the animator's isHit flag is cleared.
			this.TweenAttackAnim();
			yield return new WaitForSeconds(0.1f);
			this.TweenIdleAnim();
			TriggerPlayerAttackWrong();
			BattleScreenMgt.instance.PlayerCharacter.ModelReference.SetBool("isHit", true);
			while (BattleScreenMgt.instance.PlayerCharacter.ModelReference.GetBool("isHit"))
			{
				yield return new WaitForSeconds(Time.deltaTime);
			}
		}
	}

	void TriggerPlayerAttackCorrect()
	{
		//In all cases, the player should be making this kanji correct if this function is hit.
		BattleScreenMgt.instance.Combo++;
		if (StageConfig.KanjiMode)
		{
			KanjiLibrary.AddKanji(KanjiLabel.text);
		}

		else 
		{
			GlobalData.KanaScorePool++;
		}
		BattleUI.instance.UpdateJLPTProgress();

		// Disabling the answer colliders before Attack runs blocks a second click on the same
		// question while the hit resolves.
		ResetChoices(false);
		string DisplayVal = BattleScreenMgt.instance.PlayerCharacter.Attack(this.EnemyEntity.gameObject);

		// Since && binds tighter than ||, the enemy's action timer resets to full when the hit was
		// neither blocked nor evaded, or whenever the player is the Samurai.
		if (DisplayVal != "Blocked" && DisplayVal != "Evaded" || BattleScreenMgt.instance.PlayerCharacter.name == "Samurai")
		{
			EnemyEntity.CurrentAction_Time = EnemyEntity.Action_Time;
		}

		FXHandler_Ref.DisplayDamage("-" + DisplayVal);

		ResetChoices(true);

		// Any right answer, killing or not, counts the encounter toward the guardian.
		BattleScreenMgt.instance.beatEnemy = true;
		// A surviving enemy gets a new question. Non-boss fights draw from KanjiRemaining as in
		// TriggerPlayerAttackJade; boss fights take a kanji from KanjiLibrary.GetKanji.
		if (EnemyEntity.ComputedHitpoints > 0)
		{
			string KanjiSel = string.Empty;

			//In case its not a boss we intend to reset the kanji properly
			if (!BattleScreenMgt.instance.isBoss)
			{
				if (BattleScreenMgt.instance.KanjiRemaining.Count == 0)
				{
					foreach (KanjiData x in KanjiLibrary.instance.CurrentKanjiGroup)
					{
						if (!BattleScreenMgt.instance.KanjiUsed.Contains(x.Kanji))
						{
							BattleScreenMgt.instance.KanjiRemaining.Add(x.Kanji);
						}
					}
				}

				KanjiSel = BattleScreenMgt.instance.KanjiRemaining[UnityEngine.Random.Range(0, BattleScreenMgt.instance.KanjiRemaining.Count)];

				//Since it will change the KanjiUsed value we need to be able to access that value
				for (int i = 0; i < BattleScreenMgt.instance.KanjiUsed.Count; i++)
				{
					if (BattleScreenMgt.instance.KanjiUsed[i] == KanjiLabel.text)
					{
						BattleScreenMgt.instance.KanjiUsed[i] = KanjiSel;
					}
				}

				BattleScreenMgt.instance.KanjiRemaining.Remove(KanjiSel);
			}

			//This means that the monster we are fighting is a boss.
			else 
			{
				KanjiSel  = KanjiLibrary.instance.GetKanji(string.Empty).Kanji;
			}

			AssignKanji(KanjiSel);
		}

		else 
		{
			// Records the defeated kanji in a LastKanji slot, but only when it is not already held
			// in the other two slots.
			if (this.name.Contains("2"))
			{
				if (ThisEnemyKanji != BattleScreenMgt.instance.LastKanji2 && ThisEnemyKanji != BattleScreenMgt.instance.LastKanji3)
				{
					BattleScreenMgt.instance.LastKanji1 = this.ThisEnemyKanji;
				}
			} 

			else if (this.name.Contains("1"))
			{
				if (ThisEnemyKanji != BattleScreenMgt.instance.LastKanji1 && ThisEnemyKanji != BattleScreenMgt.instance.LastKanji3)
				{
					BattleScreenMgt.instance.LastKanji2 = this.ThisEnemyKanji;
				}
			}

			else if (this.name.Contains("3"))
			{
				if (ThisEnemyKanji != BattleScreenMgt.instance.LastKanji1 && ThisEnemyKanji != BattleScreenMgt.instance.LastKanji2)
				{
					BattleScreenMgt.instance.LastKanji3 = this.ThisEnemyKanji;
				}
			}

			if (StageConfig.KanjiMode)
			{
				if (!StageConfig.KanjiReading)
				{
					//Multi is Reading hard
					if (StageConfig.multi)
					{
						// Multi meaning mode and the all-readings option pay one and a half times
						// the enemy's gold: 10 becomes 15. Other kanji modes pay the base amount.
						BattleScreenMgt.instance.PlayerCharacter.Gold += EnemyEntity.Gold * 3 / 2;
					}

					else 
					{
						BattleScreenMgt.instance.PlayerCharacter.Gold += EnemyEntity.Gold;
					}
				}

				else 
				{
					//Reading hard
					if (StageConfig.ReadingOpt == 3)
					{
						BattleScreenMgt.instance.PlayerCharacter.Gold += EnemyEntity.Gold * 3 / 2;
					}

					else 
					{
						BattleScreenMgt.instance.PlayerCharacter.Gold += EnemyEntity.Gold;
					}
				}
			}

			else 
			{
				//Kana mode. Returned gold is an adjusted check based on how hard it is for you to play
				//the game in this mode
				BattleScreenMgt.instance.PlayerCharacter.Gold += EnemyEntity.Gold / 3;
			}

			// Gold is saved before the entity is killed.
			BattleScreenMgt.instance.PlayerCharacter.SaveData();

			this.EnemyEntity.KillSelf();

			if (EnemyEntity.isBoss)
			{
				BattleScreenMgt.instance.ClearStage = true;

				// Boss defeats per level are counted in PlayerPrefs under "N" plus the level plus
				// "BD": the first defeat writes 1, and each later one adds 1.
				if (!PlayerPrefs.HasKey("N" + GlobalData.SelectedLevel + "BD"))
				{
					PlayerPrefs.SetInt("N" + GlobalData.SelectedLevel + "BD", 1);
				}

				else 
				{
					int BossDefeats = PlayerPrefs.GetInt("N" + GlobalData.SelectedLevel + "BD");
					PlayerPrefs.SetInt("N" + GlobalData.SelectedLevel + "BD", BossDefeats + 1);
                }

                // A boss kill clears the stage, resets Tenacity and starts the retry-window
                // coroutine on BattleScreenMgt.
                BattleScreenMgt.instance.Tenacity = 0;
				StartCoroutine(BattleScreenMgt.instance.StartDelayRetryWindow());
			}

			EnemyEntity = null;
		}

		BattleUI.instance.UpdateJLPTProgress();

		this.HideUIComponent();
	}

	public void UpdateHPUI()
	{
		if (EnemyEntity != null)
		{
			// The action bar shows the share of the timer left: 3 of 6 seconds gives a fill of
			// 0.5.
			HPBar.fillAmount = EnemyEntity.HPPercentile;
			ActionBar.fillAmount = EnemyEntity.CurrentAction_Time / EnemyEntity.Action_Time;

			if (this.name.Contains("1"))
			{
				// The numbers are rounded to whole values, e.g. "45/120".
				BattleUI.instance.HPVal1.text = EnemyEntity.ComputedHitpoints.ToString("0") + "/" + EnemyEntity.Hitpoints.ToString("0");
			}

			else if (this.name.Contains("2"))
			{
				BattleUI.instance.HPVal2.text = EnemyEntity.ComputedHitpoints.ToString("0") + "/" + EnemyEntity.Hitpoints.ToString("0");
			}

			else if (this.name.Contains("3"))
			{
				BattleUI.instance.HPVal3.text = EnemyEntity.ComputedHitpoints.ToString("0") + "/" + EnemyEntity.Hitpoints.ToString("0");
			}
		}
	}

	void TriggerPlayerAttackWrong()
	{
		// A wrong answer always breaks the combo. If an entity is present it attacks the player,
		// passing true when its Action_Time is 6 or less, and the damage text shows on the
		// player's effects handler.
		BattleScreenMgt.instance.Combo = 0;
		string Damage = string.Empty;
		if (this.EnemyEntity != null)
		{
			if (EnemyEntity.Action_Time <= 6)
			{
				Damage = this.EnemyEntity.Attack(BattleScreenMgt.instance.PlayerCharacter.gameObject, true);
			}

			else 
			{
				Damage = this.EnemyEntity.Attack(BattleScreenMgt.instance.PlayerCharacter.gameObject, false);
			}

			PEntity_Handler.Trigger_FX("-" + Damage);
		}

		if (StageConfig.KanjiMode)
		{
			// In kanji mode the score for the shown kanji drops by one and stops at zero. Which
			// score drops depends on the mode: Score for multi meanings, SScore for concise
			// meanings, and RScore, ROScore or RKScore for ReadingOpt 3, 1 or 2. A kanji with no
			// score record is left unchanged.
			KanjiScore KScore = GlobalData.KanjiScores.Find(u => u.Kanji == KanjiLabel.text);

			if (KScore != null)
			{
				//Multi means reading hard, which in kanji mode Score is treated as the final thing
				if (!StageConfig.KanjiReading)
				{
					if (StageConfig.multi)
					{
						KScore.Score--;

						if (KScore.Score <= 0)
						{
							KScore.Score = 0;
						}
					}

					else 
					{
						KScore.SScore--;

						if (KScore.SScore <= 0)
						{
							KScore.SScore = 0;
						}
					}
				}

				//This is Reading mode. 
				else 
				{
					//If a user wants to answer with hard everything
					if (StageConfig.ReadingOpt == 3)
					{
						KScore.RScore--;
						if (KScore.RScore <= 0)
						{
							KScore.RScore = 0;
						}
					}

					//On reading only
					else if (StageConfig.ReadingOpt == 1)
					{
						KScore.ROScore--;

						if (KScore.ROScore <= 0)
						{
							KScore.ROScore = 0;
						}
					} 

					//Kun reading only
					else if (StageConfig.ReadingOpt == 2)
					{
						KScore.RKScore--;

						if (KScore.RKScore <= 0)
						{
							KScore.RKScore = 0;
						}
					}
				}
			}
		} 

		//meaning we also decrement recogniton here as well.
		else
		{
			GlobalData.KanaScorePool--;
		}
		BattleUI.instance.UpdateJLPTProgress();
	}

	public void ResetChoices(bool isEnabled)
	{
		// Clears every answer label and the shown correct answer. The caller's flag turns the
		// label colliders on or off, so true readies the labels for the next question.
		foreach (UILabel x in MeaningLabels)
		{
			x.text = string.Empty;
			DaCorrectAnsa.text = string.Empty;
			x.GetComponent<BoxCollider>().enabled = isEnabled;
		}
	}

	public void ResetExceptCorrect()
	{		
		//It will have already been resetted if missed.
		if (CorrectLabel != null)
		{
			DaCorrectAnsa.text = KanjiLibrary.EncolorBB(ThisEnemyKanji, CorrectLabel.text, false);
		}

		foreach (UILabel x in MeaningLabels)
		{
			x.text = string.Empty;
			x.GetComponent<BoxCollider>().enabled = false;
		}
	}

	public void TweenAttackAnim()
	{
		// The idle tween is paused while the attack tween plays forward; TweenIdleAnim plays it
		// back and turns idle on again.
		this.TweenIdle.enabled = false;
		this.TweenAtk.PlayForward();
	}

	public void TweenIdleAnim()
	{
		this.TweenIdle.enabled = true;
		this.TweenAtk.PlayReverse();
	}
}
