using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel {
	/// <summary>
	/// Builder object interface for composed language model parts.
	/// </summary>
	[ReleasedInterface]
	public interface ILanguageModelBuilder2 : ILanguageModelBuilder {
		/// <summary>
		/// Parses code with static prefix.
		/// </summary>
		/// <param name="variables">implicit variables, whose type as containing separator "(): ]"</param>
		ISequenceStatement CreateStaticImplicitVariableDeclarationSnippet(IEnumerable<IImplicitVariable> variables);

		/// <summary>
		/// Parses pragma and propertys of variable declaration snippets.
		/// </summary>
		/// <param name="pragma">pragma has restrictions on max length and bracket position</param>
		IStatement CreatePragmaStatement(string pragma);
	}
}
