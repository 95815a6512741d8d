/*
 * Holds a serializable board snapshot as two parallel arrays of BoardSize entries, a checker count
 * and an owning color per position, indexed by the integer value of BoardPosition.PositionId.
 * Indices 0 to 23 are points, and the home and prison slots are read through the enum. An instance
 * starts empty, is copied from a live Board or from another BoardData, or comes from static
 * factories. These factories lay out the standard opening, build fixed test layouts from parallel
 * static tables, or parse a layout from a text resource. The color helpers map a player to its own
 * home or prison slot.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;


namespace  Zalnorel.Backgammon.Persistence
{
	// Serializable class with board's data.
	// This is the class that gets passed on to the Save and Load managers.
	[Serializable]
	public class BoardData
	{
		// Public fields
		public const int BoardSize = 28;
		/// <summary>
		/// The parser accepts point lines only for indices 0 to 23 and slot-count lines only for
		/// indices above 23.
		/// </summary>
		public const int Points = 24;
		/// <summary>
		/// Owner of each position; entry i pairs with amountArray[i].
		/// </summary>
		public Player.PlayerColor[] colorArray;
		/// <summary>
		/// Checker count per position; the count properties read single home or prison entries from
		/// it.
		/// </summary>
		public int[] amountArray;
		#region Public Properties

		// Amount of white checkers imprisioned
		public int ImprisionedWhiteCheckers { get { return amountArray[(int)BoardPosition.PositionId.WhitePrison]; } }

		// Amount of black checkers imprisioned
		public int ImprisionedBlackCheckers { get { return amountArray[(int)BoardPosition.PositionId.BlackPrison]; } }

		// Amount of white checkers delivered
		public int DeliveredWhiteCheckers { get { return amountArray[(int)BoardPosition.PositionId.WhiteHome]; } }

		// Amount of Black checkers delivered
		public int DeliveredBlackCheckers { get { return amountArray[(int)BoardPosition.PositionId.BlackHome]; } }

		#endregion
		// Static methods

		public static BoardPosition.PositionId GetHomePosition(Player.PlayerColor player)
		{
			// If white player is playing
			if (player == Player.PlayerColor.WHITE)
			{
				return BoardPosition.PositionId.WhiteHome;
			}
			// Black player
			else
			{
				// Any color other than WHITE, including NONE, maps to the black slot; the same
				// holds for GetPrisonPosition.
				return BoardPosition.PositionId.BlackHome;
			}
		}

		public static BoardPosition.PositionId GetPrisonPosition(Player.PlayerColor player)
		{
			// If white player is playing
			if (player == Player.PlayerColor.WHITE)
			{
				return BoardPosition.PositionId.WhitePrison;
			}
			// Black player
			else
			{
				return BoardPosition.PositionId.BlackPrison;
			}
		}

		/// <summary>
		/// Every amount starts at zero and every color at the enum's default value; the factories
		/// overwrite only the entries they list.
		/// </summary>
		public BoardData()
		{
			colorArray = new Player.PlayerColor[BoardSize];
			amountArray = new int[BoardSize];
		}

		// Constructor that gets a board and copies the statistics from its points in the new instance
		// Note: this serializable class does not inherit from anything, it doesn't have access to anything related to the board.
		public BoardData(Board board)
		{
			// initialize arrays
			colorArray = new Player.PlayerColor[BoardSize];
			amountArray = new int[BoardSize];

			// loop through all the board positions, initializing arrays.
			for (int i = 0; i < BoardSize; ++i)
			{
				// The cast relies on PositionId values matching array indices 0 to BoardSize-1, so
				// each slot lands in its own entry.
				BoardPosition thisPosition = board.GetPoint((BoardPosition.PositionId)i);

				amountArray[i] = thisPosition.OccupyingCheckersAmount;
				colorArray[i] = thisPosition.OccupyingPlayer;
			}
		}

		// Copy constructor
		public BoardData(BoardData data)
		{
			// New arrays are sized from the source rather than BoardSize, so the copy can be
			// changed without touching the original.
			colorArray = new Player.PlayerColor[data.colorArray.Length];
			Array.Copy(data.colorArray, colorArray, data.colorArray.Length);

			amountArray = new int[data.amountArray.Length];
			Array.Copy(data.amountArray, amountArray, data.amountArray.Length);
		}

		// Standard starting layout of the checkers.
		public static BoardData GetStartingConfiguration()
		{
			BoardData data = new BoardData();
			// The three Starting tables are parallel: entry i gives a position, its count and its
			// color.
			int dataLength = StartingPositions.Length;
			for (int i = 0; i < dataLength; ++i)
			{
				// Traced through the tables, white gets 2+5+3+5 = 15 on 0, 11, 16 and 18, and
				// black gets 5+3+5+2 = 15 on 5, 7, 12 and 23.
				data.amountArray[StartingPositions[i]] = StartingQuantities[i];
				// Home and prison entries keep the default color here, while every other listed
				// position takes its color from the table.
				if (StartingPositions[i] != (int)BoardPosition.PositionId.BlackHome && StartingPositions[i] != (int)BoardPosition.PositionId.BlackPrison &&
					StartingPositions[i] != (int)BoardPosition.PositionId.WhiteHome && StartingPositions[i] != (int)BoardPosition.PositionId.WhitePrison)
				{
					data.colorArray[StartingPositions[i]] = StartingPositionsColors[i];
				}
			}
			return data;
		}

		public static BoardData GetTestConfiguration()
		{
			BoardData data = new BoardData();
			// The loop length comes from the positions table, and each entry pairs with the same
			// index in the quantity and color tables; for example, index 23 receives 15 white
			// checkers.
			int dataLength = StartingPositionsTest.Length;
			for (int i = 0; i < dataLength; ++i)
			{
				data.amountArray[StartingPositionsTest[i]] = StartingQuantitiesTest[i];
				data.colorArray[StartingPositionsTest[i]] = StartingPositionsColorsTest[i];
			}
			return data;
		}

		public static void GetTestConfiguration(string testBoard, out BoardData boardData, out Player.PlayerColor currentPlayer, out int[] dice)
		{
			// The out values are set first, so a file with no CP line leaves currentPlayer as NONE
			// and a file with no D line leaves dice null.
			dice = null;
			boardData = null;
			currentPlayer = Player.PlayerColor.NONE;

			if (testBoard == null)
			{
				throw new ArgumentNullException("testBoard");
			}
			string assetPath = "Data/TestBoards/" + testBoard;
			// Resources.Load returns null when no asset exists at that path, and the next check
			// turns that into FileNotFoundException.
			TextAsset boardInfo = Resources.Load<TextAsset>(assetPath);

			if (boardInfo == null)
			{
				throw new FileNotFoundException(assetPath);
			}

			BoardData data = new BoardData();
			using (StringReader reader = new StringReader(boardInfo.text))
			{
				// The text is read line by line until Peek reports the end; lines that are empty
				// after trimming are skipped.
				while (reader.Peek() > -1)
				{
					var line = reader.ReadLine();
					line = line?.Trim();

					if (string.IsNullOrEmpty(line))
					{
						continue;
					}

					// Because the line is split on single spaces, the token count picks the
					// format: two tokens mean CP or a special slot, three mean D or a point, and
					// any other count is ignored.
					string[] split = line.Split(' ');
					if (split.Length == 2)
					{
						// CP W or CP B sets the player to move, and any other value throws.
						if (split[0] == "CP")
						{
							string cp = split[1];
							if (cp == "W")
							{
								currentPlayer = Player.PlayerColor.WHITE;
							}
							else if (cp == "B")
							{
								currentPlayer = Player.PlayerColor.BLACK;
							}
							else
							{
								throw new ArgumentException("CurrentPlayer is " + cp);
							}
						}
						else
						{
							// A line holding an index and a count sets a home or prison amount
							// only; int.Parse throws FormatException on a non-numeric token.
							int black = int.Parse(split[0]);
							int quantity = int.Parse(split[1]);
							// Only indices from 24 up to the value of BlackPrison pass; for
							// example, 5 3 throws.
							if (black <= 23 ||
								black > (int)BoardPosition.PositionId.BlackPrison)
							{
								throw new IndexOutOfRangeException("Special Index cannot be " + black);
							}

							data.amountArray[black] = quantity;
						}
					}

					if (split.Length == 3)
					{
						if (split[0] == "D")
						{
							int first = int.Parse(split[1]);
							int second = int.Parse(split[2]);
							// For example, D 3 5 yields dice {3, 5}.
							dice = new int[] { first, second };
						}
						else
						{
							int index = int.Parse(split[0]);
							int quantity = int.Parse(split[1]);
							// Any color token other than W, lowercase w included, reads as BLACK;
							// for example, 7 2 B puts two black checkers on point 7.
							Player.PlayerColor player = split[2] == "W" ? Player.PlayerColor.WHITE : Player.PlayerColor.BLACK;

							if (index < 0 || index >= Points)
							{
								throw new IndexOutOfRangeException("Point Index cannot be " + index);
							}

							data.amountArray[index] = quantity;
							data.colorArray[index] = player;
						}
					}
				}
			}

			// Don't leave me hanging
			data.colorArray[(int)BoardPosition.PositionId.WhiteHome] = Player.PlayerColor.WHITE;
			// After parsing, each home and prison slot gets its owner's color no matter what the
			// file says, so the counts set by two-token lines always carry a color.
			data.colorArray[(int)BoardPosition.PositionId.BlackHome] = Player.PlayerColor.BLACK;
			data.colorArray[(int)BoardPosition.PositionId.WhitePrison] = Player.PlayerColor.WHITE;
			data.colorArray[(int)BoardPosition.PositionId.BlackPrison] = Player.PlayerColor.BLACK;

			// This assignment is reached only after parsing succeeds, so any exception leaves
			// boardData null.
			boardData = data;
		}

		public static BoardData GetPlayerOutOfMovesTestConfiguration()
		{
			BoardData data = new BoardData();
			// This layout puts 15 white checkers on 0 and black on points 1 to 5 with 2 each plus
			// 5 on point 6, so black totals 2×5+5 = 15.
			int dataLength = PlayerOutOfMovesPositionsTest.Length;
			for (int i = 0; i < dataLength; ++i)
			{
				data.amountArray[PlayerOutOfMovesPositionsTest[i]] = PlayerOutOfMovesQuantitiesTest[i];
				data.colorArray[PlayerOutOfMovesPositionsTest[i]] = PlayerOutOfMovesColorsTest[i];
			}
			return data;
		}

		public static BoardData GetLoseGameTestConfiguration()
		{
			BoardData data = new BoardData();
			// This layout puts 15 black checkers on position 0 and 15 white checkers on position
			// 1.
			int dataLength = LoseGamePositionsTest.Length;
			for (int i = 0; i < dataLength; ++i)
			{
				data.amountArray[LoseGamePositionsTest[i]] = LoseGameQuantitiesTest[i];
				data.colorArray[LoseGamePositionsTest[i]] = LoseGameColorsTest[i];
			}
			return data;
		}

		private static int[] StartingPositions = { 0, 5, 7, 11, 12, 16, 18, 23 };
		private static int[] StartingQuantities = { 2, 5, 3, 5, 5, 3, 5, 2 };
		private static Player.PlayerColor[] StartingPositionsColors = { Player.PlayerColor.WHITE,
																		Player.PlayerColor.BLACK,
																		Player.PlayerColor.BLACK,
																		Player.PlayerColor.WHITE,
																		Player.PlayerColor.BLACK,
																		Player.PlayerColor.WHITE,
																		Player.PlayerColor.WHITE ,
																		Player.PlayerColor.BLACK };

		private static int[] StartingPositionsTest = { 7, 3, 4, 5, 23 };
		private static int[] StartingQuantitiesTest = { 2, 5, 3, 5, 15 };
		private static Player.PlayerColor[] StartingPositionsColorsTest = {
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.WHITE,
																	Player.PlayerColor.WHITE,
																  };

		private static int[] PlayerOutOfMovesPositionsTest = { 0, 1, 2, 3, 4, 5, 6 };
		private static int[] PlayerOutOfMovesQuantitiesTest = { 15, 2, 2, 2, 2, 2, 5 };
		private static Player.PlayerColor[] PlayerOutOfMovesColorsTest = {
																	Player.PlayerColor.WHITE,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.BLACK,
																  };

		private static int[] LoseGamePositionsTest = { 0, 1 };
		private static int[] LoseGameQuantitiesTest = { 15, 15 };
		private static Player.PlayerColor[] LoseGameColorsTest = {
																	Player.PlayerColor.BLACK,
																	Player.PlayerColor.WHITE,
																  };
	}
}
