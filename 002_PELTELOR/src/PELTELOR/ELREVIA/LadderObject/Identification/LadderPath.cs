/*
 * Identifies a place in the ladder hierarchy as a network id, a sequence of ushort element indices
 * and an optional part, with a text form such as network/3/5#part that the string constructor
 * parses and ToString writes back. An empty network id with no elements is the root, which sits
 * above every network. Navigation methods never change the instance; they build new paths.
 * IsDescendantOf is the basis of GetCommonAncestor, and CompareTo orders paths so that a parent
 * sorts before its children.
 */
namespace PELTELOR.ELREVIA.LadderObject.Identification
{
    using System;
    using System.Text;
    using System.Linq;
    using Util;

    public sealed class LadderPath : ILadderPath
    {
        public string NetworkId { get; }
        public ushort[] ElementPath { get; }
        public LadderPathPart Part { get; }

        /// <summary>
        /// Only the root rule is checked here; a network path may have an empty element path.
        /// </summary>
        public LadderPath(string networkId, ushort[] elementPath, LadderPathPart part = LadderPathPart.None)
        {
            ExceptionUtil.VerifyNotNull(networkId, "networkId");
            ExceptionUtil.VerifyNotNull(elementPath, "elementPath");

            VerifyRootPath(networkId, elementPath);

            NetworkId = networkId;
            ElementPath = elementPath;
            Part = part;
        }

        public LadderPath(string spec)
        {
            ExceptionUtil.VerifyNotNull(spec, "spec");
            try
            {
                Part = LadderPathPart.None;
                // The part comes after the first '#', so it is split off before the slashes are
                // parsed.
                var hashPos = spec.IndexOf('#');
                if (hashPos >= 0)
                {
                    var strPart = spec.Substring(hashPos + 1);
                    Part = (LadderPathPart)Enum.Parse(typeof(LadderPathPart), strPart);
                    spec = spec.Substring(0, hashPos);
                }

                var elements = spec.Split('/');
                NetworkId = elements[0];
                ElementPath = elements.Skip(1).Select(p => ushort.Parse(p)).ToArray();
            }
            catch
            {
                throw new ArgumentException("'" + spec + "' is not a valid ladder path specification.", "spec");
            }
            // Runs outside the try so that its own message about the root is not replaced by the
            // generic one.
            VerifyRootPath(NetworkId, ElementPath);
        }

        public bool Equals(ILadderPath other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            return NetworkId == other.NetworkId
                && ElementPath.SequenceEqual(other.ElementPath)
                && Part == other.Part;
        }

        public override bool Equals(object obj) { return Equals(obj as LadderPath); }

        public override int GetHashCode()
        {
            // Folds in the network id, then each element in order, then the part, so the paths 1/2
            // and 2/1 hash differently.
            var hash = NetworkId.GetStableHashCode();
            foreach (var e in ElementPath)
            {
                hash = 31 * hash + e;
            }
            hash = 13 * hash + (int)Part;
            return hash;
        }

        public override string ToString()
        {
            var sb = new StringBuilder(NetworkId);
            foreach (var e in ElementPath)
            {
                sb.Append($"/{e}");
            }
            if (Part != LadderPathPart.None)
            {
                sb.Append($"#{Part}");
            }
            return sb.ToString();
        }

        private static void VerifyRootPath(string networkId, ushort[] elementPath)
        {
            if (networkId == string.Empty && elementPath.Any())
            {
                throw new ArgumentException("The root cannot have an element path.", "elementPath");
            }
        }

        /// <summary>
        /// Climbs one level at a time: the part is dropped first, then the last element, then the
        /// network id. For example N/1/2#part goes to N/1/2, then N/1, then N, then the root, and
        /// the root gives null.
        /// </summary>
        public ILadderPath GetParent()
        {
            if (Part != LadderPathPart.None)
            {
                return new LadderPath(NetworkId, ElementPath, LadderPathPart.None);
            }
            if (ElementPath.Any())
            {
                var parentElement = ElementPath.Take(ElementPath.Length - 1).ToArray();
                return new LadderPath(NetworkId, parentElement, LadderPathPart.None);
            }
            if (NetworkId != string.Empty)
            {
                return new LadderPath(string.Empty, new ushort[0], LadderPathPart.None);
            }
            return null;
        }

        public bool IsRoot()
        {
            return NetworkId == string.Empty;
        }

