/*
 * With InfoCenterScheduled and ScheduleEnabled set on the Nirvana key, the Scheduler should run
 * checkschedule.wsf and then scan.wsf through wscript.exe from AppDir. Each run adds one line to
 * the calls log.
 */
namespace DraleVan.Tests {
    using System;
    using Xunit;

    /// <summary>
    /// The scheduled scans of the products that ask for them
    /// </summary>
    public class SchedulerTests {
        [Fact]
        public void ScheduledProductGetsCheckScheduleThenScan() {
            StandIns.Start();
            Scheduler scheduler = new Scheduler();
            DateTime started = DateTime.Now;
            scheduler.Start();
            StandIns.PumpUntil(() => StandIns.Lines(StandIns.Calls).Length >= 1, 10);
            // Reaching the first call within the limit shows that waiting on checkschedule does
            // not block the timer's thread.
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(10), "The wait for checkschedule holds up the message loop");
            StandIns.PumpUntil(() => StandIns.Lines(StandIns.Calls).Length >= 2, 40);
            scheduler.Stop();

            Assert.Equal(new[] {
                string.Format("wscript.exe //B {0}\\checkschedule.wsf", StandIns.AppDir),
                string.Format("wscript.exe //B {0}\\scan.wsf", StandIns.AppDir) }, StandIns.Lines(StandIns.Calls));
        }
    }
}
