using PELTELOR.ElreVia.Core.LanguageModel;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    /// <summary>
    /// Define an attribute/value pair
    /// </summary>
    public class Attribute : IAttribute
    {
        /// <summary>
        /// Define an attribute/value pair
        /// </summary>
        /// <param name="stName">Name of the attribute</param>
        /// <param name="stValue">Value of the attribute</param>
        public Attribute(string stName, string stValue)
        {
            this.Name = stName;
            this.Value = stValue;
        }

        #region IAttribute Members

        public string Name { get; private set; }

        public string Value { get; private set; }

        #endregion
    }

    /// <summary>
    /// A local implemtation of <see cref="IImplicitVariable" />
    /// </summary>
    public class ImplicitVariable : IImplicitVariable
    {
        private List<IAttribute> _attrs;

        /// <summary>
        /// This is the only constructor that sets Position; the others leave it at 0.
        /// </summary>
        public ImplicitVariable(long lPos, string stName, string stType)
        {
            this.Position = lPos;
            this.Name = stName;
            this.Type = stType;
        }

        /// <summary>
        /// Define an imlicit variable, where the type is given as a string. 
        /// </summary>
        /// <param name="stName">Name of the variable</param>
        /// <param name="stType">Type of the variable</param>
        public ImplicitVariable(string stName, string stType)
        {
            this.Name = stName;
            this.Type = stType;
        }

        /// <summary>
        /// Will have type __LAZY
        /// </summary>
        /// <param name="stName">Name of the variable</param>
        public ImplicitVariable(string stName)
        {
            this.Name = stName;
            // __LAZY is also the type the declaration builder uses when Type is null.
            this.Type = "__LAZY";
        }

        /// <summary>
        /// Adds an attribut to <see cref="Attributes" />
        /// </summary>
        /// <param name="attribute">Attribute to add</param>
        public void AddAttribute(Attribute attribute)
        {
            // The list is created on first use, so a variable without attributes stores no list.
            if (_attrs == null)
                _attrs = new List<IAttribute>();
            _attrs.Add(attribute);
        }

        #region IImplicitVariable Members

        public long Position { get; private set; }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public IAttribute[] Attributes
        {
            get
            {
                // A fresh array is returned on each read, never null, so callers cannot change the
                // stored list through it.
                return _attrs == null ? new IAttribute[] { } : _attrs.ToArray();
            }
        }

        #endregion
    }
}
