using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Static utility class for identifier generation.</summary>
	[ReleasedClass]
	public static class ShortId
	{
		/// <summary>Generates an eight-character identifier from an alphabet of sixty-four ASCII characters.</summary>
		/// <returns>Randomly generated short string identifier.</returns>
		public static string Generate()
		{
			// Each of the 8 characters is picked from 64 symbols, giving 64^8 possible
			// identifiers; uniqueness is not checked here.
			var buffer = new char[8];
			for (var i = 0; i < buffer.Length; i++)
			{
				// The upper bound of Next is exclusive, so indices run from 0 to 63.
				var randomIndex = s_random.Next(0, Alphabet.Length);
				buffer[i] = Alphabet[randomIndex];
			}
			return new string(buffer);
		}

		/// <summary>The shared Random object used for random generation.</summary>
		private static readonly Random s_random = new Random();

		/// <summary>The alphabet of characters used for random generation.</summary>
		private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_-";
	}
}
