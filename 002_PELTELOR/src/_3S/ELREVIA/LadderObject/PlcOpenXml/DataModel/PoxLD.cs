/*
 * Turns a deserialized LD body into typed wrappers by looking up each raw item's runtime type in a
 * static table of constructors. All conversion happens at once in the constructor. An item type
 * missing from the table aborts construction with an XmlException.
 */
using PELTELOR.ELREVIA.LadderObject.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;

namespace PELTELOR.ELREVIA.LadderObject.PlcOpenXml.DataModel
{
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "<Pending>")]
    internal sealed class PoxLD
    {
        /// <summary>
        /// The table is keyed by exact runtime type, so a subclass of a listed type finds no entry.
        /// Each delegate hands the raw object to its wrapper's object-taking constructor; for
        /// example, a bodyLDCoil item becomes a PoxCoil.
        /// </summary>
        private static readonly Dictionary<Type, Func<object, PoxItemBase>> s_poxCreators =
            new Dictionary<Type, Func<object, PoxItemBase>>
            {
                { typeof(bodyFBDActionBlock),       _ => new PoxActionBlock(_) },
                { typeof(bodyFBDBlock),             _ => new PoxBlock(_) },
                { typeof(bodyLDCoil),               _ => new PoxCoil(_) },
                { typeof(bodyFBDComment),           _ => new PoxComment(_) },
                { typeof(bodyFBDConnector),         _ => new PoxConnector(_) },
                { typeof(bodyLDContact),            _ => new PoxContact(_) },
                { typeof(bodyFBDContinuation),      _ => new PoxContinuation(_) },
                { typeof(bodyFBDError),             _ => new PoxError(_) },
                { typeof(bodyFBDInOutVariable),     _ => new PoxInOutVariable(_) },
                { typeof(bodyFBDInVariable),        _ => new PoxInVariable(_) },
                { typeof(bodyFBDJump),              _ => new PoxJump(_) },
                { typeof(bodyFBDLabel),             _ => new PoxLabel(_) },
                { typeof(bodyLDLeftPowerRail),      _ => new PoxLeftPowerRail(_) },
                { typeof(bodyFBDOutVariable),       _ => new PoxOutVariable(_) },
                { typeof(bodyFBDReturn),            _ => new PoxReturn(_) },
                { typeof(bodyLDRightPowerRail),     _ => new PoxRightPowerRail(_) },
                { typeof(bodyFBDVendorElement),     _ => new PoxVendorElement(_) },
            };

        /// <summary>
        /// There is one wrapper per item of the LD body, in the same order and count.
        /// </summary>
        public PoxItemBase[] Items { get; }

        /// <summary>
        /// Initializes a new <see cref="PoxLD"/> instance for the specified <see cref="bodyLD"/> element.
        /// </summary>
        /// <param name="ld">A <see cref="bodyLD"/> instance representing an 'LD' element.</param>
        public PoxLD(bodyLD ld)
        {
            // ToArray forces the conversion here, so an unsupported item fails the constructor
            // rather than a later read of Items.
            this.Items = ld.Items.Select(item =>
            {
                Func<object, PoxItemBase> poxCreator;
                // On a miss, TryGetValue leaves poxCreator null, and the check below turns that
                // into the exception.
                s_poxCreators.TryGetValue(item.GetType(), out poxCreator);
                if (poxCreator == null)
                {
                    // Throwing inside the Select discards the whole array, so no partially
                    // converted PoxLD is ever produced.
                    throw new XmlException(string.Format("Element of type {0} is not supported.", item.GetType()));
                }

                return poxCreator(item);
            }).ToArray();
        }
    }
}
