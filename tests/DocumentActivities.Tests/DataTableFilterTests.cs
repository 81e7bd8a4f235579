using Activities.BaseCollections.DataTable.Logic;
using Activities.BaseCollections.DataTable.Logic.Enums;

namespace DocumentActivities.Tests;

public class DataTableFilterTests
{
    [Theory]
    [InlineData(FilteringConditionOperator.Less, 5, "7", true)]
    [InlineData(FilteringConditionOperator.GreaterOrEqual, 5, "7", false)]
    [InlineData(FilteringConditionOperator.Contains, "pp", "Apple", true)]
    [InlineData(FilteringConditionOperator.NotEqual, "Apple", "Apple", false)]
    public void ComparesExpressionWithCell(FilteringConditionOperator op, object expression, string cell, bool expected)
    {
        var condition = new FilteringCondition { Operator = op, CompiledExpression = expression };

        Assert.Equal(expected, condition.Check(cell));
    }

    [Fact]
    public void CellThatIsNotANumberNeverMatchesANumber()
    {
        var condition = new FilteringCondition { Operator = FilteringConditionOperator.NotEqual, CompiledExpression = 5 };

        Assert.False(condition.Check("abc"));
    }
}
