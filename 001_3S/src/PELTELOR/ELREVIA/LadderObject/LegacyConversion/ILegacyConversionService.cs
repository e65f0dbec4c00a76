using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LegacyConversion
{
	/// <summary>
	/// Interface of the legacy conversion service
	/// </summary>
	[ReleasedInterface]
	public interface ILegacyConversionService
	{
		/// <summary>
		/// Converts a legacy LD object to the new structure.
		/// </summary>
		/// <param name="projectHandle">The project handle.</param>
		/// <param name="objectGuid">The guid of the object (e.g. POU, Transition, Action, ...) to convert.</param>
		/// <returns>The parsed data model of all networks which will be build on a single ladder object</returns>
		LadderDataModel[] Convert(int projectHandle, System.Guid objectGuid);

		/// <summary>
		/// Checks whether an legacy object can be converted.
		/// </summary>
		/// <param name="projectHandle">The project handle.</param>
		/// <param name="objectGuid">The guid of the object (e.g. POU, Transition, Action, ...) to check.</param>
		/// <returns>True if the object can be converted, else false.</returns>
		bool CanConvert(int projectHandle, System.Guid objectGuid);

		/// <summary>
		/// inject a LadderDataModel into Storage
		/// </summary>
		/// <param name="projectHandle">The project handle.</param>
		/// <param name="objectGuid">The guid of the object (e.g. POU, Transition, Action, ...) to check.</param>
		/// <param name="dataModels">dataModel to inject into Storage</param>
		void Inject(int projectHandle, System.Guid objectGuid, LadderDataModel[] dataModels);
	}
}
