/*
 * Runs both high-resolution timer types through one shared check of period clamping and of start
 * and stop. It also checks that the background worker runs its work on a pool thread and reports a
 * thrown exception through its completion event.
 */
using System;
using System.Threading;
using GalsaVio.Threading;
using GalsaVio.Timers;
using Xunit;

namespace Midi.Net.Tests
{
    public class TimerTests
    {
        [Theory]
        [InlineData(typeof(MultimediaTimer))]
        [InlineData(typeof(TimerQueueTimer))]
        public void TimerTicksBetweenStartAndStop(Type timerType)
        {
            var timer = (HighResolutionTimer)Activator.CreateInstance(timerType);
            var ticks = 0;
            timer.Tick += (sender, e) => Interlocked.Increment(ref ticks);
            // A period of zero is clamped up to MinimumPeriod, and int.MaxValue is clamped down to
            // MaximumPeriod.
            timer.Period = 0;
            Assert.Equal(timer.MinimumPeriod, timer.Period);
            timer.Period = int.MaxValue;
            Assert.Equal(timer.MaximumPeriod, timer.Period);
            timer.Period = 5;

            Assert.True(timer.Start());
            // Tick runs on another thread, so the count is changed with Interlocked and read with
            // Volatile.
            Assert.True(Wait.For(() => Volatile.Read(ref ticks) >= 3));
            Assert.True(timer.Stop());
            Assert.False(timer.IsRunning);
            var stoppedAt = Volatile.Read(ref ticks);
            // Fifty milliseconds covers ten 5 ms periods; the count must not move during them if
            // Stop took effect.
            Thread.Sleep(50);

            Assert.Equal(stoppedAt, Volatile.Read(ref ticks));
            timer.Dispose();
        }

        [Fact]
        public void WorkerRunsOnAPoolThreadAndCompletesWithItsError()
        {
            var worker = new SimpleBackgroundWorker();
            var error = new InvalidOperationException();
            var onPool = false;
            SimpleBackgroundWorkerCompletedEventArgs completed = null;
            worker.DoWork += (sender, e) =>
            {
                onPool = Thread.CurrentThread.IsThreadPoolThread;
                // The exception must not escape; it is expected back as Completed.Error.
                throw error;
            };
            worker.Completed += (sender, e) => completed = e;

            Assert.True(worker.StartAsync());
            Assert.True(Wait.For(() => completed != null));

            Assert.True(onPool);
            Assert.Same(error, completed.Error);
            // IsBusy has already cleared by the time Completed has been observed.
            Assert.False(worker.IsBusy);
        }
    }
}
