// Stand-in for the IDE framework: the scopes of a variable declaration.
namespace PELTELOR.ElreVia.VarDeclObject
{
	public enum VarDeclarationScope
	{
		Local,
		Input,
		Output,
		InOut,
	}

	public interface IVariableDeclaration
	{
		VarDeclarationScope Scope { get; }
	}
}
