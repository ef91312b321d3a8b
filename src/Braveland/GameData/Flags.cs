/*
 * String keys that switch on each unit type's special ability, plus a marker attribute. Most keys
 * end in "Enabled". The two arena keys add an ".Arena" suffix, so they stay separate from any
 * story-mode key. StoryAbilities groups four of the keys. FlagAttribute is an empty
 * PropertyAttribute with no fields, so it only marks a serialized field for Unity code that looks
 * for it.
 */
using UnityEngine;

namespace Braveland.GameData
{
	public static class Flags
	{
		public const string ArcherSpecial = "ArcherSpecialEnabled";

		public const string ScoutSpecial = "ScoutSpecialEnabled";

		public const string HealerSpecial_Arena = "HealerSpecialEnabled.Arena";

		public const string FootmanSpecial = "FootmanSpecialEnabled";

		public const string KnightSpecial = "KnightSpecialEnabled";

		public const string ArbalesterSpecial_Arena = "ArbalesterSpecialEnabled.Arena";

		public const string NeophyteSpecial = "NeophyteSpecialEnabled";

		public const string ArcherIceSpecial = "ArcherIceSpecialEnabled";

		public const string SmithSpecial = "SmithSpecialEnabled";

		public const string MonkSpecial = "MonkSpecialEnabled";

		public const string ElementalistSpecial = "ElementalistSpecialEnabled";

		public const string MageSpecial = "MageSpecialEnabled";

		public const string EntSpecial = "EntSpecialEnabled";

		public const string ShipboySpecial = "ShipboySpecialEnabled";

		public const string PirateSpecial = "PirateSpecialEnabled";
		
		public const string PirateGirlSpecial = "PirateGirlSpecialEnabled";
		
		public const string CookSpecial = "CookSpecialEnabled";
		
		public const string PossessedSpecial = "PossessedSpecialEnabled";
		
		public const string CannoneerSpecial = "CannoneerSpecialEnabled";

		public const string ToughGuySpecial = "ToughGuySpecialEnabled";

		/// <summary>
		/// Holds only the archer, scout, footman and knight keys; neither ".Arena" key is in it.
		/// </summary>
		public static readonly string[] StoryAbilities =
		{
			ArcherSpecial, ScoutSpecial, FootmanSpecial, KnightSpecial,
		};
	}

	public class FlagAttribute : PropertyAttribute
	{
	}
}
