/*
 * Fluent builder contract. Setup applies an action to the setup object and returns the builder,
 * typed through the self-referencing parameter, so calls chain until Build returns the finished
 * layout element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    [SuppressMessage("Major Code Smell", "S2436:Types and methods should not have too many generic parameters", Justification = "Necessary for using this builder pattern")]
    public interface ILayoutBuilder<TLayoutBuilder, out TSetup, TResult>
        where TLayoutBuilder : ILayoutBuilder<TLayoutBuilder, TSetup, TResult>
        where TResult : ILayoutElementBase
    {
        TLayoutBuilder Setup(Action<TSetup> action);

        TResult Build();
    }
}
