// Stand-in for the IDE framework: the refactoring operations that the IDE hands to an object for its cross references.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.Refactoring
{
	public interface IRefactoringOperation
	{
	}

	public interface IRefactoringRenameOperation : IRefactoringOperation
	{
		string OldName { get; }

		string NewName { get; }
	}

	public interface IRefactoringRenameSignatureOperation : IRefactoringRenameOperation
	{
		ISignature Signature { get; }
	}

	public enum AddCallParameterMode
	{
		NoDefault,
		DefaultValue,
	}

	public interface IRefactoringAddVariableOperation : IRefactoringOperation
	{
		string Name { get; }

		IVariableDeclaration VariableDeclaration { get; }

		AddCallParameterMode CallParameterMode { get; }

		string DefaultParameterValue { get; }
	}

	public interface IRefactoringRemoveVariableOperation : IRefactoringOperation
	{
	}

	/// <summary>The references in one position of an object, each with the operation to apply to it.</summary>
	public interface ICrossRefCollection : IEnumerable<ICrossReferenceNode>
	{
		IRefactoringOperation this[ICrossReferenceNode node] { get; }
	}

	/// <summary>
	/// An object whose text the IDE's refactoring changes: the object of a project, and its references, each
	/// collection under the position id it stands at.
	/// </summary>
	public interface IRefactorableObject
	{
		bool PerformRefactoring(int projectHandle, Guid objectGuid, IDictionary<long, ICrossRefCollection> crossReferences);
	}
}
