using System;
using System.IO;
using Backgammon.Host;
using UnityEngine;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.AI;

namespace Backgammon.Tests
{
    /// <summary>
    /// A match table composed in code, as the game scene holds it: a Board with its 24 points, two
    /// prisons and two homes, a checker prefab, dice, a turn manager and two players. Start() runs
    /// the game's own Board.StartGame and waits until every checker has been placed.
    /// </summary>
    public sealed class BoardFixture
    {
        public GameObject Root;
        public Board Board;
        public Turn Turn;
        public Dice Dice;
        public Player White;
        public Player Black;
        public string DataPath;

        /// <summary>
        /// Resets the engine and points the game's data at a fresh folder; the brains are the
        /// players' configurations (null keeps a human brain). beforeScene runs before the table
        /// is composed, as the launch flow (sign-in, title data) runs before the game scene.
        /// </summary>
        public static BoardFixture Build(PlayerBrainConfiguration whiteBrain, PlayerBrainConfiguration blackBrain, Action beforeScene = null)
        {
            Engine.Reset();
            var f = new BoardFixture();
            f.DataPath = Path.Combine(Path.GetTempPath(), "bg-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(f.DataPath);
            Environment.SetEnvironmentVariable("BACKGAMMON_DATA", f.DataPath);
            if (beforeScene != null)
                beforeScene();
            // A brain chosen by an earlier menu flow would replace the players' own (static).
            PlayerAIManager.SetPlayerAI(Player.PlayerColor.WHITE, null);
            PlayerAIManager.SetPlayerAI(Player.PlayerColor.BLACK, null);

            // Composed inactive and woken at the end, as a scene is loaded: every reference is in
            // place before the first Awake.
            f.Root = SceneKit.Obj("Game");
            f.Root.SetActive(false);
            var root = f.Root.transform;

            // The board looks the checker art up on the selected location (a root object, as it
            // outlives the scene).
            var locations = SceneKit.Obj("LocationGoalManager");
            var location = ScriptableObject.CreateInstance<Location>();
            location.name = "TestLocation";
            SceneKit.Set(SceneKit.Add<LocationGoalManager>(locations), "_selectedLocation", location);

            // Prefabs sit under an inactive holder, so the templates never run.
            var prefabs = SceneKit.Obj("Prefabs", root);
            prefabs.SetActive(false);
            Checker checkerPrefab = BuildCheckerPrefab(prefabs.transform);

            var boardGo = SceneKit.Obj("Board", root);
            f.Board = SceneKit.Add<Board>(boardGo);
            f.Turn = SceneKit.Add<Turn>(SceneKit.Obj("Turn", root));
            f.Dice = BuildDice(root, f.Turn);

            f.White = BuildPlayer(root, "WhitePlayer", Player.PlayerColor.WHITE, whiteBrain, f);
            f.Black = BuildPlayer(root, "BlackPlayer", Player.PlayerColor.BLACK, blackBrain, f);
            f.Turn.players = new[] { f.Black, f.White };

            // White's points run along the near side (z < 0), black's along the far side.
            for (int i = 0; i < 24; i++)
            {
                float x = i < 12 ? 11 - i : i - 12;
                float z = i < 12 ? -3f : 3f;
                var pointGo = SceneKit.Obj("Point" + (i + 1), boardGo.transform, new Vector3(x, 0, z));
                if (i >= 12)
                    pointGo.transform.localRotation = Quaternion.Euler(0, 180, 0);
                var point = SceneKit.Add<Point>(pointGo);
                SceneKit.Set(point, "id", (BoardPosition.PositionId)i);
            }

            var whitePrison = BuildPrison(boardGo.transform, Player.PlayerColor.WHITE, BoardPosition.PositionId.WhitePrison, f.Board, f.White);
            var blackPrison = BuildPrison(boardGo.transform, Player.PlayerColor.BLACK, BoardPosition.PositionId.BlackPrison, f.Board, f.Black);
            var whiteHome = BuildHome(boardGo.transform, Player.PlayerColor.WHITE, BoardPosition.PositionId.WhiteHome, f.Board);
            var blackHome = BuildHome(boardGo.transform, Player.PlayerColor.BLACK, BoardPosition.PositionId.BlackHome, f.Board);

            SceneKit.Set(f.Board, "checkerPrefab", checkerPrefab);
            SceneKit.Set(f.Board, "whitePrison", whitePrison);
            SceneKit.Set(f.Board, "blackPrison", blackPrison);
            SceneKit.Set(f.Board, "whiteHome", whiteHome);
            SceneKit.Set(f.Board, "blackHome", blackHome);
            SceneKit.Set(f.Board, "whitePlayer", f.White);
            SceneKit.Set(f.Board, "blackPlayer", f.Black);
            // Both players hear the lock changes, as the scene wires them.
            var white = f.White;
            var black = f.Black;
            SceneKit.On<bool>(f.Board, "OnLocked", locked => white.BoardLocked(locked));
            SceneKit.On<bool>(f.Board, "OnLocked", locked => black.BoardLocked(locked));

            f.Root.SetActive(true);
            // Awake and Start of everything.
            Engine.Step();
            return f;
        }

        /// <summary>
        /// Lays out the checkers through Board.StartGame and steps until all 30 stand on the board.
        /// </summary>
        public void Start(Zalnorel.Backgammon.Persistence.GameData game)
        {
            Board.StartGame(game);
            bool placed = Engine.RunUntil(() => CountOnBoard() == 30 && !Board.Locked, 20f);
            if (!placed)
                throw new InvalidOperationException("checkers were not placed: " + CountOnBoard());
            // The placing animation speeds the checkers up for their first second.
            Engine.Run(1.5f);
        }

        public int CountOnBoard()
        {
            int total = 0;
            foreach (var p in Board.GetBoardPositions())
                total += p.OccupyingCheckersAmount;
            return total;
        }

        public BoardPosition At(BoardPosition.PositionId id)
        {
            return Board.GetPoint(id);
        }

        static Checker BuildCheckerPrefab(Transform parent)
        {
            var go = SceneKit.Obj("Checker", parent);
            var spriteGo = SceneKit.Obj("Sprite", go.transform);
            var sprite = SceneKit.Add<SpriteRenderer>(spriteGo);
            var canMove = SceneKit.Obj("HighlightCanMove", go.transform);
            SceneKit.Add<ParticleSystem>(canMove);
            canMove.SetActive(false);
            var wild = SceneKit.Obj("HighlightWildDice", go.transform);
            wild.SetActive(false);
            var highlight = SceneKit.Obj("Highlight", go.transform);
            highlight.SetActive(false);
            var trail = SceneKit.Obj("Trail", go.transform);

            SceneKit.Add<Animation>(go);
            var checker = SceneKit.Add<Checker>(go);
            var visual = SceneKit.Add<Zalnorel.Backgammon.Locations.CheckerVisual>(go);
            SceneKit.Set(visual, "sprite", sprite);
            SceneKit.Set(checker, "highlight", highlight);
            SceneKit.Set(checker, "highlightCanMove", canMove);
            SceneKit.Set(checker, "highlightWildDice", wild);
            SceneKit.Set(checker, "trail", trail);
            SceneKit.Set(checker, "visualParent", spriteGo);
            checker.moveSpeed = 40f;
            return checker;
        }

        static Dice BuildDice(Transform root, Turn turn)
        {
            var diceGo = SceneKit.Obj("Dice", root);
            var dice = SceneKit.Add<Dice>(diceGo);
            var dies = new Die[2];
            for (int i = 0; i < 2; i++)
            {
                var dieGo = SceneKit.Obj("Die" + (i + 1), diceGo.transform);
                SceneKit.Add<Animation>(dieGo);
                dies[i] = SceneKit.Add<Die>(dieGo);
                var faces = new GameObject[6];
                for (int v = 0; v < 6; v++)
                    faces[v] = SceneKit.Obj("Face" + (v + 1), dieGo.transform);
                SceneKit.Set(dies[i], "faces", faces);
            }
            SceneKit.Set(dice, "dice", dies);
            SceneKit.Set(dice, "turnManager", turn);
            return dice;
        }

        static Player BuildPlayer(Transform root, string name, Player.PlayerColor color, PlayerBrainConfiguration brain, BoardFixture f)
        {
            var go = SceneKit.Obj(name, root);
            var player = SceneKit.Add<Player>(go);
            if (brain == null)
                brain = ScriptableObject.CreateInstance<HumanBrainConfiguration>();
            SceneKit.Set(player, "color", color);
            SceneKit.Set(player, "brainConfiguration", brain);
            SceneKit.Set(player, "turnManager", f.Turn);
            SceneKit.Set(player, "board", f.Board);
            SceneKit.Set(player, "dice", f.Dice);
            return player;
        }

        static Prison BuildPrison(Transform board, Player.PlayerColor color, BoardPosition.PositionId id, Board b, Player owner)
        {
            var go = SceneKit.Obj(id.ToString(), board, new Vector3(5.5f, 0, color == Player.PlayerColor.WHITE ? -1 : 1));
            var prison = SceneKit.Add<Prison>(go);
            SceneKit.Set(prison, "id", id);
            SceneKit.Set(prison, "player", color);
            SceneKit.Set(prison, "board", b);
            SceneKit.Set(prison, "playerObj", owner);
            return prison;
        }

        static Home BuildHome(Transform board, Player.PlayerColor color, BoardPosition.PositionId id, Board b)
        {
            var go = SceneKit.Obj(id.ToString(), board, new Vector3(13, 0, color == Player.PlayerColor.WHITE ? -3 : 3));
            var home = SceneKit.Add<Home>(go);
            var stored = new GameObject[15];
            for (int i = 0; i < 15; i++)
            {
                stored[i] = SceneKit.Obj("Stored" + (i + 1), go.transform, new Vector3(0, 0, i * 0.1f));
                stored[i].SetActive(false);
            }
            SceneKit.Set(home, "id", id);
            SceneKit.Set(home, "player", color);
            SceneKit.Set(home, "board", b);
            SceneKit.Set(home, "storedCheckers", stored);
            return home;
        }
    }
}
