using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Layout.Collections;
using static PELTELOR.ELREVIA.LadderObject.Layout.RenderingAttributes;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Elements
{
    /// <summary>
    /// The base class for layout elements. Contains all information ("state" should do as well) about a layout element, except
    /// its type. Elements may be grouped, hierarchical.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public abstract class LayoutElementBase : ILayoutElementBase
    {
        /// <summary>
        /// Null means the value has not been calculated yet; the public properties throw until it
        /// is set.
        /// </summary>
        private float? _x;
        private float? _y;
        private float? _width;
        private float? _height;
        private float? _leftAxis, _rightAxis;

        #region Abstract methods
        /// <summary>
        /// Visits an element with the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public abstract void Accept(ILayoutElementVisitor visitor);

        /// <summary>
        /// Sets the size and axis of this element. Might be called multiple times (especially for shelves and
        /// stacks) in which case subsequent calls must not make the element smaller.
        /// </summary>
        /// <param name="tms">The text measurement service.</param>
        /// <param name="initialCall">Specifies if the call is the initial one (all child elements already layouted) or
        /// if it is a call after a child element has been made bigger (child elements might not be layouted yet because
        /// height/width is visited before children).</param>
        public abstract void SetSizeAndAxes(ITextMeasurementService tms, bool initialCall);
        #endregion

        #region Rendering attributes
        /// <summary>
        /// Gets the dictionary with rendering attributes of this element. If any, they will override the rendering settings
        /// given to the text rendering service.
        /// </summary>
        public IDictionary<GraphicalElement, object> RenderingAttributes { get; } =
            new SlimDictionary<GraphicalElement, object>();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutElementBase"/> class.
        /// </summary>
        /// <param name="sizeSyncInfo">The information about which elements have to get the same size as this one. May be
        /// <c>null</c> or <see cref="SizeSyncInfo.None"/> if none should.</param>
        /// <param name="path">The layout element path for <see cref="ILayoutElementBase.Path"/>.</param>
        protected LayoutElementBase(SizeSyncInfo sizeSyncInfo, Identification.ILadderPath path)
        {
            // A null SizeSyncInfo is normalised so callers never have to check for null.
            SizeSyncInfo = sizeSyncInfo ?? SizeSyncInfo.None;
            Path = path;
        }

        /// <inheritdoc />
        public float X => GetOrThrow(_x, nameof(X));

        /// <inheritdoc />
        public float Y => GetOrThrow(_y, nameof(Y));

        /// <inheritdoc />
        public float Width => GetOrThrow(_width, nameof(Width));

        /// <inheritdoc />
        public float Height => GetOrThrow(_height, nameof(Height));

        /// <inheritdoc />
        public float LeftAxis => GetOrThrow(_leftAxis, nameof(LeftAxis));

        /// <inheritdoc />
        public float RightAxis => GetOrThrow(_rightAxis, nameof(RightAxis));

        /// <inheritdoc />
        public SizeSyncInfo SizeSyncInfo { get; }

        /// <inheritdoc />
        public virtual bool HasFixedSize => false;

        /// <summary>
        /// Gets a potentially <c>null</c> hint as to what this element represents in a given language (just used for
        /// debugging, not for any "real" decision during layout or rendering).
        /// </summary>
        public string? Hint { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance has already been fully layouted.
        /// </summary>
        public bool FullyLayouted { get; private set; }

        /// <summary>
        /// Gets the layout element path that identifies this element.
        /// </summary>
        public Identification.ILadderPath Path { get; }

        /// <summary>
        /// Gets a <see cref="Dictionary{T,U}"/> instance of all dimensional parameters of this instance and their current values.
        /// This method is used for creating proper exception entries.
        /// </summary>
        public IDictionary<string, float?> GetDimensionsSnapshot() => new Dictionary<string, float?>
        {
            ["x"] = _x,
            ["y"] = _y,
            ["width"] = _width,
            ["height"] = _height,
            ["leftAxis"] = _leftAxis,
            ["rightAxis"] = _rightAxis
        };

        /// <summary>
        /// Sets the position of this instance.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public void SetPosition(float x, float y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Grows this instance's size to the specified width and height values. If already bigger than the specified values,
        /// nothing happens. Does not do anything if <see cref="ILayoutElementBase.HasFixedSize"/> of this instance is <c>true</c>
        /// and its size is non-<c>null</c> already, to avoid exceptions.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void GrowSize(float width, float height)
        {
            // Once a fixed-size element has been sized, later growth requests from parents or size
            // syncing are ignored instead of resizing it.
            if (HasFixedSize && (_width.HasValue || _height.HasValue))
                return;

            // Each dimension only grows, so SetSizeAndAxes can run repeatedly without shrinking an
            // element; a larger width with a smaller height updates the width only.
            if ((!_width.HasValue) || (_width.Value < width)) _width = width;
            if ((!_height.HasValue) || (_height.Value < height)) _height = height;
        }

        /// <summary>
        /// Sets the axes of this instance. Unlike a size, the axes CAN strink as well as grow.
        /// </summary>
        /// <param name="leftAxis">The left axis.</param>
        /// <param name="rightAxis">The right axis.</param>
        public void SetAxes(float leftAxis, float rightAxis)
        {
            _leftAxis = leftAxis;
            _rightAxis = rightAxis;
        }

        /// <summary>
        /// Creates the fully-layouted version of this instance by cloning it. A fully-layouted element is the same as
        /// its predecessor, but all dimensional values are set to their non-<c>null</c> versions. This means that if
        /// an instance is not fully-layouted when calling this method, an exception is thrown. See the
        /// <see cref="FullyLayouted"/> property for further information.
        /// </summary>
        /// <exception cref="InvalidOperationException">When this instance is not in a fully-layouted state.</exception>
        public LayoutElementBase CreateFullyLayoutedClone()
        {
            // MemberwiseClone copies the fields shallowly, so the clone shares the
            // RenderingAttributes dictionary and the child references with this instance.
            var clone = (LayoutElementBase)this.MemberwiseClone();
            // The clone is checked rather than this instance, but the values are identical; an
            // unset X, Y, size or axis makes the clone fail.
            if (clone.GetDimensionsSnapshot().Values.Any(v => !v.HasValue))
            {
                throw new InvalidOperationException("Cannot create a fully layouted copy of this instance because it " +
                                                    "has still got unknown values");
            }

            clone.FullyLayouted = true;
            return clone;
        }

        #region Value retrieval methods
        /// <summary>
        /// Gets the value or throws. This is used for accessing dimensional values (which are stored as nullable fields).
        /// </summary>
        /// <typeparam name="T">The type of value.</typeparam>
        /// <param name="value">The nullable value.</param>
        /// <param name="propertyName">The property name (for the exception message).</param>
        /// <exception cref="InvalidOperationException">When the value has not been calculated yet.</exception>
        protected static T GetOrThrow<T>(T? value, string propertyName) where T : struct
        {
            if (value == null)
                throw new InvalidOperationException($"The {propertyName} property has not been calculated yet.");
            return value.Value;
        }

        /// <summary>
        /// Gets the value or throws. This is used for accessing dimensional values (which are stored in nullable fields).
        /// </summary>
        /// <typeparam name="T">The type of value.</typeparam>
        /// <param name="value">The nullable value.</param>
        /// <param name="propertyName">The property name (for the exception message).</param>
        /// <exception cref="InvalidOperationException">When the value has not been calculated yet.</exception>
        protected static T GetOrThrow<T>(T? value, string propertyName) where T : class
        {
            if (value == null)
                throw new InvalidOperationException($"The {propertyName} property has not been calculated yet.");
            return value;
        }
        #endregion

        #region Overrides of Object
        /// <inheritdoc/>
        public override string ToString()
        {
            var name = this.GetType().Name;
            // Drops "Element" and everything after it from the type name; a name starting with
            // "Element" (index 0) is left unchanged.
            var idx = name.IndexOf("Element");
            if (idx > 0)
                name = name.Substring(0, idx);
            if (!string.IsNullOrEmpty(Hint))
                name += ($" '{Hint}'");
            return name;
        }
        #endregion
    }
}
