/*
 * AnimatorScreen subclass that adds no fields or behaviour.
 */
using UnityEngine.UI;
using UnityEngine;


namespace Zalnorel.Backgammon.UI
{
    public class PowerUpScreen : AnimatorScreen
    {
       
    }
}
