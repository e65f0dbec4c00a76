/*
 * Stores the precomputed left, right, up and down neighbours of one ladder path. For each move it
 * returns the target path together with two flags. A move with no neighbour returns null with both
 * boundsReached and otherObject set to true. A move to a path whose ElementPath sequence differs
 * from the current one sets otherObject, and Current never sets either flag.
 */
using System;

namespace PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation
{
    internal sealed class PathNavigationItem
    {
        private readonly Identification.ILadderPath _defaultElementPath;

        private readonly Identification.ILadderPath _current;
        private readonly Identification.ILadderPath _nextLeft;
        private readonly Identification.ILadderPath _nextRight;
        private readonly Identification.ILadderPath _nextUp;
        private readonly Identification.ILadderPath _nextDown;

        /// <summary>
        /// Only defaultElementPath and current have to be given; any direction left unset stays
        /// null and counts as a bound.
        /// </summary>
        public PathNavigationItem(
            Identification.ILadderPath defaultElementPath,
            Identification.ILadderPath current,
            Identification.ILadderPath nextLeft = null,
            Identification.ILadderPath nextRight = null,
            Identification.ILadderPath nextUp = null,
            Identification.ILadderPath nextDown = null
            )
        {
            _defaultElementPath = defaultElementPath;
            _current = current;
            _nextLeft = nextLeft;
            _nextRight = nextRight;
            _nextUp = nextUp;
            _nextDown = nextDown;
        }

        public Identification.ILadderPath DefaultElementPath { get { return _defaultElementPath; } }

        public Identification.ILadderPath Left(out bool otherObject, out bool boundsReached)
        {
            return GetNextElement(_nextLeft, out otherObject, out boundsReached);
        }
        public Identification.ILadderPath Right(out bool otherObject, out bool boundsReached)
        {
            return GetNextElement(_nextRight, out otherObject, out boundsReached);
        }
        public Identification.ILadderPath Up(out bool otherObject, out bool boundsReached)
        {
            return GetNextElement(_nextUp, out otherObject, out boundsReached);
        }
        public Identification.ILadderPath Down(out bool otherObject, out bool boundsReached)
        {
            return GetNextElement(_nextDown, out otherObject, out boundsReached);
        }
        public Identification.ILadderPath Current(out bool otherObject, out bool boundsReached)
        {
            otherObject = false;
            boundsReached = false;
            return _current;
        }

        public Identification.ILadderPath GetNextElement(Identification.ILadderPath elementToSet, out bool otherObject, out bool boundsReached)
        {
            // A null target sets both flags, because IsSameObject also returns false for null.
            boundsReached = IsBoundReched(elementToSet);
            otherObject = !IsSameObject(elementToSet);
            return elementToSet;
        }

        private bool IsSameObject(Identification.ILadderPath pathToCheck)
        {
            if (pathToCheck == null)
                return false;

            // Compares only the ElementPath sequences, so two paths with equal sequences count as
            // the same object whatever else differs.
            if (!System.Linq.Enumerable.SequenceEqual(pathToCheck.ElementPath, _current.ElementPath))
                return false;

            return true;
        }

        private bool IsBoundReched(Identification.ILadderPath pathTocheck)
        {
            if (pathTocheck == null)
                return true;
            else
                return false;
        }
    }
}
