/*
 * A tab panel type deriving from DebugConsoleTabPanel, exposing public parameterless methods that
 * can be bound as button handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.Persistence;

public class DebugConsoleGamePlayTab : DebugConsoleTabPanel {
    public void WatchGame() {
    }

    public void UnfairGame() {
    }
    public void UberGame() {
    }
    public void SplitGame() {
    }

    public void PlayInsurance() {
    }
    public void PlayInsuranceEvenMoney() {
    }
    public void PlayInsuranceDealer21() {
    }
}
