/*
 * Checks that a named mutex left held by a thread that ended without releasing it makes the first
 * SharedPropertyManager.Load throw SharedPropertyException, while a second Load on the same
 * manager completes within ten seconds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SetupTools;
using Xunit;

namespace SetupTools.Tests
{
    public class SharedPropertyManagerTests
    {
        [Fact]
        public void ALockLeftByAnEndedHolderIsReportedOnceAndThenFree()
        {
            var applicationId = Guid.NewGuid().ToString("N");
            using (new SharedPropertyHost(applicationId))
            {
                // The thread opens the host's mutex by its derived id and acquires it, then ends
                // without releasing it, so the mutex is left abandoned.
                var holder = new Thread(() => Mutex.OpenExisting(SharedPropertyDefaults.MutexId(applicationId)).WaitOne());
                holder.Start();
                holder.Join();
                var manager = new SharedPropertyManager(applicationId);

                Assert.Throws<SharedPropertyException>(() => manager.Load());
                Assert.True(Task.Run(() => manager.Load()).Wait(TimeSpan.FromSeconds(10)));
            }
        }
    }
}
