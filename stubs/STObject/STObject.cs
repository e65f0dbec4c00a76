// Stand-in for the IDE framework: an ST implementation object and its text document. The stand-in holds the text.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.STObject
{
	public interface ITextDocument
	{
		string Text { get; set; }

		int LineCount { get; }

		/// <summary>The length of a line (counted from 0), without its line break.</summary>
		int GetLineLength(int line);

		/// <summary>The generator of the position ids in the text.</summary>
		void SetUniqueIdGenerator(IUniqueIdGenerator generator);
	}

	public interface ISTImplementationObject
	{
		ITextDocument TextDocument { get; }
	}

	/// <summary>An ST implementation object that is its own text document.</summary>
	public sealed class STImplementationObject : ISTImplementationObject, ITextDocument
	{
		public ITextDocument TextDocument => this;

		public string Text { get; set; } = string.Empty;

		public int LineCount => Lines.Length;

		public int GetLineLength(int line) => Lines[line].Length;

		private string[] Lines => (Text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);

		public IUniqueIdGenerator UniqueIdGenerator { get; private set; }

		public void SetUniqueIdGenerator(IUniqueIdGenerator generator)
		{
			UniqueIdGenerator = generator;
		}
	}
}
