/*
 * Lists the known room-type names as string constants, an ordered array of them and a map from
 * each name to its position.
 */
namespace Dorvomex.Utils;

using System.Collections.Generic;

public static class RoomFunctions
{
	//Type of room
	public const string Circulation = nameof(Circulation);
	/// <summary>
	/// As with all twelve constants, nameof makes the value equal its identifier, so Living is
	/// "Living".
	/// </summary>
	public const string Living = nameof(Living);
	public const string Bed = nameof(Bed);
	public const string Bath = nameof(Bath);
	public const string WC = nameof(WC);
	public const string Storage = nameof(Storage);
	public const string Kitchen = nameof(Kitchen);
	public const string WalkInCloset = nameof(WalkInCloset);
	public const string FuseBox = nameof(FuseBox);
	public const string Shaft = nameof(Shaft);
	public const string VerticalCirculation = nameof(VerticalCirculation);
	public const string Solid = nameof(Solid);

	public static string[] Known = new string[]{
		Circulation,
		Living,
		Bed,
		Bath,
		WC,
		Storage,
		Kitchen,
		WalkInCloset,
		FuseBox,
		Shaft,
		VerticalCirculation,
		Solid,
		};

	/// <summary>
	/// Values match positions in Known, so KnownIndexes[Bath] is 3 and Known[3] is Bath; an
	/// unlisted name throws on indexer lookup.
	/// </summary>
	public static Dictionary<string, int> KnownIndexes = new Dictionary<string, int>()
	{
  { Circulation, 0},
  { Living, 1},
  { Bed, 2},
  { Bath, 3},
  { WC, 4},
  { Storage, 5},
  { Kitchen, 6},
  { WalkInCloset, 7},
  { FuseBox, 8},
  { Shaft, 9},
  { VerticalCirculation, 10},
  { Solid, 11}
};
}
