using System;
using UnityEngine;

/// <summary>
/// Which power-ups were just unlocked and still owe the player their tutorial. Kept in PlayerPrefs;
/// a flag is set when a level prize unlocks the power-up and cleared once its tutorial has run.
/// </summary>
[Serializable]
public class PowerUpTutorialData
{
    const string WildDiceKey = "PowerUpTutorial.WildDice";
    const string DoubleSixKey = "PowerUpTutorial.DoubleSix";
    const string RerollKey = "PowerUpTutorial.Reroll";
    const string DoubleXPKey = "PowerUpTutorial.DoubleXP";

    [SerializeField] private bool wildDice;
    [SerializeField] private bool doubleSix;
    [SerializeField] private bool reroll;
    [SerializeField] private bool doubleXP;

    /// <summary>
    /// Reads the saved flags; called on login.
    /// </summary>
    public void Setup()
    {
        wildDice = PlayerPrefs.GetInt(WildDiceKey, 0) == 1;
        doubleSix = PlayerPrefs.GetInt(DoubleSixKey, 0) == 1;
        reroll = PlayerPrefs.GetInt(RerollKey, 0) == 1;
        doubleXP = PlayerPrefs.GetInt(DoubleXPKey, 0) == 1;
    }

    public void SetWildDice(bool value)
    {
        wildDice = value;
        Save(WildDiceKey, value);
    }

    public void SetDoubleSix(bool value)
    {
        doubleSix = value;
        Save(DoubleSixKey, value);
    }

    public void SetReroll(bool value)
    {
        reroll = value;
        Save(RerollKey, value);
    }

    public void SetDoubleXP(bool value)
    {
        doubleXP = value;
        Save(DoubleXPKey, value);
    }

    /// <summary>
    /// True once after the reroll power-up is unlocked: the roll that asks gets the tutorial's poor
    /// roll, and the flag is cleared so later rolls are normal.
    /// </summary>
    public bool GetReroll()
    {
        if (!reroll)
            return false;
        SetReroll(false);
        return true;
    }

    private static void Save(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
