using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
namespace Authen {
    public class TestTests {
        /// <summary>
        /// xUnit builds a new instance for every test, but Start returns early once the listener
        /// exists, so every test shares one server and its recorded lists.
        /// </summary>
        public TestTests() {
            StandIns.Start();
        }
        // The functions show modal message boxes: a timer on the calling thread closes them.
        static T Closing<T>(Func<T> call) {
            // A Windows Forms timer ticks through the calling thread's message loop, which the
            // modal box keeps running. So the tick can close the box after about 200 ms.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close(); };
            timer.Start();
            try {
                return call();
            } finally {
                // Disposing stops the timer, so later calls made without Closing keep their forms
                // open.
                timer.Dispose();
            }
        }
        static StandIns.Exchange Last(string path) {
            lock (StandIns.Served) {
                // Served is shared across tests and filled on the server thread. The newest match
                // is taken, and Last throws if the path was never served.
                return StandIns.Served.Last(e => e.Path == path);
            }
        }
        [Fact]
        public void AddsAndShowsTheNumbers() {
            Assert.Equal(5, Closing(() => Test.AddInteger(2, 3)));
            Assert.Equal(3.75, Closing(() => Test.AddDouble(1.5, 2.25)));
            Assert.Equal("3.75", Closing(() => Test.AddDoubleString(1.5, 2.25)));
        }
        [Fact]
        public void CreateMD5IsTheUpperCaseHexDigest() {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Test.CreateMD5("abc"));
        }
        [Fact]
        public void SendLineDeliversTheMessageAndReportsARefusal() {
            Assert.True(Closing(() => Test.SendLine("tok", "hello world")));
            Assert.Contains(StandIns.Delivered, d => d.Key == "tok" && d.Value == "hello world");
            Assert.False(Closing(() => Test.SendLine("", "x")));
            Assert.Equal(401, Last("/api/notify").Status);
            Assert.DoesNotContain(StandIns.Delivered, d => d.Value == "x");
        }
        [Fact]
        public void LoginIsRefusedAndLogoutIsSent() {
            Assert.False(Closing(() => Test.login("1001", "demo")));
            StandIns.Exchange sent = Last("/authen.php");
            Assert.Equal("1001", sent.Fields["account"]);
            Assert.Equal("demo", sent.Fields["MTinform"]);
            Assert.Equal("", Test.returnString(""));
            Assert.True(Closing(() => Test.logout("1001", "demo")));
            Assert.Equal("1001", Last("/logout.php").Fields["account"]);
        }
        [Fact]
        public void GetCalendarGivesTheNextEventOrError() {
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d \d\d:\d\d (FOMC Statement|Non-Farm Payrolls)$", Test.Get_Calendar("US"));
            Assert.Equal("Error", Test.Get_Calendar(""));
        }
    }
}
