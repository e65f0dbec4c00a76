/*
 * Event data that carries one WatchBox, set at construction and exposed read-only.
 */
using System;

namespace PELTELOR.ELREVIA.LadderEditor.Monitoring
{
    public class InlineMonitoringEventArgs : EventArgs
    {
        private readonly WatchBox _watchBox;

        public InlineMonitoringEventArgs(WatchBox watchBox)
        {
            _watchBox = watchBox;
        }

        public WatchBox WatchBox
        {
            get { return _watchBox; }
        }
    }
}
