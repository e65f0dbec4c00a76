/*
 * Builds the layout of a ladder sequence as a shelf of child elements produced from setup calls,
 * always closed by a fixed terminal element tagged as the last position. Setup stores deferred
 * builders and prebuilt elements in SetupData. Build runs them, closes the row and, when both a
 * path and a navigation dictionary are present, registers navigation for the sequence's last
 * position.
 */
namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder;

using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder.Setup;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using System;
using System.Collections.Generic;
using System.Linq;

public sealed partial class SequenceLayoutBuilder :
    ILayoutBuilder<SequenceLayoutBuilder, SequenceLayoutBuilder.ISetup, AxisShelfElement>
{
    private readonly SetupData _setup;
    private readonly ILadderPath? _path;

    public SequenceLayoutBuilder(LayoutOptions options)
    {
        _setup = new SetupData(options);
    }
    public SequenceLayoutBuilder(LayoutOptions options, ILadderPath path)
    {
        _setup = new SetupData(options);
        _path = path;
    }

    public AxisShelfElement Build()
    {
        // Deferred builders run here, in the order they were added.
        var elements = _setup.BuildFuncs.Select(buildFunc => buildFunc()).ToList();

        // Each prebuilt element carries the position it held among all added items, so inserting
        // in add order restores the interleaving: contact, prebuilt, coil first builds [contact,
        // coil], then becomes [contact, prebuilt, coil].
        foreach (var preBuilt in _setup.PreBuiltItems)
            elements.Insert(preBuilt.Item2, preBuilt.Item1);

        // An empty sequence still gets a placeholder, so the row has content before the terminal
        // element.
        if (elements.Count == 0)
            elements.Add(new PlainElement(1.0f, 1.5f));

        // Null when the builder was created without a path; the terminal element then carries no
        // path.
        var finalPath = _path?.WithPart(LadderPathPart.Last);
        var finalPlainElement = new FixedPlainElement(1.5f, 1.0f, finalPath);
        finalPlainElement.RenderingAttributes.Add(
            RenderingAttributes.GraphicalElement.Glyph,
            RenderingAttributes.Glyph.PositionLast);
        finalPlainElement.Hint = "seq last";
        elements.Add(finalPlainElement);

        var layoutElementBase = new AxisShelfElement(elements.ToArray())
        {
            Hint = "sequence"
        };

        // Navigation is registered on every Build; building again with the same path replaces the
        // earlier entry for that key.
        RegisterNavigation();

        return layoutElementBase;
    }

    private void RegisterNavigation()
    {
        if (_path != null && _registeredPathNavs != null)
        {
            var finalPath = _path.WithPart(LadderPathPart.Last);
            _registeredPathNavs[finalPath] = new ModelNavigation.PathNavigationItem(finalPath, finalPath);
        }
    }

    /// <summary>
    /// Stays null unless it is assigned from outside; while it is null, RegisterNavigation adds
    /// nothing.
    /// </summary>
    internal Dictionary<ILadderPath, ModelNavigation.PathNavigationItem>? _registeredPathNavs;

    /// <summary>
    /// Applies the action to the setup data at once and returns this for chaining; repeated calls
    /// add to the same lists.
    /// </summary>
    public SequenceLayoutBuilder Setup(Action<ISetup> action)
    {
        action(_setup);
        return this;
    }

    #region Types

    public interface ISetup : IAnyElementListSetup<ISetup>
    {
    }

    private sealed class SetupData :
        AnyElementListSetupDataBase<ISetup>,
        ISetup
    {
        public SetupData(LayoutOptions options) : base(options)
        { }
    }

    #endregion
}
