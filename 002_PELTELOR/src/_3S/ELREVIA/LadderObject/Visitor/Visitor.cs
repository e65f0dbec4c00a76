using System;
using System.Collections.Generic;

using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Visitor
{
    /// <summary>
    /// Helper class to visit an ladder element.
    /// </summary>
    public sealed class Visitor
    {
        /// <summary>
        /// Private constructor: the class only holds static dispatch helpers and is never
        /// instantiated.
        /// </summary>
        private Visitor()
        {
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitContact(object element, ILadderVisitor visitor)
        {
            // The "as" cast cannot yield null here, because the dispatcher only calls each handler
            // for the exact type it is registered under.
            return (element as Contact).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitCoil(object element, ILadderVisitor visitor)
        {
            return (element as Coil).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitBlock(object element, ILadderVisitor visitor)
        {
            return (element as Block).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitInVariable(object element, ILadderVisitor visitor)
        {
            return (element as InVariable).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitOutVariable(object element, ILadderVisitor visitor)
        {
            return (element as OutVariable).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitParallelOpen(object element, ILadderVisitor visitor)
        {
            return (element as ParallelOpen).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitParallelClosed(object element, ILadderVisitor visitor)
        {
            return (element as ParallelClosed).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitReturn(object element, ILadderVisitor visitor)
        {
            return (element as Return).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitJump(object element, ILadderVisitor visitor)
        {
            return (element as Jump).Accept(visitor);
        }

        // ReSharper disable once UnusedMember.Local (Reviewed) Used in s_dispatcher.
        private static Traversal VisitStructuredTextBlock(object element, ILadderVisitor visitor)
        {
            return (element as StructuredTextBlock).Accept(visitor);
        }

        internal static Traversal Accept(Input input, ILadderVisitor visitor)
        {
            return input.Accept(visitor);
        }

        internal static Traversal Accept(Output output, ILadderVisitor visitor)
        {
            return output.Accept(visitor);
        }

        internal static Traversal Accept(Operand operand, ILadderVisitor visitor)
        {
            return operand.Accept(visitor);
        }

        internal static Traversal Accept(Sequence sequence, ILadderVisitor visitor)
        {
            return sequence.Accept(visitor);
        }

        internal static Traversal Accept(ILadderElement element, ILadderVisitor visitor)
        {
            Func<object, ILadderVisitor, Traversal> handler;

            // The lookup uses the exact runtime type, so a subclass of a registered type is not
            // found and throws, and a null element throws NullReferenceException on GetType.
            if (s_dispatcher.TryGetValue(element.GetType(), out handler))
            {
                return handler(element, visitor);
            }

            // Every new element type must be added to s_dispatcher, or walking a model that
            // contains it fails here.
            throw new InvalidOperationException("Unknown element " + element);
        }

        /// <summary>
        /// Declared after the methods it refers to; method group conversion does not depend on
        /// declaration order, so the static initializer works.
        /// </summary>
        private static readonly Dictionary<Type, Func<object, ILadderVisitor, Traversal>> s_dispatcher =
                new Dictionary<Type, Func<object, ILadderVisitor, Traversal>>
                    {
                        { typeof(Contact), VisitContact },
                        { typeof(Coil), VisitCoil },
                        { typeof(Block), VisitBlock },
                        { typeof(InVariable), VisitInVariable },
                        { typeof(OutVariable), VisitOutVariable },
                        { typeof(ParallelOpen), VisitParallelOpen },
                        { typeof(ParallelClosed), VisitParallelClosed },
                        { typeof(Return), VisitReturn },
                        { typeof(Jump), VisitJump },
                        { typeof(StructuredTextBlock), VisitStructuredTextBlock },
                    };
    }
}
