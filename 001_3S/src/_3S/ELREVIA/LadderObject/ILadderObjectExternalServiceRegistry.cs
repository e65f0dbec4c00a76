using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;

namespace _3S.ELREVIA.LadderObject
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
