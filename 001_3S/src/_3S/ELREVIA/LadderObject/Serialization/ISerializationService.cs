/*
 * Turns objects into strings and back; the caller picks the result type.
 */
using PELTELOR.ElreVia.Core.Components;
namespace PELTELOR.ELREVIA.LadderObject.Serialization
{
	[ReleasedInterface]
	public interface ISerializationService
	{
		T Deserialize<T>(string st);
		string Serialize(object o);
	}
}