        /// <summary>
        /// Appends the given indices below this path. Called with no indices, it returns an equal
        /// copy.
        /// </summary>
        public ILadderPath Descend(params ushort[] relativeElementPath)
        {
            if (NetworkId == string.Empty)
            {
                throw new InvalidOperationException("The specified path is a root; cannot descend from a root.");
            }
            if (Part != LadderPathPart.None)
            {
                throw new InvalidOperationException("The specified path already has got a part; you cannot descend from a part.");
            }

            var childElement = ElementPath.Concat(relativeElementPath).ToArray();
            return new LadderPath(NetworkId, childElement, LadderPathPart.None);
        }

        public ILadderPath WithPart(LadderPathPart part)
        {
            if (Part != LadderPathPart.None)
            {
                throw new InvalidOperationException("The specified path already has got a part; parts cannot be hierarchical.");
            }
            return new LadderPath(NetworkId, ElementPath, part);
        }

        public ILadderPath WithoutPart()
        {
            if (Part != LadderPathPart.None) { return GetParent(); }
            return this;
        }

        /// <summary>
        /// A path is never its own descendant. A part counts as a child of its bare path, and the
        /// root is an ancestor of every path that is not the root.
        /// </summary>
        public bool IsDescendantOf(ILadderPath ancestor)
        {
            ExceptionUtil.VerifyNotNull(ancestor, "ancestor");

            if (ancestor.NetworkId == string.Empty && NetworkId != string.Empty)
            {
                return true;
            }
            if (NetworkId != ancestor.NetworkId)
            {
                return false;
            }
            if (ElementPath.Length < ancestor.ElementPath.Length)
            {
                return false;
            }
            // Length are the same: descendant is possible when descendant has got a part, and
            // ancestor doesn't.
            if (ElementPath.Length == ancestor.ElementPath.Length)
            {
                // Length are the same: descendant is possible when descendant has got a part, and ancestor doesn't.
                return Part != LadderPathPart.None && ancestor.Part == LadderPathPart.None && ElementPath.SequenceEqual(ancestor.ElementPath);
            }

            // The path is longer here, so the ancestor must have no part and its elements must be
            // a prefix of this path's elements.
            return ancestor.Part == LadderPathPart.None && ElementPath.Take(ancestor.ElementPath.Length).SequenceEqual(ancestor.ElementPath);
        }

        /// <summary>
        /// Steps back one sibling, for example N/4/2 to N/4/1. Index 0 steps up to the parent, so
        /// N/4/0 gives N/4. A path with a part gives its bare path, and a path with no elements
        /// gives null.
        /// </summary>
        public ILadderPath GetPrevious()
        {
            if (Part != LadderPathPart.None)
            {
                return WithoutPart();
            }
            if (ElementPath.Length == 0)
            {
                return null;
            }
            var prevElement = ElementPath.QuickLast();
            if (prevElement == 0)
            {
                return GetParent();
            }
            return GetParent().Descend(--prevElement);
        }

        /// <summary>
        /// Any part is ignored, and the next sibling is built from the parent, so N/4/2#part gives
        /// N/4/3.
        /// </summary>
        public ILadderPath GetNext()
        {
            if (ElementPath.Length == 0)
            {
                return null;
            }
            var prevElement = ElementPath.QuickLast();
            return WithoutPart().GetParent().Descend(++prevElement);
        }

        /// <summary>
        /// If one path lies under the other, the bare form of the upper one is returned. Otherwise
        /// this path's parents are tried upward, so N/1/2 and N/1/5 give N/1. Paths in different
        /// networks meet at the root.
        /// </summary>
        public ILadderPath GetCommonAncestor(ILadderPath pathOther)
        {
            if (Equals(pathOther)) { return this; }
            if (pathOther.IsDescendantOf(this)) { return WithoutPart(); }
            if (IsDescendantOf(pathOther)) { return pathOther.WithoutPart(); }
            ILadderPath current = this;
            while (current != null)
            {
                current = current.GetParent();
                if (pathOther.IsDescendantOf(current))
                    return current;
            }
            return null;
        }

        /// <summary>
        /// Sorts by network id, then element by element, then shorter before longer, then by part.
        /// This gives N/1 before N/1/0, and N/1/0 before N/2.
        /// </summary>
        public int CompareTo(ILadderPath other)
        {
            if (ReferenceEquals(other, null)) return 1;
            if (Equals(other)) return 0;
            var result = NetworkId.CompareTo(other.NetworkId);
            if (result != 0) return result;
            for (int i = 0; i < Math.Min(ElementPath.Length, other.ElementPath.Length); i++)
            {
                result = ElementPath[i].CompareTo(other.ElementPath[i]);
                if (result != 0) return result;
            }
            if (ElementPath.Length > other.ElementPath.Length) return 1;
            if (ElementPath.Length < other.ElementPath.Length) return -1;
            return Part.CompareTo(other.Part);
        }
    }
}
