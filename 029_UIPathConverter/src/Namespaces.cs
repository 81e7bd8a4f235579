// FlowChartConverter.cs imports VALVINOR.Core.ConditionBuilder, which 060 does not have yet; nothing of it is used.
namespace VALVINOR.Core.ConditionBuilder
{
}
