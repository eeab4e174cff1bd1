// Stand-in for Add-in Express (AddinExpress.MSO): ADXExcelWorksheetEvents, the base of a class
// handling one worksheet's events. The Process methods are what a subclass overrides; here they
// do nothing unless overridden.
using System;

namespace AddinExpress.MSO
{
    public abstract class ADXExcelWorksheetEvents
    {
        /// <summary>
        /// The module argument is ignored and nothing here calls the Process methods. In Add-in
        /// Express, an events object connected to a worksheet has them called when Excel raises
        /// that sheet's events.
        /// </summary>
        protected ADXExcelWorksheetEvents(ADXAddinModule module)
        {
        }

        public virtual void ProcessActivate()
        {
        }

        public virtual void ProcessBeforeDoubleClick(object targetRange, Int32 elementId, Int32 arg1, Int32 arg2, ADXCancelEventArgs e)
        {
        }

        public virtual void ProcessBeforeRightClick(object target, ADXCancelEventArgs e)
        {
        }

        public virtual void ProcessCalculate()
        {
        }

        public virtual void ProcessChange(object targetRange)
        {
        }

        public virtual void ProcessDeactivate()
        {
        }

        public virtual void ProcessDragOver()
        {
        }

        public virtual void ProcessDragPlot()
        {
        }

        public virtual void ProcessFollowHyperlink(object target)
        {
        }

        public virtual void ProcessMouseDown(Int32 button, Int32 shift, Int32 x, Int32 y)
        {
        }

        public virtual void ProcessMouseMove(Int32 button, Int32 shift, Int32 x, Int32 y)
        {
        }

        public virtual void ProcessMouseUp(Int32 button, Int32 shift, Int32 x, Int32 y)
        {
        }

        public virtual void ProcessPivotTableUpdate(object target)
        {
        }

        public virtual void ProcessResize()
        {
        }

        public virtual void ProcessSelect(Int32 elementId, Int32 arg1, Int32 arg2)
        {
        }

        public virtual void ProcessSelectionChange(object target)
        {
        }

        public virtual void ProcessSeriesChange(Int32 seriesIndex, Int32 pointIndex)
        {
        }
    }
}
