/*
 * Builds the layout element tree for one ladder network. The result is a shelf holding the network
 * number, a column of symbol glyphs, a rail glyph, and a stack with the title, comment and label
 * texts followed by the rung sequence. Callers configure the builder through Setup, which writes
 * into a private SetupData that Build reads later, so Setup calls must come before Build. Each
 * sub-element gets a path derived from the network path with WithPart. Build ends by adding
 * navigation entries for those same paths to a dictionary supplied from outside.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using System;
using System.Collections.Generic;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
	public sealed class NetworkLayoutBuilder :
		ILayoutBuilder<NetworkLayoutBuilder, NetworkLayoutBuilder.ISetup, StretchShelfElement>
	{
		/// <summary>
		/// Shared configuration written by Setup and read by Build, Build_SymbolArea and
		/// BuildNetworkStack.
		/// </summary>
		private readonly SetupData _setup;
		private readonly LayoutOptions _options;
		private readonly ILadderPath _path;
		/// <summary>
		/// Nothing in this class assigns this field; while it is null, RegisterNavigation does
		/// nothing. Because it uses Dictionary.Add, building the same network twice into one
		/// dictionary throws ArgumentException on the repeated keys.
		/// </summary>
		internal Dictionary<ILadderPath, PathNavigationItem> _registeredPathNavs;
		/// <summary>
		/// Without a path, every part path built with ?.WithPart is null, the shelf hint ends with
		/// an empty id, and no navigation is registered.
		/// </summary>
		public NetworkLayoutBuilder(LayoutOptions options)
		{
			this._options = options;
			this._setup = new SetupData(_options);
		}

		public NetworkLayoutBuilder(LayoutOptions options, ILadderPath path)
		{
			this._options = options;
			this._path = path;
			this._setup = new SetupData(_options);
		}

		public StretchShelfElement Build()
		{
			// One constraint instance is shared: it is the second child of the top line and is
			// passed to BuildNetworkStack, where empty title, comment or label texts sync their
			// height to it.
			PlainElement nwSpacingConstraint = LayoutHelper.NetworkSpacingConstraint();
			ContainerElementBase symbolArea = Build_SymbolArea(this._path);
			ILadderPath numberPath = _path?.WithPart(LadderPathPart.NetworkNumber);
			DynamicTextElement networkNumber = CreateNetworkNumberTextElement(nwSpacingConstraint, numberPath);
			networkNumber.RenderingAttributes
				.Add(RenderingAttributes.GraphicalElement.TextElementHorizontalAlignment, RenderingAttributes.TextElementHorizontalAlignment.Left);
			networkNumber.RenderingAttributes
				.Add(RenderingAttributes.GraphicalElement.TextElementVerticalAlignment, RenderingAttributes.TextElementVerticalAlignment.Top);
			networkNumber.RenderingAttributes
				.Add(RenderingAttributes.GraphicalElement.LaDOMargin);
			networkNumber.Hint = "number";

			List<LayoutElementBase> networkStackElements = new List<LayoutElementBase>
			{
				networkNumber,
				nwSpacingConstraint
			};

			// Both axis indices are Count - 1, which is 1, so they select the spacing constraint
			// rather than the number text.
			StackElement topLine = new StackElement(
				children: networkStackElements.ToArray(),
				leftAxisIndex: networkStackElements.Count - 1,
				rightAxisIndex: networkStackElements.Count - 1)
			{
				Hint = "network number stack"
			};

			PlainElement rail = new PlainElement(0.2f, 1);
			rail.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.RailEnd);
			rail.Hint = "rail";

			// Children are laid out in this order: number stack, symbol column, rail, then the
			// title/label/sequence stack.
			StretchShelfElement networkShelf = new StretchShelfElement(
				children: new LayoutElementBase[]
				{
					topLine,               // network number
					symbolArea,
					rail,                   // network rail
					this.BuildNetworkStack(nwSpacingConstraint)
				},
				childIndicesForWidthDistribution: null,
				path: _path);
			// The bottom border and the separator attribute are both tied to
			// ShowNetworkSeparators, so they appear or disappear together.
			networkShelf.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ContainerBorderEdges, RenderingAttributes.BorderEdges.Bottom, this._options.Network.ShowNetworkSeparators);
			networkShelf.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.LaDOSeparator, "networkseparator", this._options.Network.ShowNetworkSeparators);
			networkShelf.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.ModifierCommentedOut, this._setup.IsOutCommented);
			networkShelf.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.LaDONetwork, null);
			// Several modification states collapse to two shelf markers. For example, Accepted or
			// ChangedAccepted gives Changed, and DeletedAccepted gives Deleted. Any other value,
			// including the enum default, adds no Modification attribute.
			var isSetModif = _setup.Modification == RenderingAttributes.Modification.Changed || _setup.Modification == RenderingAttributes.Modification.Accepted || _setup.Modification == RenderingAttributes.Modification.ChangedAccepted;
			var isRemovedModif = _setup.Modification == RenderingAttributes.Modification.Deleted || _setup.Modification == RenderingAttributes.Modification.DeletedAccepted || _setup.Modification == RenderingAttributes.Modification.DeletedAccepted;
			networkShelf.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.Modification, RenderingAttributes.Modification.Deleted, isRemovedModif);
			networkShelf.RenderingAttributes.AddIf(RenderingAttributes.GraphicalElement.Modification, RenderingAttributes.Modification.Changed, isSetModif);
			networkShelf.Hint = "network " + _path?.NetworkId;

			// Runs after the tree is complete and registers every part path, even the breakpoint,
			// title and comment paths whose elements were not created because of the options.
			RegisterNavigation();
			return networkShelf;
		}

		/// <summary>
		/// Produces the symbol column: a before glyph, an optional breakpoint glyph and a bookmark
		/// glyph, stacked inside a container with a right border.
		/// </summary>
		private ContainerElementBase Build_SymbolArea(ILadderPath basePath)
		{
			List<LayoutElementBase> elements = new List<LayoutElementBase>();

			ILadderPath beforePath = basePath?.WithPart(LadderPathPart.Before);

			FixedPlainElement before = new FixedPlainElement(1.5f, 1, beforePath);
			before.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.NetworkBefore);
			before.Hint = "before";

			elements.Add(before);

			// When DrawBreakpoints is false, the before glyph is followed directly by the bookmark
			// glyph.
			if (this._setup.DrawBreakpoints)
			{
				ILadderPath bpPath = basePath?.WithPart(LadderPathPart.MonitoringBreakpoint);
				LayoutElementBase bp = new FixedPlainElement(1, 1, bpPath);
				bp.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.Breakpoint);
				bp.Hint = "breakpoint glyph";
				elements.Add(bp);
			}

			ILadderPath bookmarkPath = basePath?.WithPart(LadderPathPart.NetworkSymbolArea);
			PlainElement bookmark = new PlainElement(1.25f, 1.25f, null, bookmarkPath);
			bookmark.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.Bookmark);
			bookmark.Hint = "bookmark glyph";
			elements.Add(bookmark);

			StackElement symbols = new StackElement(elements.ToArray())
			{
				RenderingAttributes =
				{
					{ RenderingAttributes.GraphicalElement.ContainerBorderEdges, RenderingAttributes.BorderEdges.Right }
				}
			};
			symbols.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.LaDOPadding);
			symbols.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.LaDOSeparator, "symbolareaseparator");
			// Unlike the shelf, which gets only Changed or Deleted, the symbol column receives the
			// raw Modification value, whatever it is.
			symbols.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Modification, this._setup.Modification);
			symbols.Hint = "network symbols";

			return symbols;
		}

		/// <summary>
		/// Assembles the right-hand column: optional title, optional comment, the label, a
		/// minimum-width constraint, and the built sequence as the last child.
		/// </summary>
		private StackElement BuildNetworkStack(PlainElement nwSpacingConstraint)
		{
			// The sequence is built before the texts but added last, so it ends up at the index
			// the stack's axis indices point to.
			LayoutElementBase sequence = this._setup.Sequence.Build();

			List<LayoutElementBase> titleElements = new List<LayoutElementBase>();
			if (this._options.Network.ShowNetworkTitle)
			{
				ILadderPath titlePath = this._path?.WithPart(LadderPathPart.NetworkTitle);
				// A text with content passes null as its height partner. An empty text syncs its
				// height to the spacing constraint instead.
				StaticTextElement networkTitle = CreateNetworkTextElement(
					content: this._setup.Title, 
					syncHeightElem: !string.IsNullOrEmpty(this._setup.Title) ? (LayoutElementBase)null : nwSpacingConstraint,
					path: titlePath);
				networkTitle.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementType, RenderingAttributes.TextElementType.Title);
				networkTitle.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementHorizontalAlignment, RenderingAttributes.TextElementHorizontalAlignment.Stretch);
				networkTitle.Hint = "network title";
				titleElements.Add(networkTitle);
			}

			if (this._options.Network.ShowNetworkComment)
			{
				ILadderPath networkCommentPath = this._path?.WithPart(LadderPathPart.NetworkComment);
				StaticTextElement commentElement = CreateNetworkTextElement(
					content: this._setup.Comment, 
					syncHeightElem: !string.IsNullOrEmpty(this._setup.Comment) ? (LayoutElementBase)null : nwSpacingConstraint,
					path: networkCommentPath);
				commentElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementType, RenderingAttributes.TextElementType.Comment);
				commentElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementHorizontalAlignment, RenderingAttributes.TextElementHorizontalAlignment.Stretch);
				commentElement.Hint = "network comment";
				titleElements.Add(commentElement);
			}

			// The label element is always created, independent of the title and comment options.
			ILadderPath labelPath = this._path?.WithPart(LadderPathPart.NetworkLabel);
			StaticTextElement labelElement = CreateNetworkTextElement(
				content: this._setup.Label, 
				syncHeightElem: !string.IsNullOrEmpty(this._setup.Label) ? (LayoutElementBase)null : nwSpacingConstraint,
				path: labelPath
			);
			labelElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementType, RenderingAttributes.TextElementType.Title);
			labelElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.TextElementHorizontalAlignment, RenderingAttributes.TextElementHorizontalAlignment.Stretch);
			labelElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.LaDEInLabel, null);
			labelElement.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.LaDETextElementModificationStretch, null);
			labelElement.Hint = "network label";

			// A non-empty label is paired with a ":" text in an axis shelf, so label "Init" shows
			// "Init" followed by ":". An empty label goes into the stack on its own.
			if (!string.IsNullOrEmpty(this._setup.Label))
			{
				StaticTextElement doublePoint = CreateNetworkTextElement(":");
				AxisShelfElement labelArea = new AxisShelfElement(
					new LayoutElementBase[]
					{
						labelElement,
						doublePoint
					});
				labelArea.Hint = "label text";
				titleElements.Add(labelArea);
			}
			else
			{
				titleElements.Add(labelElement);
			}

			titleElements.Add(LayoutHelper.NetworkMinWidthSpacingConstraint());
			titleElements.Add(sequence);

			// Axis indices Count - 1 select the sequence. For example, with title, comment and
			// label present there are five children, so both indices are 4.
			var result = new StackElement(titleElements.ToArray(), titleElements.Count - 1, titleElements.Count - 1, 0, 0.25f)
			{
				Hint = "network stack"
			};

			return result;
		}

		/// <summary>
		/// Creates an unlimited-width text that may wrap only at whitespace positions, with its
		/// height optionally synced to syncHeightElem.
		/// </summary>
		private static StaticTextElement CreateNetworkTextElement(string content, LayoutElementBase syncHeightElem = null, ILadderPath path = null)
		{
			return new StaticTextElement(
				content: content, 
				maxAvgCharsPerLine: null, maxLineCount: null,
				canBreakLineAtPosition: s_lineBreakStrategyForComments, 
				axisAlignment: AxisAlignment.Center, 
				sizeSyncInfo: SizeSyncInfo.ForHeight(syncHeightElem),
				path: path);
		}

		/// <summary>
		/// The number text is computed from the data model at render time rather than fixed here,
		/// so it follows reordering of networks.
		/// </summary>
		private static DynamicTextElement CreateNetworkNumberTextElement(LayoutElementBase syncHeightElem, ILadderPath path)
		{
			return new DynamicTextElement(
				(dataModel, p) =>
				{
					// The display number is the 1-based position of the path's network id in
					// dataModel.Networks. An id found at index 2 shows "3", and an id not found
					// shows "???".
					int networkIndex = Array.FindIndex(dataModel.Networks, n => n.Id == p.NetworkId);
					if (networkIndex < 0)
					{
						// Network not found
						return "???";
					}
					return $"{networkIndex + 1}";
				},
				4f,
				axisAlignment: AxisAlignment.Center,
				sizeSyncInfo: SizeSyncInfo.ForHeight(syncHeightElem),
				path: path);
		}

		/// <summary>
		/// Runs the action against the shared SetupData and returns the builder for chaining.
		/// Several calls accumulate into the same state.
		/// </summary>
		public NetworkLayoutBuilder Setup(Action<ISetup> action)
		{
			action.Invoke(this._setup);
			return this;
		}

		private void RegisterNavigation()
		{
			// Needs both a network path and an externally supplied dictionary; without either, no
			// entries are added.
			if (this._path != null && this._registeredPathNavs != null)
			{
				ILadderPath beforePath = this._path.WithPart(LadderPathPart.Before);
				ILadderPath breakpointPath = this._path.WithPart(LadderPathPart.MonitoringBreakpoint);
				ILadderPath bookmarkPath = this._path.WithPart(LadderPathPart.NetworkSymbolArea);
				ILadderPath titlePath = this._path.WithPart(LadderPathPart.NetworkTitle);
				ILadderPath networkCommentPath = this._path.WithPart(LadderPathPart.NetworkComment);
				ILadderPath labelPath = this._path.WithPart(LadderPathPart.NetworkLabel);
				// The network's own path, used as the first argument of every entry and as a key
				// of its own.
				ILadderPath localPath = this._path.WithPart(LadderPathPart.None);
				 
				// The last two arguments chain the symbol parts in order: before has only a next
				// (breakpoint), breakpoint links before and bookmark, and bookmark has only a
				// previous (breakpoint).
				this._registeredPathNavs.Add(beforePath, new PathNavigationItem(localPath, beforePath, null, localPath, null, breakpointPath));
				this._registeredPathNavs.Add(breakpointPath, new PathNavigationItem(localPath, breakpointPath, null, localPath, beforePath, bookmarkPath));
				this._registeredPathNavs.Add(bookmarkPath, new PathNavigationItem(localPath, bookmarkPath, null, localPath, breakpointPath, null));

				// The text parts form a second chain: title, then comment, then label, then the
				// descendant path built with Descend. The network's own entry points back to the
				// label.
				this._registeredPathNavs.Add(titlePath, new PathNavigationItem(localPath, titlePath, beforePath, localPath.Descend(new ushort[2]), null, networkCommentPath));
				this._registeredPathNavs.Add(networkCommentPath, new PathNavigationItem(localPath, networkCommentPath, beforePath, localPath.Descend(new ushort[2]), titlePath, labelPath));
				this._registeredPathNavs.Add(labelPath, new PathNavigationItem(localPath, labelPath, beforePath, localPath.Descend(new ushort[2]), networkCommentPath, localPath.Descend(new ushort[2])));
				this._registeredPathNavs.Add(localPath, new PathNavigationItem(localPath, localPath, beforePath, localPath.Descend(new ushort[2]), labelPath, null));
			}
		}

		/// <summary>
		/// Lets a line break at index n only where that character is whitespace.
		/// </summary>
		private static readonly CanBreakLineAtPositionDelegate s_lineBreakStrategyForComments =
			(s, n) => char.IsWhiteSpace(s[n]);
		
		/// <summary>
		/// Collects configuration values. Text setters turn null into string.Empty, so Build's
		/// IsNullOrEmpty checks only see empty strings.
		/// </summary>
		private sealed class SetupData : ISetup
		{
			public string Title { get; private set; } = string.Empty;
			public string Comment { get; private set; } = string.Empty;
			public string Label { get; private set; } = string.Empty;
			public bool IsOutCommented { get; private set; }
			public bool DrawBreakpoints { get; private set; }
			public SequenceLayoutBuilder Sequence { get; }
			public RenderingAttributes.Modification Modification { get; private set; }

			public ISetup WithTitle(string title)
			{
				this.Title = title ?? string.Empty;
				return this;
			}

			public ISetup WithComment(string comment)
			{
				this.Comment = comment ?? string.Empty;
				return this;
			}

			public ISetup WithLabel(string label)
			{
				this.Label = label ?? string.Empty;
				return this;
			}

			public ISetup OutCommented() => OutCommentedIf(true);

			/// <summary>
			/// Only ever sets the flag; a false condition leaves an earlier true in place.
			/// WithBrekpointsIf behaves the same way for DrawBreakpoints.
			/// </summary>
			public ISetup OutCommentedIf(bool condition)
			{
				if (condition)
				{
					this.IsOutCommented = true;
				}

				return this;
			}

			/// <summary>
			/// Forwards the action to the nested sequence builder, whose Build result becomes the
			/// last child of the network stack.
			/// </summary>
			public ISetup WithSequence(Action<SequenceLayoutBuilder.ISetup> setup)
			{
				Sequence.Setup(setup);
				return this;
			}

			/// <summary>
			/// The sequence builder shares the same LayoutOptions as the network builder.
			/// </summary>
			public SetupData(LayoutOptions options)
			{
				Sequence = new SequenceLayoutBuilder(options);
			}

			public ISetup WithBrekpointsIf(bool condition)
			{
				if (condition)
				{
					this.DrawBreakpoints = true;
				}

				return this;
			}

			/// <summary>
			/// Replaces any earlier value; the last call wins.
			/// </summary>
			public ISetup WithModification(RenderingAttributes.Modification modification)
			{
				this.Modification = modification;
				return this;
			}
		}

		public interface ISetup
		{
			ISetup WithTitle(string title);
			ISetup WithComment(string comment);
			ISetup WithLabel(string label);
			ISetup OutCommented();
			ISetup OutCommentedIf(bool condition);
			ISetup WithSequence(Action<SequenceLayoutBuilder.ISetup> setup);
			ISetup WithBrekpointsIf(bool condition);
			ISetup WithModification(RenderingAttributes.Modification modification);
		}
	}
}
