using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ELREVIA.LadderObject
{
	/// <summary>A self-encapsulating segment of a ladder program.</summary>
	[DebuggerDisplay("Network [{Id}]")]
	[ReleasedClass]
	public sealed class Network
	{
		/// <summary>Constructor.</summary>
		/// <param name="id">Network ID. null means auto-generate as ShortId.</param>
		/// <param name="title">Network title. null means no title.</param>
		/// <param name="comment">Network comment. null means no comment.</param>
		/// <param name="label">Network label. null means no label.</param>
		/// <param name="outCommented">Whether this network is commented out.</param>
		/// <param name="sequence">The sequence of elements. null is interpreted as empty sequence.</param>
		public Network(string id, string title, string comment, string label, bool outCommented, Sequence sequence)
		{
			// A generated Id is random, so two Networks built with a null id get different ids
			// that differ on every run.
			Id = id ?? ShortId.Generate();
			Title = title ?? string.Empty;
			Comment = comment ?? string.Empty;
			// The label is trimmed because it may be a jump target and is matched against a Jump
			// target, which is trimmed the same way.
			Label = label?.Trim() ?? string.Empty;
			OutCommented = outCommented;
			// Each access to Sequence.Void builds a new instance, so networks never share an empty
			// sequence.
			Sequence = sequence ?? Sequence.Void;
		}

		/// <summary>Identifier. Must be unique within the data model.</summary>
		public string Id { get; }

		/// <summary>Each network can be given an arbitraty title.</summary>
		public string Title { get; }

		/// <summary>Each network can be given an arbitraty comment. This comment is displayed at top/right of network title.</summary>
		public string Comment { get; }

		/// <summary>Each network can have a label. This might be a jump target.</summary>
		public string Label { get; }

		/// <summary>Whether the whole network is commented (commenting not inside a network, but outside at network-level).</summary>
		public bool OutCommented { get; }

		/// <summary>The sequence of elements that is executed within this network.</summary>
		public Sequence Sequence { get; }
	}
}
