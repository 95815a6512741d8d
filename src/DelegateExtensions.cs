using System;

public static class DelegateExtensions {
    /// <summary>
    /// Names the method an action calls, with its class, e.g. "EnemyBrain.RollDice", for logs.
    /// </summary>
    public static string GetDelegateName(this Action action) {
        if (action == null)
            return "null";
        return action.Method.DeclaringType.Name + "." + action.Method.Name;
    }
}
