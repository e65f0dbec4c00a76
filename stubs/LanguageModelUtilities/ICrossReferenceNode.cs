// Stand-in for the IDE framework: one place in an object's text where a symbol is referenced.
namespace PELTELOR.ElreVia.LanguageModelUtilities
{
	public interface ICrossReferenceNode
	{
		int PositionOffset { get; }

		int Length { get; }
	}
}
