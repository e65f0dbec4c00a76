using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Interface of the symbol information service.
	/// </summary>
	[ReleasedInterface]
	public interface ISymbolInformationService2 : ISymbolInformationService {
		/// <summary>
		/// Determines if it is possible to add a pin to a block according to the underlying block's OperatorInformation
		/// </summary>
		/// <param name="targetBlock">the block to add a pin to.</param>
		/// <param name="indexOfPin">the index where the pin is to be added at, eligible indices range from 0 to the number of already existing pins.</param>
		/// <returns>true if the pin can be added, false otherwise.</returns>
		bool CanAddPinForBlock (Block targetBlock, int indexOfPin);

		/// <summary>
		/// Determines if it is possible to remove pins from a block according to the underlying block's OperatorInformation
		/// </summary>
		/// <param name="targetBlock">the block to remove the pins from.</param>
		/// <param name="indicesOfPins">the indices of the pins to be removed.</param>
		/// <returns>true if the pins can be removed, false otherwise.</returns>
		bool CanRemovePinsForBlock (Block targetBlock, int[] indicesOfPins);
	}
}
