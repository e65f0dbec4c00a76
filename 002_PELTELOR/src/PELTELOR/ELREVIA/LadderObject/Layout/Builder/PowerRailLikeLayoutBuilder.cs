/*
 * Base for builders of rail-style end elements. Build returns a one-cell plain element with the
 * power rail glyph and the network-closed marker, wrapped in a stretch shelf hinted as a rail
 * connection. Derived classes can override Build to change the glyph or wrapping.
 */
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using System;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder
{
    public abstract class PowerRailLikeLayoutBuilder<TLayoutBuilder> : ILayoutBuilder<TLayoutBuilder, PowerRailLikeLayoutBuilder<TLayoutBuilder>.ISetup, ContainerElementBase>
        where TLayoutBuilder : PowerRailLikeLayoutBuilder<TLayoutBuilder>
    {
        protected readonly ILadderPath? _path;

        protected PowerRailLikeLayoutBuilder()
        {
        }

        protected PowerRailLikeLayoutBuilder(ILadderPath path)
        {
            _path = path;
        }

        #region public API

        /// <summary>
        /// Returns the builder cast to TLayoutBuilder, which works when the derived class names
        /// itself as the type argument, as TerminatorLayoutBuilder does; ISetup declares no
        /// members.
        /// </summary>
        public TLayoutBuilder Setup(Action<ISetup> action)
        {
            return (TLayoutBuilder)this;
        }

        public virtual ContainerElementBase Build()
        {
            var ple = new PlainElement(1, 1, null, _path);
            
            ple.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.Glyph, RenderingAttributes.Glyph.PowerRail);
            ple.RenderingAttributes.Add(RenderingAttributes.GraphicalElement.NetworkIsClosed, null);

            return new StretchShelfElement(new LayoutElementBase[] { ple }, new[] { 0 })
            {
                Hint = "rail connection"
            };
        }

        #endregion

        #region interfaces

        #region "ISetup"

        public interface ISetup
        {


        }
        #endregion

        #endregion
    }
}
