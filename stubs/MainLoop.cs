// Stand-in for the macOS main run loop (not Apple's code): NSApplication.Main runs it on the
// thread that calls it, and all that is posted to the main thread runs there, one at a time.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Foundation
{
    sealed class MainLoop : SynchronizationContext
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;
        static bool running;

        public static bool IsMainThread => Thread.CurrentThread == thread;

        public static void Post(Action action) => queue.Add(action);

        public override void Post(SendOrPostCallback callback, object state) => Post(() => callback(state));

        public override SynchronizationContext CreateCopy() => this;

        public static void Run(Action start)
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(new MainLoop());
            running = true;
            start();
            while (running)
            {
                queue.Take()();
            }
        }

        public static void Stop() => running = false;
    }
}
