/*
 * Shared setup data for builders whose content is a list of layout elements. Each Add method
 * creates the matching child builder, applies the caller's setup to it immediately, and stores its
 * Build method in BuildFuncs, so the child is built only when the owning builder builds. Prebuilt
 * elements skip this step and are stored with the position they take among all added items. Every
 * method returns this cast to TSetup, which allows fluent chains.
 */
namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder.Setup;

using PELTELOR.ELREVIA.LadderObject.Layout.Builder;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using System;
using System.Collections.Generic;

/// <summary>
/// Derived classes must also implement TSetup; otherwise the as cast in each Add method yields
/// null.
/// </summary>
internal abstract class AnyElementListSetupDataBase<TSetup> : IAnyElementListSetup<TSetup>
    where TSetup : class
{
    /// <summary>
    /// Read by the owning builder's Build, which invokes these in list order.
    /// </summary>
    public IList<Func<LayoutElementBase>> BuildFuncs { get; } = [];
    /// <summary>
    /// Pairs an element with its target index in the final list; see AddPrebuiltElement.
    /// </summary>
    public IList<Tuple<LayoutElementBase, int>> PreBuiltItems { get; } = [];

    readonly LayoutOptions _options;

    protected AnyElementListSetupDataBase(LayoutOptions options)
    {
        _options = options;
    }

    public TSetup AddBlock(Action<BlockLayoutBuilder.ISetup> setup)
    {
        var builder = new BlockLayoutBuilder(_options);
        builder.Setup(setup);
        // The method group captures this already configured builder; Build is not called until the
        // owning builder builds.
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddBlockTree(Action<BlockTreeLayoutBuilder.ISetup> setup)
    {
        var builder = new BlockTreeLayoutBuilder(_options);
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddCoil(Action<global::PELTELOR.ELREVIA.LadderObject.Layout.Builder.ContactLikeLayoutBuilder<CoilLayoutBuilder>.ISetup> setup)
    {
        var builder = new CoilLayoutBuilder(_options);
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddContact(Action<global::PELTELOR.ELREVIA.LadderObject.Layout.Builder.ContactLikeLayoutBuilder<ContactLayoutBuilder>.ISetup> setup)
    {
        var builder = new ContactLayoutBuilder(_options);
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddSequence(Action<SequenceLayoutBuilder.ISetup> setup)
    {
        // Created without a path, so the nested sequence registers no navigation when it is built.
        var builder = new SequenceLayoutBuilder(_options);
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddPrebuiltElement(LayoutElementBase preBuiltElement)
    {
        // Total items added so far, which is the index this element takes once the deferred
        // elements are built: with two build functions and no prebuilt items, it is 2.
        var indentation = BuildFuncs.Count + PreBuiltItems.Count;
        PreBuiltItems.Add(new Tuple<LayoutElementBase, int>(preBuiltElement, indentation));
        return (this as TSetup)!;
    }

    public TSetup AddParallelOpen(Action<global::PELTELOR.ELREVIA.LadderObject.Layout.Builder.ParallelLikeLayoutBuilder<ParallelOpenLayoutBuilder>.ISetup> setup)
    {
        var builder = new ParallelOpenLayoutBuilder(_options);
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddParallelClosed(Action<global::PELTELOR.ELREVIA.LadderObject.Layout.Builder.ParallelLikeLayoutBuilder<ParallelClosedLayoutBuilder>.ISetup> setup)
    {
        var builder = new ParallelClosedLayoutBuilder(_options);
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddJump(Action<JumpLayoutBuilder.ISetup> setup)
    {
        // Jump, return and power rail builders are created without layout options.
        var builder = new JumpLayoutBuilder();
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddReturn(Action<ReturnLayoutBuilder.ISetup> setup)
    {
        var builder = new ReturnLayoutBuilder();
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddNetwork(Action<NetworkLayoutBuilder.ISetup> setup)
    {
        var builder = new NetworkLayoutBuilder(_options);
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }

    public TSetup AddPowerRail(Action<global::PELTELOR.ELREVIA.LadderObject.Layout.Builder.PowerRailLikeLayoutBuilder<PowerRailLayoutBuilder>.ISetup> setup)
    {
        var builder = new PowerRailLayoutBuilder();
        builder.Setup(setup);
        BuildFuncs.Add(builder.Build);
        return (this as TSetup)!;
    }
}
