/*
 * Tests Toolkit pieces directly, with no adapters or network: ServiceLocator with
 * Services.Register, WeakDelegateManager, DelegateCommand, DispatcherHelper's retry loops,
 * FileLogger and ToFriendlyString. The dispatcher test pumps the current thread's dispatcher
 * through DispatcherFrame.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Threading;
using Pritebex.Toolkit;
using Xunit;

namespace DirectConnect.Tests
{
    /// <summary>
    /// The Toolkit rules the app's jobs rest on: service lookup, weak event storage, commands,
    /// dispatcher retries, the log file and MAC formatting.
    /// </summary>
    public class ToolkitTests
    {
        private interface IAbsentService { }
        private interface ICounterService { }

        private class CounterService : ICounterService
        {
            /// <summary>
            /// Counts constructor runs across the process; the locator test relies on no other test
            /// registering or resolving this service.
            /// </summary>
            public static int Created;
            private CounterService() { Created++; }
        }

        [Fact]
        public void ServiceLocatorGivesNullWhenAbsentAndOneSharedInstancePerTypeRegistration()
        {
            Assert.Null(ServiceLocator.GetInstance<IAbsentService>());

            // Registering does not construct; the private constructor runs on the first
            // GetInstance, and the second call returns that same object.
            Services.Register<ICounterService, CounterService>();
            Assert.Equal(0, CounterService.Created);
            var first = ServiceLocator.GetInstance<ICounterService>();
            Assert.NotNull(first);
            Assert.Same(first, ServiceLocator.GetInstance<ICounterService>());
            Assert.Equal(1, CounterService.Created);
        }

        private class Subscriber
        {
            public int Calls;
            public void OnEvent(object sender, EventArgs e) { Calls++; }
        }

        /// <summary>
        /// Subscribes from another thread, so that no stack slot of this one keeps the subscriber
        /// alive.
        /// </summary>
        private static WeakReference AddCollectableSubscriber(WeakDelegateManager manager)
        {
            // After Join the thread's stack is gone, so the subscriber is reachable only through
            // the WeakReference and whatever the manager holds.
            WeakReference reference = null;
            var thread = new Thread(() =>
            {
                var subscriber = new Subscriber();
                manager.Add(new EventHandler(subscriber.OnEvent));
                reference = new WeakReference(subscriber);
            });
            thread.Start();
            thread.Join();
            return reference;
        }

        [Fact]
        public void WeakDelegateManagerDropsRemovedAndCollectedHandlers()
        {
            var manager = new WeakDelegateManager();
            var kept = new Subscriber();
            var removed = new Subscriber();
            manager.Add(new EventHandler(kept.OnEvent));
            manager.Add(new EventHandler(removed.OnEvent));
            // A new delegate with the same target and method equals the added one, so this removes
            // it.
            manager.Remove(new EventHandler(removed.OnEvent));
            var collected = AddCollectableSubscriber(manager);
            // If the manager held the collectable subscriber strongly, IsAlive would stay true.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(collected.IsAlive);

            foreach (EventHandler handler in manager.Enumerate<EventHandler>())
            {
                handler(this, EventArgs.Empty);
            }

            Assert.Equal(1, kept.Calls);
            Assert.Equal(0, removed.Calls);
            // Only kept remains: one call, and one entry left in the enumeration.
            Assert.Single(manager.Enumerate<EventHandler>());
        }

        [Fact]
        public void DelegateCommandRunsOnlyWhileCanExecuteAllows()
        {
            var allowed = false;
            var runs = 0;
            var command = new DelegateCommand<object>(p => runs++, p => allowed);

            // Execute while canExecute returns false does nothing; once it allows, the call
            // through ICommand runs the action once.
            command.Execute(null);
            allowed = true;
            ((System.Windows.Input.ICommand)command).Execute(null);

            Assert.Equal(1, runs);
        }

        [Fact]
        public void RepeatStopsOnFirstSuccessOrAfterCountTriesThenRunsExitAction()
        {
            var frame = new DispatcherFrame();
            var tries = 0;
            var exits = 0;
            // The predicate succeeds on its second call, so tries ends at 2 and the exit action
            // runs once and ends the frame that PushFrame pumps until then.
            DispatcherHelper.Repeat(10, () => ++tries == 2, 5, () => { exits++; frame.Continue = false; });
            Dispatcher.PushFrame(frame);

            // Waiting also pumps any late tick of the first operation.
            var failedTries = 0;
            // The predicate never succeeds, so it runs exactly the given 3 times before
            // RepeatAndWait returns.
            DispatcherHelper.RepeatAndWait(10, () => { failedTries++; return false; }, 3);

            Assert.Equal(2, tries);
            Assert.Equal(1, exits);
            Assert.Equal(3, failedTries);
        }

        [Fact]
        public void FileLoggerCreatesFolderAndAppendsOneLinePerLog()
        {
            // Neither the folder nor the sub folder exists, so the logger must create both.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var path = Path.Combine(folder, "sub", "trace.log");
            try
            {
                using (var logger = new FileLogger(path))
                {
                    logger.Log(LogCategory.Info, "first");
                }
                // A second logger on the same path appends rather than overwrites; each line ends
                // with the category, a colon and the message.
                using (var logger = new FileLogger(path))
                {
                    logger.Log(LogCategory.Error, "second");
                }

                var lines = File.ReadAllLines(path);
                Assert.Equal(2, lines.Length);
                Assert.EndsWith("Info: first", lines[0]);
                Assert.EndsWith("Error: second", lines[1]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FriendlyMacStringParsesBack()
        {
            var address = new PhysicalAddress(new byte[] { 0x0A, 0xBC, 0x01, 0xFF, 0x10, 0x2E });
            // Upper case, two hex digits per byte, dash-separated, which PhysicalAddress.Parse
            // reads back to an equal address.
            var text = address.ToFriendlyString();
            Assert.Equal("0A-BC-01-FF-10-2E", text);
            Assert.Equal(address, PhysicalAddress.Parse(text));
        }
    }
}
