using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
	/// <summary>Simple wrapper class to hold all language model service parameter in one object and reduce the number of parameters.</summary>
	[ReleasedClass]
	public class LanguageModelServiceParams
	{
		/// <summary>The language model builder.</summary>
		public ILanguageModelBuilder6 Builder { get; set; }

		/// <summary>The owner object name.</summary>
		public string OwnerObjectName { get; set; }

		/// <summary>The owner object type.</summary>
		public OwnerObjectType OwnerObjectType { get; set; }

		/// <summary>The locus.</summary>
		public ILocus Locus { get; set; }

		/// <summary>The language model params.</summary>
		public LanguageModelParams LanguageModelParams { get; set; }

		/// <summary>Wether or not the parent object is a function block or not.</summary>
		public bool ParentObjectIsFunctionBlock { get; set; } = false;
	}
}
