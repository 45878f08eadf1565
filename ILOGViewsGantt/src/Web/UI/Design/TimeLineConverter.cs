/*
 * Design-time object-reference converter whose GetComponentType returns ITimeLine.
 */
using System;
using ILOG.Views.Gantt;
using ILOG.Views.Internal;
namespace ILOG.Views.Gantt.Web.UI.Design
{
    internal class TimeLineConverter : ObjectReferenceConverter
    {
        protected override Type GetComponentType()
        {
            return typeof(ITimeLine);
        }
    }
}
