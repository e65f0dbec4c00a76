/*
 * Turns the PoxSequence stream from a Sequentializer into Network objects lazily. A sequence
 * holding only a title vendor element, a comment or a label is not a network by itself: it is kept
 * pending and attached to the next network created. The final null sequence is pushed too, which
 * flushes any attributes still pending.
 */
using System.Collections.Generic;
using PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.Import
{
    internal sealed class ImportConverter
    {
        private readonly Sequentializer _sequentializer;
        private readonly CurrentNetworks _currentNetworks = new CurrentNetworks();

        public ImportConverter(Sequentializer sequentializer)
        {
            ExceptionUtil.VerifyNotNull(sequentializer, "sequentializer");
            _sequentializer = sequentializer;
        }

        public IEnumerable<Network> EnumerateNetworks()
        {
            PoxSequence nextSequence;
            // do-while so that the terminating null also reaches PushSequence.
            do
            {
                nextSequence = _sequentializer.NextSequence();
                foreach (var network in _currentNetworks.PushSequence(nextSequence))
                {
                    yield return network;
                }
            }
            while (nextSequence != null);
        }

        private static T GetSingleElementAndRemoveOnMatch<T>(PoxSequence sequence, System.Func<T, bool> predicate) where T : class
        {
            // Only a one-item sequence can match; a match clears it, so every later check on the
            // same sequence fails.
            if (sequence.Items.Count == 1)
            {
                if (sequence.Items[0] is T item && predicate(item))
                {
                    sequence.Items.Clear();
                    return item;
                }
            }

            return null;
        }

        private sealed class CurrentNetworks
        {
            private PoxVendorElement _title;
            private PoxComment _comment;
            private PoxLabel _label;

            public IEnumerable<Network> PushSequence(PoxSequence sequence)
            {
                if (sequence == null)
                {
                    var network = this.CreateNetwork(null);
                    if (network != null)
                    {
                        yield return network;
                    }

                    yield break;
                }

                var networkHandled = this.HandleNetworkAttributes(sequence);
                if (networkHandled != null)
                {
                    yield return networkHandled;
                }

                if (sequence.Items.Count == 0)
                {
                    yield break;
                }

                var networkCreated = this.CreateNetwork(sequence);
                if (networkCreated != null)
                {
                    yield return networkCreated;
                }
            }

            private Network CreateNetwork(PoxSequence sequence)
            {
                var title = _title?.AsNetworkTitle();
                var comment = _comment?.Content;
                var label = _label?.Name;
                // A flush passes null and gets Sequence.Void; a network is made only if it carries
                // a title, comment, label or element, and making one consumes all pending
                // attributes.
                var ladSequence = sequence?.CreateSequence() ?? Sequence.Void;

                if ((title != null) || (comment != null) || (label != null) || (ladSequence.Elements.Length != 0))
                {
                    _title = null;
                    _comment = null;
                    _label = null;

                    return new Network(null, title, comment, label, false, ladSequence);
                }

                return null;
            }

            private Network HandleNetworkAttributes(PoxSequence sequence)
            {
                // A handler that matches without flushing returns null, so the chain goes on, but
                // the cleared sequence matches nothing further: one sequence supplies at most one
                // attribute.
                return this.HandleNetworkAttribute(sequence, ref _title, ve => ve.AsNetworkTitle() != null)
                    ?? this.HandleNetworkAttribute(sequence, ref _comment, _ => true)
                    ?? this.HandleNetworkAttribute(sequence, ref _label, _ => true);
            }

            private Network HandleNetworkAttribute<T>(PoxSequence sequence, ref T pending, System.Func<T, bool> predicate) where T : class
            {
                Network networkCreated = null;
                var poxElement = GetSingleElementAndRemoveOnMatch(sequence, predicate);
                if (poxElement != null)
                {
                    // A second attribute of the same kind would overwrite the first, so the
                    // pending ones are emitted first as a network without elements. E.g.
                    // [comment1], [comment2], [contacts], null give a network with comment1 only,
                    // then one with comment2 and the contacts.
                    if (pending != null)
                    {
                        networkCreated = this.CreateNetwork(null);
                    }

                    pending = poxElement;
                }

                return networkCreated;
            }
        }
    }
}
