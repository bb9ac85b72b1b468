/*
 * Shows a player entity's stats on labels. Awake publishes the instance through the static Sel
 * field, and the labels are filled once, on the first Update after startup.
 */
using UnityEngine;

public class UI_Stats : MonoBehaviour
{
    public static UI_Stats Sel;
    public UILabel JobClass;
    public UILabel EXP, REXP;
    public UILabel HP;
    public UILabel Atk;
    public UILabel Defense;
    public UILabel Eva;
    public UILabel Crit;
    public bool updatedState;
    [HideInInspector]
    public PlayerEntity PlayerCharacter;
    private void Awake()
    {
        Sel = this;
    }
    private void Start()
    {

    }
    private void Update()
    {
        // updatedState is set before the null check. If no entity is assigned by the first Update,
        // the labels stay unfilled until something clears the flag.
        if(!updatedState)
        {
            updatedState = true;
            if (PlayerCharacter != null)
            {
                JobClass.text = PlayerCharacter.name;
                if (PlayerCharacter.name == "Kannushi")
                {
                    JobClass.text = "Kyonshi";
                }
                // EXP adds the two kanji counts, and REXP adds the three reading counts.
                EXP.text = (PlayerCharacter.KanjiExp + PlayerCharacter.KanjiExpS).ToString();
                REXP.text = (PlayerCharacter.ReadingExp + PlayerCharacter.ReadingExpO + PlayerCharacter.ReadingExpK).ToString();
                HP.text = PlayerCharacter.Hitpoints.ToString();
                // Ratios are shown as percentages; for example, Recovery 0.125 shows "12.5%". The
                // crit multiplier shown is CritDamage plus 2, so 0.5 shows "x2.5".
                Atk.text = PlayerCharacter.Damage + " (LS " + (PlayerCharacter.Recovery * 100f).ToString("N1") +"%)";
                Defense.text = PlayerCharacter.Defense + " (Block " + (PlayerCharacter.Block * 100f).ToString("0") + "%)";
                Eva.text = (PlayerCharacter.Evasion*100).ToString("N1") + "%";
                Crit.text = (PlayerCharacter.CritChance * 100).ToString("N1") + "% (x" + (PlayerCharacter.CritDamage + 2).ToString("N1") + ")";
            }
        }
    }
}
