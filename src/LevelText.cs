/*
 * Shows the player's level as text. It fills the text one frame after the shared user's login
 * event, refreshing stats first when the level still reads 0. UpdateText lets other components
 * rewrite it on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LevelText : MonoBehaviour
{
    private Zalnorel.Backgammon.User user;
    private TextMeshProUGUI level;

    private void Awake()
    {
        level = GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        user = Zalnorel.Backgammon.User.Instance;

        //when logged in, get the user playerlevel object and refresh level
        user.OnLoggedIn(init);     
    }

    private void OnDisable()
    {
        user.RemoveLoggedInEvent(init);
    }

    private void init(object sender, EventArgs e)
    {
        StartCoroutine(DelayTextLoad());
    }

    public void UpdateText()
    {
        level.text = user.GetPlayerLevel().ToString();
    }

    IEnumerator DelayTextLoad()
    {
        yield return null;
        CheckLevelRefreshed();
        level.text = user.GetPlayerLevel().ToString();
    }

    void CheckLevelRefreshed() 
    {
        // A level of 0 is taken to mean the stats are not loaded yet.
        if (user.GetPlayerLevel() == 0)
            user.RefreshStats();
    }
}
