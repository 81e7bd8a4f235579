using Activities.WorkCalendar;
using Activities.WorkCalendar.Core;
using VALVINOR;
using VALVINOR.Core.Base;

namespace DocumentActivities.Tests;

public class WorkCalendarTests
{
    private static ScriptBuilder ReadCalendar(string path) => new ScriptBuilder()
        .WithScriptVariables("calendar", typeof(IWorkCalendar))
        .WithScriptVariables("isWorkDay", typeof(bool))
        .WithScriptVariables("workingDays", typeof(List<DateTime>))
        .WithStep<ReadWorkCalendarActivity>()
            .WithPropertyValue(nameof(ReadWorkCalendarActivity.FileName), path)
            .WithPropertyExpression(nameof(ReadWorkCalendarActivity.WorkCalendar), "calendar");

    [Fact]
    public async Task ReadsCalendarAndAnswersWorkingDays()
    {
        // Production-calendar layout: year, then January..December with the non-working days;
        // '*' marks a shortened working day, '+' a moved holiday.
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
        File.WriteAllText(path,
            "Год/Месяц,Январь,Февраль,Март,Апрель,Май,Июнь,Июль,Август,Сентябрь,Октябрь,Ноябрь,Декабрь\n" +
            "2026,\"1,2,3,4,5,6,7,8,10,11,17,18,24,25,31\",\"1,7,8,14,15,21,22,23+,28\",\"1,7,8,9+,14,15,21,22,28,29\",\"4,5,11,12,18,19,25,26,30*\",\"1,2,3,9,10,11+,16,17,23,24,30,31\",\"6,7,11*,12,13,14,20,21,27,28\",\"4,5,11,12,18,19,25,26\",\"1,2,8,9,15,16,22,23,29,30\",\"5,6,12,13,19,20,26,27\",\"3,4,10,11,17,18,24,25,31\",\"1,3*,4,7,8,14,15,21,22,28,29\",\"5,6,12,13,19,20,26,27,31\"\n");

        var script = ReadCalendar(path)
            .WithStep<IsWorkDayActivity>()
                .WithPropertyExpression(nameof(IsWorkDayActivity.WorkCalendar), "calendar")
                .WithPropertyValue(nameof(IsWorkDayActivity.Date), new DateTime(2026, 2, 23))
                .WithPropertyExpression(nameof(IsWorkDayActivity.IsWorkDay), "isWorkDay")
            .WithStep<GetWorkingDaysActivity>()
                .WithPropertyExpression(nameof(GetWorkingDaysActivity.WorkCalendar), "calendar")
                .WithPropertyValue(nameof(GetWorkingDaysActivity.StartDate), new DateTime(2026, 4, 28))
                .WithPropertyValue(nameof(GetWorkingDaysActivity.EndDate), new DateTime(2026, 5, 4))
                .WithPropertyExpression(nameof(GetWorkingDaysActivity.WorkingDays), "workingDays")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "string.Join(\",\", workingDays.Select(d => d.Day))")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal("False", run.Variables["isWorkDay"]);
        Assert.Equal("28,29,30,4", Assert.Single(run.Log));
    }

    [Fact]
    public async Task MissingFileGivesFileNotFound()
    {
        var run = await RobotRun.RunAsync(ReadCalendar(Path.Combine(Path.GetTempPath(), "no-such-calendar.csv")).Build());

        Assert.StartsWith("Файл не найден", Assert.Single(run.Errors));
    }
}
