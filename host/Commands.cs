/*
 * Reads command lines, acts on the running game the way a player's taps would, and prints what its
 * screens and board show. The game's objects are found at run time by type name, and their members
 * are read or called through SceneKit's FindType, Get and Call. Execute splits each line into a
 * verb and an argument, then hands it to Press, Tap or TypeInto, or runs engine time for wait.
 * After those acting verbs it lets SettleSeconds of game time pass, so the game can answer before
 * the next line. Show and Moves only read state, and OnHiddenScreen decides which buttons count as
 * visible by checking each screen manager's Shown collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Backgammon.Host.SceneKit;

namespace Backgammon.Host
{
    /// <summary>
    /// The typed commands of the start program, one a line:
    /// press NAME, tap NAME, wait SECONDS, show, moves, quit. They act as a player's taps would
    /// and read what the screens show; the game's rules stay in the game.
    /// </summary>
    public class Commands
    {
        /// <summary>Game time that passes after each command, so the game answers it.</summary>
        public float SettleSeconds = 0.2f;

        /// <summary>
        /// Receives every report line; errors also go to standard error with their full exception.
        /// </summary>
        readonly TextWriter output;

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>Runs one command line; false when the program should end.</summary>
        public bool Execute(string line)
        {
            // Null becomes empty, so a null line is skipped like a blank one; trimming first lets
            // an indented verb or "#" comment still be recognised.
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int space = line.IndexOf(' ');
            // Only the verb is lowered, so "Press Play" runs press with "Play", keeping the
            // argument's case for the exact-name pass in Press.
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            // Trimming here absorbs extra spaces after the verb: "wait   1.5" gives the argument
            // "1.5".
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "press":
                        Press(arg);
                        break;
                    case "tap":
                        Tap(arg);
                        break;
                    case "type":
                        TypeInto(arg);
                        break;
                    case "wait":
                        // The invariant culture makes "0.5" mean half a second on any system
                        // locale; a bad number throws into the catch, which then still settles.
                        Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                        // Returns directly, so wait gets no extra settle time beyond its own.
                        return !Engine.QuitRequested;
                    case "back":
                        output.WriteLine(AndroidPlugins.PressBack() ? "pressed back" : "back: no page is open");
                        break;
                    // Show, moves, help and unknown verbs return before the settle step, so
                    // reading state never advances the game.
                    case "show":
                        Show();
                        return true;
                    case "moves":
                        Moves();
                        return true;
                    case "help":
                        output.WriteLine("commands: press NAME | tap POINT (1-24, bar, off) | type FIELD TEXT | back | wait SECONDS | show | moves | quit");
                        return true;
                    default:
                        output.WriteLine("unknown command: " + verb + " (try help)");
                        return true;
                }
            }
            catch (Exception e)
            {
                while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                // The loop above has unwrapped reflection's TargetInvocationException, so the
                // game's own message is printed; falling through means a failed command still gets
                // its settle time.
                output.WriteLine("error: " + e.Message);
                Console.Error.WriteLine("[host] " + line + ": " + e);
            }
            // Press, tap, type, back and failed commands reach here; a false result ends Program's
            // read loop once the game has asked to quit.
            Engine.Run(SettleSeconds);
            return !Engine.QuitRequested;
        }

        // ---------------------------------------------------------------- press

        /// <summary>
        /// The buttons a player can see: active, and not on a screen that its screen manager has
        /// hidden (one still playing its closing animation).
        /// </summary>
        public static List<Button> ActiveButtons()
        {
            // The list keeps FindObjectsOfType's order, which decides what "NAME N" picks in
            // Press.
            return UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.gameObject.activeInHierarchy && !OnHiddenScreen(b)).ToList();
        }

        /// <summary>
        /// A component counts as hidden when any ancestor holding a BaseScreen sits under a
        /// ScreenManager whose Shown collection lacks that screen; walking up the whole chain
        /// covers nested screens.
        /// </summary>
        static bool OnHiddenScreen(Component c)
        {
            var screenType = FindType("Zalnorel.Backgammon.UI.BaseScreen");
            var managerType = FindType("Zalnorel.Backgammon.UI.ScreenManager");
            for (var t = c.transform; t != null; t = t.parent)
            {
                var screen = t.GetComponent(screenType);
                // A root object has no parent to search from; starting the search at the parent
                // keeps a screen from being taken as its own manager.
                if (screen == null || t.parent == null) continue;
                var manager = t.parent.GetComponentInParent(managerType);
                // Shown is read by reflection, and Contains compares the screen by reference.
                if (manager != null && !((IEnumerable)Get(manager, "Shown")).Cast<object>().Contains(screen)) return true;
            }
            return false;
        }

        /// <summary>
        /// Presses the active button with this GameObject name (or, failing that, this label), as a
        /// tap on it. "NAME N" picks the Nth of several buttons with the same name. With no such
        /// button, flips the active toggle of that name or label.
        /// </summary>
        public bool Press(string name)
        {
            int index = 1;
            var parts = name.Split(' ');
            // A trailing number is split off only when there are several words and it is positive:
            // "Play 2" gives name "Play", index 2; "2" alone or "Play 0" stays the whole name.
            if (parts.Length > 1 && int.TryParse(parts[parts.Length - 1], out int n) && n > 0)
            {
                index = n;
                name = string.Join(" ", parts.Take(parts.Length - 1));
            }
            var buttons = ActiveButtons();
            // Three passes, each used only when the one before found nothing: exact object name,
            // object name ignoring case, then label text ignoring case; an exact match therefore
            // hides case variants.
            var matches = buttons.Where(b => b.gameObject.name == name).ToList();
            if (matches.Count == 0) matches = buttons.Where(b => string.Equals(b.gameObject.name, name, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 0) matches = buttons.Where(b => string.Equals(LabelText(b), name, StringComparison.OrdinalIgnoreCase)).ToList();
            // Too few matches, including none, falls back to a toggle searched by the stripped
            // name, with the index ignored; "Play 3" with two Play buttons tries a toggle "Play".
            if (matches.Count < index)
            {
                var toggle = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.gameObject.activeInHierarchy && !OnHiddenScreen(t)
                    && (string.Equals(t.gameObject.name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(LabelText(t), name, StringComparison.OrdinalIgnoreCase)));
                // A toggle whose Press returns false falls through to the "no active button"
                // report.
                if (toggle != null && toggle.Press())
                {
                    output.WriteLine("pressed " + toggle.gameObject.name + ": " + (toggle.isOn ? "on" : "off"));
                    return true;
                }
                // Lists the distinct names of visible buttons so the next command can use one of
                // them.
                output.WriteLine("no active button '" + name + "'; active: " + string.Join(", ", buttons.Select(b => b.gameObject.name).Distinct()));
                return false;
            }
            // The index is 1-based.
            var button = matches[index - 1];
            if (!button.Press())
            {
                output.WriteLine("button '" + name + "' is not interactable");
                return false;
            }
            output.WriteLine("pressed " + button.gameObject.name);
            return true;
        }

        /// <summary>
        /// Takes the first TMP_Text on the component's object or its children; null when there is
        /// none, and null never equals a name in the label pass.
        /// </summary>
        static string LabelText(Component b)
        {
            var label = b.GetComponentInChildren<TMP_Text>();
            return label != null ? label.text : null;
        }

        /// <summary>
        /// "NAME TEXT": types into the active input field of that name, as the keyboard would fill
        /// its "Text" label.
        /// </summary>
        public bool TypeInto(string arg)
        {
            // Only the first space splits the field name from the text, so the text keeps its
            // inner spaces: "Email a b" types "a b"; "Email" alone empties the field.
            int space = arg.IndexOf(' ');
            string name = space < 0 ? arg : arg.Substring(0, space);
            // The field is the first active legacy Text named "Text" whose parent has exactly this
            // name; its text is assigned directly.
            var field = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.gameObject.name == "Text"
                && t.transform.parent != null && t.transform.parent.name == name && t.gameObject.activeInHierarchy);
            if (field == null)
            {
                output.WriteLine("no input field '" + name + "'");
                return false;
            }
            field.text = space < 0 ? "" : arg.Substring(space + 1);
            output.WriteLine("typed into " + name);
            return true;
        }

        // ---------------------------------------------------------------- tap

        static Type BoardPositionType => FindType("Zalnorel.Backgammon.BoardPosition");

        /// <summary>The board position for a name: 1-24 or PointN, bar/prison, off/home, or the PositionId name.</summary>
        public static Component FindPosition(string name)
        {
            string id = name.Trim();
            string lower = id.ToLowerInvariant();
            // "7" becomes "Point7"; bar/prison and off/home map only to White's positions, so
            // other positions must be given by their Id.
            if (int.TryParse(id, out int n)) id = "Point" + n;
            else if (lower == "bar" || lower == "prison") id = "WhitePrison";
            else if (lower == "off" || lower == "home") id = "WhiteHome";
            // Matches by Id or object name, ignoring case; the first position found wins.
            var positions = UnityEngine.Object.FindObjectsOfType(BoardPositionType).Cast<Component>();
            return positions.FirstOrDefault(p => string.Equals(Get(p, "Id").ToString(), id, StringComparison.OrdinalIgnoreCase)
                || string.Equals(p.gameObject.name, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A touch at the screen point of the named position's collider, so that InputHandler picks
        /// it by its raycast: it begins in one frame and ends in the next.
        /// </summary>
        public bool Tap(string name)
        {
            var position = FindPosition(name);
            if (position == null)
            {
                output.WriteLine("no board position '" + name + "'");
                return false;
            }
            var collider = position.GetComponent<BoxCollider>();
            // Aims at the BoxCollider's center so InputHandler's raycast hits it; without a
            // collider, the object's own position is used.
            Vector3 world = collider != null ? collider.transform.position + collider.center : position.transform.position;
            var camera = Camera.main;
            // Without a main camera, the world point is passed on unchanged as screen coordinates.
            Vector3 screen = camera != null ? camera.WorldToScreenPoint(world) : world;
            Input.SimulateTouch(new Vector2(screen.x, screen.y));
            // Two frames: the first sees the touch begin, the second sees it end, so the tap is
            // complete before Execute's settle time.
            Engine.Step();
            Engine.Step();
            output.WriteLine("tapped " + Get(position, "Id"));
            return true;
        }

        // ---------------------------------------------------------------- show

        /// <summary>Prints the scene, the shown screens with their texts and buttons, coins, level and the board.</summary>
        public void Show()
        {
            output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            var user = UserInstance();
            if (user != null)
            {
                // Each value goes through the helper at the end of the class, so a failing getter
                // prints "?" instead of aborting Show.
                output.WriteLine("coins: " + Safe(() => Call(user, "GetCoins")) + "  level: " + Safe(() => Call(user, "GetPlayerLevel"))
                    + "  xp: " + Safe(() => Call(user, "GetPlayerCurrentXp")) + "/" + Safe(() => Call(user, "GetPlayerRequiredXp")));
            }

            var managerType = FindType("Zalnorel.Backgammon.UI.ScreenManager");
            // Remembers the roots already printed so their buttons are left out of the loose list
            // at the end.
            var shownScreens = new HashSet<GameObject>();
            foreach (Component manager in UnityEngine.Object.FindObjectsOfType(managerType))
            {
                foreach (Component screen in (IEnumerable)Get(manager, "Shown"))
                {
                    // Null entries and inactive screen objects in Shown are skipped.
                    if (screen == null || !screen.gameObject.activeInHierarchy) continue;
                    shownScreens.Add(screen.gameObject);
                    output.WriteLine("screen: " + screen.gameObject.name);
                    PrintContents(screen.gameObject, "  ");
                }
            }

            // The tutorial's steps live on their own canvas, outside the screen managers.
            var tutorial = GameObject.Find("TutorialCanvas");
            // Printed only when the canvas holds TMP text.
            if (tutorial != null && tutorial.GetComponentsInChildren<TMP_Text>().Length > 0)
            {
                shownScreens.Add(tutorial);
                output.WriteLine("tutorial:");
                PrintContents(tutorial, "  ");
            }

            // Alerts and dialogs live outside the screen managers.
            var alertType = FindType("PresentableCanvas");
            // When the type is absent, both this section and the dialog filter on loose buttons
            // are skipped.
            if (alertType != null)
            {
                foreach (Component alert in UnityEngine.Object.FindObjectsOfType(alertType))
                {
                    output.WriteLine("dialog: " + alert.gameObject.name);
                    PrintContents(alert.gameObject, "  ");
                }
            }

            // The in-match "goal completed" popup lives outside the screen managers too.
            var goalFeedback = FindType("DailyGoalCompletedFeedback");
            // An empty array keeps the loop valid when the popup type is absent.
            foreach (Component feedback in goalFeedback == null ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(goalFeedback))
            {
                // The panel is read by reflection; a missing or inactive panel means no popup is
                // showing.
                var panel = Get(feedback, "panel") as GameObject;
                if (panel == null || !panel.activeInHierarchy) continue;
                output.WriteLine("popup: " + panel.name);
                PrintContents(panel, "  ");
            }

            // Popup panels are not added to shownScreens, so their buttons also appear in this
            // loose list.
            var loose = ActiveButtons().Where(b => !shownScreens.Any(s => b.transform.IsChildOf(s.transform))
                && (alertType == null || b.GetComponentInParent(alertType) == null)).ToList();
            if (loose.Count > 0)
            {
                output.WriteLine("buttons: " + string.Join(", ", loose.Select(b => b.gameObject.name + (b.interactable ? "" : " (locked)"))));
            }

            PrintMatch();
        }

        /// <summary>
        /// TMP texts inside buttons are skipped because ButtonLabel shows them; legacy Text is
        /// printed everywhere, including inside buttons.
        /// </summary>
        void PrintContents(GameObject root, string indent)
        {
            foreach (var text in root.GetComponentsInChildren<TMP_Text>())
            {
                if (text.GetComponentInParent<Button>() != null) continue;
                if (!string.IsNullOrEmpty(text.text)) output.WriteLine(indent + text.gameObject.name + ": " + text.text);
            }
            foreach (var text in root.GetComponentsInChildren<Text>())
            {
                if (!string.IsNullOrEmpty(text.text)) output.WriteLine(indent + text.gameObject.name + ": " + text.text);
            }
            foreach (var image in root.GetComponentsInChildren<Image>())
            {
                // The colour is added only when it is not pure white, which makes tinted or faded
                // pictures visible.
                if (image.sprite != null && image.GetComponentInParent<Button>() == null) output.WriteLine(indent + image.gameObject.name + ": picture " + image.sprite.name + (image.color != Color.white ? " " + image.color : ""));
            }
            var buttons = root.GetComponentsInChildren<Button>();
            if (buttons.Length > 0)
            {
                output.WriteLine(indent + "buttons: " + string.Join(", ", buttons.Select(ButtonLabel)));
            }
        }

        static string ButtonLabel(Button b)
        {
            // Texts equal to the button's own name are dropped, sprites come first, and duplicates
            // are removed: button "Play" with sprite "Icon" and label "Play" prints "Play [Icon]".
            var texts = b.GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t) && t != b.gameObject.name);
            var sprites = b.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name);
            string s = b.gameObject.name;
            var details = sprites.Concat(texts).Distinct().ToList();
            if (details.Count > 0) s += " [" + string.Join(", ", details) + "]";
            if (!b.interactable) s += " (locked)";
            return s;
        }

        void PrintMatch()
        {
            var boardType = FindType("Zalnorel.Backgammon.Board");
            if (boardType == null) return;
            var board = UnityEngine.Object.FindObjectOfType(boardType) as Component;
            // Prints nothing outside a match: no board type, no board, or a board without
            // positions yet.
            if (board == null || Get(board, "boardPositions") == null) return;

            var turn = UnityEngine.Object.FindObjectOfType(FindType("Zalnorel.Backgammon.Turn")) as Component;
            var current = turn != null ? Call(turn, "CurrentPlayer") as Component : null;
            // "-" stands for no current player.
            var line = "turn: " + (current != null ? Get(current, "Color").ToString() : "-");
            if (current != null)
            {
                var rolled = Get(current, "RolledDice") as IEnumerable;
                if (rolled != null) line += "  dice: " + string.Join(" ", rolled.Cast<Component>().Select(d => Get(d, "Value")));
                var used = Get(current, "UsedDice") as IEnumerable;
                if (used != null && used.Cast<object>().Any()) line += "  used: " + string.Join(" ", used.Cast<Component>().Select(d => Get(d, "Value")));
            }
            // The opponent shown is the brain configuration of the BLACK player.
            var black = UnityEngine.Object.FindObjectsOfType(FindType("Zalnorel.Backgammon.Player")).Cast<Component>()
                .FirstOrDefault(p => Get(p, "Color").ToString() == "BLACK");
            var brain = black != null ? Call(black, "GetBrainConfiguration") as UnityEngine.Object : null;
            if (brain != null) line += "  opponent: " + brain.name;
            var cube = UnityEngine.Object.FindObjectOfType(FindType("Zalnorel.Backgammon.DoublingCube")) as Component;
            if (cube != null) line += "  cube: " + Get(cube, "doublingCubeValue") + " (" + Get(cube, "lastPlayerBet") + ")";
            var input = UnityEngine.Object.FindObjectOfType(FindType("Zalnorel.Backgammon.InputHandler")) as Behaviour;
            // "your move" appears while InputHandler is enabled, that is, while taps are accepted.
            if (input != null && input.enabled) line += "  your move";
            var selected = BoardPositionType.GetProperty("Selected").GetValue(null) as Component;
            if (selected != null) line += "  picked: " + Name(selected);
            // While the board is Locked, each moving checker prints its current world position and
            // its target's Id.
            if ((bool)Get(board, "Locked"))
            {
                var moving = Get(board, "movingCheckers") as IDictionary;
                line += "  moving: " + (moving == null ? 0 : moving.Count);
                if (moving != null) foreach (DictionaryEntry e in moving) line += " " + ((Component)e.Key).transform.position + "->" + Get(e.Value, "Id");
            }
            output.WriteLine(line);

            var cells = new List<string>();
            foreach (Component pos in (IEnumerable)Call(board, "GetBoardPositions"))
            {
                int count = (int)Get(pos, "OccupyingCheckersAmount");
                // Empty positions are left out; the owner becomes W, B or "?", as in "Point6=5W".
                if (count == 0) continue;
                string owner = Get(pos, "OccupyingPlayer").ToString();
                cells.Add(Get(pos, "Id") + "=" + count + (owner == "WHITE" ? "W" : owner == "BLACK" ? "B" : "?"));
            }
            // OrderBy is stable, so positions with equal keys keep the board's order.
            output.WriteLine("board: " + string.Join(" ", cells.OrderBy(c => SortKey(c))));
        }

        static int SortKey(string cell)
        {
            string id = cell.Substring(0, cell.IndexOf('='));
            // "Point6=5W" gives 6; "WhiteHome=2W" gives 100 + 9 = 109 and "WhitePrison" 111, so
            // named positions follow point 24, shorter Ids first.
            return id.StartsWith("Point") ? int.Parse(id.Substring(5)) : 100 + id.Length;
        }

        // ---------------------------------------------------------------- moves

        /// <summary>White's legal moves with the dice in hand, as the game's board computes them.</summary>
        public List<(string from, string to)> Moves(bool print = true)
        {
            var result = new List<(string, string)>();
            var boardType = FindType("Zalnorel.Backgammon.Board");
            var board = boardType != null ? UnityEngine.Object.FindObjectOfType(boardType) as Component : null;
            var white = WhitePlayer();
            // Null RolledDice means no roll yet, reported like no match; the empty list is still
            // returned.
            if (board == null || white == null || Get(white, "RolledDice") == null)
            {
                if (print) output.WriteLine("moves: none (no match in progress)");
                return result;
            }
            // Positions change during the animation, so no moves are listed until the board
            // unlocks.
            if ((bool)Get(board, "Locked"))
            {
                if (print) output.WriteLine("moves: wait (checkers moving)");
                return result;
            }
            var dice = Get(white, "RolledDice");
            // The colour is built by parsing "WHITE" into the nested PlayerColor enum, since the
            // type is known only by name.
            var starts = (IEnumerable)Call(board, "GetAvailableStartingPositions", Enum.Parse(FindType("Zalnorel.Backgammon.Player+PlayerColor"), "WHITE"));
            foreach (Component start in starts)
            {
                // Asks for every target reachable from this start with the rolled dice, for the
                // start's occupying player.
                var reachable = (IEnumerable)Call(board, "GetReachablePositionsFrom", start, Get(start, "OccupyingPlayer"), dice);
                foreach (var r in reachable)
                {
                    var to = (Component)Get(r, "position");
                    // Targets the board rejects for this player are dropped.
                    if (!(bool)Call(board, "IsPointAvailable", to, Get(start, "OccupyingPlayer"))) continue;
                    var move = (Name(start), Name(to));
                    // Different dice can reach the same target, so duplicates are removed, keeping
                    // the first-found order.
                    if (!result.Contains(move)) result.Add(move);
                }
            }
            if (print)
            {
                // Prints, for example, "moves: 24->18, bar->20"; each name can be given to tap.
                output.WriteLine("moves: " + (result.Count == 0 ? "none" : string.Join(", ", result.Select(m => m.Item1 + "->" + m.Item2))));
            }
            return result;
        }

        /// <summary>
        /// Reverses FindPosition's aliases: "Point13" becomes "13", WhitePrison "bar", WhiteHome
        /// "off", and any other Id stays as it is.
        /// </summary>
        static string Name(Component position)
        {
            string id = Get(position, "Id").ToString();
            if (id.StartsWith("Point")) return id.Substring(5);
            if (id == "WhitePrison") return "bar";
            if (id == "WhiteHome") return "off";
            return id;
        }

        // ---------------------------------------------------------------- helpers

        public static Component WhitePlayer()
        {
            var playerType = FindType("Zalnorel.Backgammon.Player");
            if (playerType == null) return null;
            // The first player whose Color prints as WHITE; null when there is none.
            return UnityEngine.Object.FindObjectsOfType(playerType).Cast<Component>()
                .FirstOrDefault(p => Get(p, "Color").ToString() == "WHITE");
        }

        public static Component UserInstance()
        {
            var userType = FindType("Zalnorel.Backgammon.User");
            if (userType == null) return null;
            // Null when User has no static Instance property or its value is not a Component.
            var prop = userType.GetProperty("Instance");
            return prop != null ? prop.GetValue(null) as Component : null;
        }

        static string Safe(Func<object> f)
        {
            // Formats with the invariant culture; any exception, including one wrapped by
            // reflection, becomes "?", and a null result becomes an empty string.
            try { return Convert.ToString(f(), CultureInfo.InvariantCulture); }
            catch { return "?"; }
        }
    }
}
