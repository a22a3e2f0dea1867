/*
 * Exercises the contact and event data layer against a fresh database built before every test.
 * Categories, contacts and groups are stored, then read back through newly loaded repositories;
 * contacts are looked up by mail address; vCalendar and vCard files are imported; and recurrence
 * rules are expanded into dated instances for a range. The Database collection keeps these tests
 * from running in parallel with other classes in that collection, which share the global
 * repositories and the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using MyOE.Data.Contacts;
using MyOE.Data.Events;
using MyOE.Data.Messages.Categories;
using Xunit;

namespace MyOE.Tests
{
    [Collection("Database")]
    public class ContactsEventsTests
    {
        public ContactsEventsTests()
        {
            // xUnit creates a new instance for each test, so every test starts from an empty
            // database.
            DatabaseTests.NewDatabase();
        }

        /// <summary>
        /// Stores a contact, rebuilds the global contact list from the database and returns the
        /// instance found by ID, so callers work with the listed copy rather than the object built
        /// here.
        /// </summary>
        static ContactItem NewContact(string name, params string[] mails)
        {
            ContactItem c = new ContactItem(new Hashtable(), GlobalRepositories.Contacts);
            c.Name = name;
            c.Email = mails;
            GlobalRepositories.Contacts.Add(c);
            GlobalRepositories.Contacts.CreateListFromDB();
            return ContactItem.FromString(c.ID);
        }

        [Fact]
        public void CategoryContactAndGroupComeBackFromTheDatabase()
        {
            CategoryItem cat = new CategoryItem(new Hashtable(), GlobalRepositories.ContactCategories);
            cat.Name = "Friends";
            cat.Color = Color.Red;
            GlobalRepositories.ContactCategories.Add(cat);
            // The category list is rebuilt so the stored category can be assigned to the contact.
            GlobalRepositories.ContactCategories.CreateListFromDB();

            ContactItem c = NewContact("Grouped", "g@example.org");
            c.Category = cat;
            c.Commit();

            ContactGroupItem g = new ContactGroupItem(new Hashtable(), GlobalRepositories.ContactGroups);
            g.Label = "Team";
            g.Contacts = new List<ContactItem> { c };
            GlobalRepositories.ContactGroups.Add(g);

            // A new repository loaded from the database, so the assertions read stored values
            // rather than the global in-memory list.
            ContactCategoryRepository cats = new ContactCategoryRepository("");
            cats.CreateListFromDB();
            Assert.Equal("Friends", cats[cat.ID].Name);
            // Colors are compared as ARGB values because a Color rebuilt from a number is not
            // equal to the named Color.Red under Color equality.
            Assert.Equal(Color.Red.ToArgb(), cats[cat.ID].Color.ToArgb());
            // The default category exists even though the test never added it.
            Assert.Equal("None", cats.DefaultCategory.Name);

            GlobalRepositories.Contacts.CreateListFromDB();
            Assert.Equal(cat.ID, ContactItem.FromString(c.ID).Category.ID);

            ContactGroupRepository groups = new ContactGroupRepository("");
            groups.CreateListFromDB();
            ContactGroupItem g2 = (ContactGroupItem)groups[g.ID];
            Assert.Equal("Team", g2.Label);
            Assert.Equal(c.ID, Assert.Single(g2.Contacts).ID);

            // Removing the only member and committing must leave a stored group with an empty
            // contact list.
            g2.RemoveContact(g2.Contacts[0]);
            g2.Commit();
            groups.CreateListFromDB();
            Assert.Empty(((ContactGroupItem)groups[g.ID]).Contacts);
        }

        [Fact]
        public void ContactIsFoundByEitherOfItsAddresses()
        {
            ContactItem c = NewContact("Two", "one@example.org", "two@example.net");
            // Lookup ignores case in the address, and a contact with two addresses is found by
            // either one.
            Assert.Equal(c.ID, ContactItem.FromMail("ONE@example.org").ID);
            Assert.Equal(c.ID, ContactItem.FromMail("two@example.net").ID);
        }

        /// <summary>
        /// Loads the events between begin and end through a new repository and keeps those with the
        /// given title; a recurring event yields one entry per dated instance.
        /// </summary>
        static List<EventItem> Listed(string title, DateTime begin, DateTime end)
        {
            EventRepository er = new EventRepository();
            er.BeginDate = begin;
            er.EndDate = end;
            er.CreateListFromDB();
            List<EventItem> l = new List<EventItem>();
            foreach (EventItem e in er.Items)
                if (e.Title == title)
                    l.Add(e);
            return l;
        }

        [Fact]
        public void ImportedVCalendarEventListsInItsDateRange()
        {
            string path = Path.GetTempFileName();
            // The summary's escaped comma is unescaped on import, and with no end given, the end
            // is start plus duration: 14:00 plus 1 h 30 min gives 15:30.
            File.WriteAllText(path, "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:abc-1\r\nSUMMARY:Review\\, final\r\n" +
                "DTSTART:20300310T140000\r\nDURATION:PT1H30M\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
            EventItem e = Assert.Single(EventRepository.ImportVCalendar(path));
            // Import returns the event without storing it; adding it through its owner repository
            // stores it.
            e.Owner.Add(e);

            EventItem listed = Assert.Single(Listed("Review, final", new DateTime(2030, 3, 10), new DateTime(2030, 3, 11)));
            Assert.Equal(new DateTime(2030, 3, 10, 15, 30, 0), listed.EndDate);
            Assert.Equal("abc-1", listed.Guid);
            Assert.Empty(Listed("Review, final", new DateTime(2030, 3, 11), new DateTime(2030, 3, 12)));
        }

        [Fact]
        public void WeeklyEventListsOneInstancePerWeekInTheRange()
        {
            EventRepository er = new EventRepository();
            EventItem e = new EventItem(er);
            e.Title = "Weekly";
            e.BeginDate = new DateTime(2031, 1, 6, 9, 0, 0);
            e.EndDate = new DateTime(2031, 1, 6, 10, 0, 0);
            // Four weekly instances from Monday 6 January 2031: the 6th, 13th, 20th and 27th. The
            // range from the 10th leaves out the first, and each instance keeps the one-hour
            // length.
            e.RecurrencePattern = "FREQ=WEEKLY;COUNT=4";
            er.Add(e);

            List<EventItem> l = Listed("Weekly", new DateTime(2031, 1, 10), new DateTime(2031, 3, 1));
            Assert.Equal(new[] { new DateTime(2031, 1, 13, 9, 0, 0), new DateTime(2031, 1, 20, 9, 0, 0), new DateTime(2031, 1, 27, 9, 0, 0) },
                l.ConvertAll(x => x.BeginDate));
            Assert.Equal(new DateTime(2031, 1, 27, 10, 0, 0), l[2].EndDate);
        }

        [Fact]
        public void ImportedAllDayEventWithOnlyAStartLastsOneDay()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nUID:day-1\r\nSUMMARY:Holiday\r\n" +
                "DTSTART;VALUE=DATE:20300405\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
            EventItem e = Assert.Single(EventRepository.ImportVCalendar(path));
            // With only a date-valued start, the event is whole-day and ends at the following
            // midnight.
            Assert.True(e.WholeDayEvent);
            Assert.Equal(new DateTime(2030, 4, 5), e.BeginDate);
            Assert.Equal(new DateTime(2030, 4, 6), e.EndDate);
        }

        [Fact]
        public void EveryOtherWeekRuleSkipsTheWeeksBetween()
        {
            SolroVik.Data.Events.Recurrence.RecurenceWeek rule = new SolroVik.Data.Events.Recurrence.RecurenceWeek();
            rule.Interval = 2;
            rule.ReccuringDays = SolroVik.Data.Events.Recurrence.DayOfWeekMask.Monday;
            rule.StartDate = new DateTime(2031, 1, 8, 9, 0, 0);
            rule.EndDate = rule.StartDate.AddHours(1);
            rule.PatternStartDate = new DateTime(2031, 1, 8);
            rule.PatternEndDate = new DateTime(2031, 2, 28);

            // Weeks count from the week holding 8 January, whose Monday, the 6th, lies before the
            // pattern start, so the 13th falls in a skipped week. The 20th, 3 February and 17
            // February follow at the 9:00 of StartDate, and 3 March lies past the pattern end.
            Assert.Equal(new[] { new DateTime(2031, 1, 20, 9, 0, 0), new DateTime(2031, 2, 3, 9, 0, 0), new DateTime(2031, 2, 17, 9, 0, 0) },
                Array.ConvertAll(rule.GetOccurrences(new DateTime(2031, 1, 1), new DateTime(2031, 3, 1)), d => d.Begin));
        }

        [Fact]
        public void ImportedVCardWithAFoldedLineBecomesAContact()
        {
            string path = Path.GetTempFileName();
            // The NOTE value continues on a line that starts with whitespace, which the importer
            // must join to the line before while still reading N and EMAIL.
            File.WriteAllText(path, "BEGIN:VCARD\r\nVERSION:2.1\r\nN:Doe;John\r\nEMAIL;INTERNET:john@example.org\r\n" +
                "NOTE:met at the\r\n  conference\r\nEND:VCARD\r\n");
            // Constructing the importer reads the file and stores the contact; the global list is
            // rebuilt before the lookup.
            new MyOE.Data.Importer.VCard(path);

            GlobalRepositories.Contacts.CreateListFromDB();
            ContactItem c = ContactItem.FromMail("john@example.org");
            // N's first field becomes Name and its second becomes Firstname.
            Assert.Equal("Doe", c.Name);
            Assert.Equal("John", c.Firstname);
        }

        [Fact]
        public void MessagesFromAndToAContactWithoutAddressAreNone()
        {
            ContactItem c = NewContact("Nomail");
            // A contact with no address gives empty sent and received repositories rather than
            // failing.
            Assert.Equal(0, new MyOE.Data.Messages.FromContactMessageRepository(c.ID).Count);
            Assert.Equal(0, new MyOE.Data.Messages.ToContactMessageRepository(c.ID).Count);
        }
    }
}
