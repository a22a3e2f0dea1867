/*
 * Parses free-text quick-event entries into a start, an end, a whole-day flag and the leftover
 * description, all relative to today's date.
 */
using System;
using MyOE.Data.Events;
using Xunit;

namespace MyOE.Tests
{
    public class EventParserTests
    {
        [Fact]
        public void QuickEventTextGivesItsTimeRangeAndDescription()
        {
            // "tomorrow" sets the day, "12:30 to 13:30" sets both times, and the remaining words
            // form the description.
            EventInfo info = EventParser.GetEventInfo("lunch tomorrow 12:30 to 13:30");
            DateTime tomorrow = DateTime.Today.AddDays(1);
            Assert.Equal(tomorrow.AddHours(12).AddMinutes(30), info.StartDate);
            Assert.Equal(tomorrow.AddHours(13).AddMinutes(30), info.EndDate);
            Assert.False(info.WholeDay);
            Assert.Equal("lunch", info.Description);
        }

        [Fact]
        public void NumberAfterAtIsTheStartHour()
        {
            // "with Bob" stays in the description; no end time is asserted.
            EventInfo info = EventParser.GetEventInfo("lunch with Bob tomorrow at 12");
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(12), info.StartDate);
            Assert.False(info.WholeDay);
            Assert.Equal("lunch with Bob", info.Description);
        }

        [Fact]
        public void WeekdayWithoutTimeIsAWholeDayInTheCurrentWeek()
        {
            EventInfo info = EventParser.GetEventInfo("meeting friday");
            // The week runs from Monday to Sunday, so on a Sunday it is the Friday two days before.
            DateTime friday = DateTime.Today.AddDays(4 - ((int)DateTime.Today.DayOfWeek + 6) % 7);
            Assert.Equal(friday, info.StartDate);
            Assert.True(info.WholeDay);
            Assert.Equal("meeting", info.Description);
        }
    }
}
