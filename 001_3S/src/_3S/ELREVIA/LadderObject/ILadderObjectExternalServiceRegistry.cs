using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>Interface for external services.</summary>
	[ReleasedInterface]
	public interface ILadderObjectExternalServiceRegistry
	{
		/// <summary>Registers an object instance as external service module.</summary>
		/// <param name="service">The instance to register for services.</param>
		void RegisterExternalService(object service);
	}
}
