using System;
using System.Linq;
using Backgammon.Host;
using UnityEngine;

namespace Backgammon.Tests
{
    /// <summary>
    /// Plays white through the host's typed commands as a person would: rolls, taps the first
    /// legal move that `moves` lists, ends the turn, answers the initiative and the doubles.
    /// </summary>
    public static class MatchDriver
    {
        /// <summary>One action when one is due, else a short wait; false when nothing was due.</summary>
        public static bool Act(Commands commands, bool acceptDoubles = true)
        {
            foreach (var name in new[] { "ButtonRollInitiative", "ButtonRoll", "ButtonContinue", acceptDoubles ? "ButtonAccept" : "ButtonDecline", "ButtonAutoplayNo" })
            {
                if (HostSession.ActiveButton(name) != null)
                {
                    bool pressed = commands.Press(name);
                    Engine.Run(0.2f);
                    return pressed;
                }
            }
            var input = UnityEngine.Object.FindObjectOfType<Zalnorel.Backgammon.InputHandler>();
            var board = UnityEngine.Object.FindObjectOfType<Zalnorel.Backgammon.Board>();
            if (input != null && input.enabled && board != null && !board.Locked)
            {
                var moves = commands.Moves(false);
                if (moves.Count > 0)
                {
                    // A checker picked already takes the first of its own moves.
                    var picked = Zalnorel.Backgammon.BoardPosition.Selected;
                    var own = picked == null ? moves : moves.Where(m => m.from == Name(picked)).ToList();
                    if (picked == null || own.Count == 0) commands.Tap(moves[0].from);
                    commands.Tap((own.Count > 0 ? own : moves)[0].to);
                    Engine.Run(0.2f);
                    return true;
                }
            }
            if (HostSession.ActiveButton("ButtonDone") != null)
            {
                bool pressed = commands.Press("ButtonDone");
                Engine.Run(0.2f);
                return pressed;
            }
            Engine.Run(0.25f);
            return false;
        }

        static string Name(Zalnorel.Backgammon.BoardPosition position)
        {
            string id = position.Id.ToString();
            return id.StartsWith("Point") ? id.Substring(5) : id == "WhitePrison" ? "bar" : id == "WhiteHome" ? "off" : id;
        }

        /// <summary>Opens the menu's first location and plays its match until the menu is back.</summary>
        public static bool PlayMatchFromMenu(HostSession session)
        {
            return session.Commands.Press("LocationButton(Clone)") && session.RunUntil(() => HostSession.Scene == "Backgammon", 30)
                && PlayUntil(session.Commands, () => HostSession.Scene == "Menu", 3000);
        }

        /// <summary>Plays until done() holds or the game time runs out.</summary>
        public static bool PlayUntil(Commands commands, Func<bool> done, float maxSeconds, bool acceptDoubles = true)
        {
            float end = Time.time + maxSeconds;
            while (!done())
            {
                if (Time.time > end) return false;
                Act(commands, acceptDoubles);
            }
            return true;
        }
    }
}
