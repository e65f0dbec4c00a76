namespace PELTELOR.ELREVIA.LadderEditor.Monitoring
{
    /// <summary>
    /// Handles a change of the monitored values of an editor.
    /// </summary>
    public delegate void InlineMonitoringEventHandler(object sender, InlineMonitoringEventArgs e);
}
