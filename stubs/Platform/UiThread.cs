// Stands in for the Windows platform: WinUI's UI thread, its dispatcher queue and timers.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace PlatformStandIn;

/// <summary>
/// One thread runs every queued action in turn; awaits on it come back to it, as on WinUI.
/// </summary>
public sealed class UiThread : IDispatcherProvider, IDispatcher
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int pending;

    public UiThread()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "UI thread" };
        thread.Start();
    }

    void Run()
    {
        SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Unhandled on the UI thread: " + e);
            }
            finally
            {
                Interlocked.Decrement(ref pending);
            }
        }
    }

    public IDispatcher GetForCurrentThread() => this;

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref pending);
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new DispatcherTimer(this);

    /// <summary>
    /// Runs the function on the UI thread and waits for its result; its exception is thrown here.
    /// </summary>
    public T Invoke<T>(Func<T> function)
    {
        if (!IsDispatchRequired)
        {
            return function();
        }

        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { result.SetResult(function()); }
            catch (Exception e) { result.SetException(e); }
        });
        return result.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return true; });

    /// <summary>
    /// Returns once nothing has been queued or run on the UI thread for a tenth of a second.
    /// </summary>
    public void WaitIdle()
    {
        var quiet = 0;
        while (quiet < 5)
        {
            Thread.Sleep(20);
            quiet = Volatile.Read(ref pending) == 0 ? quiet + 1 : 0;
        }
    }

    sealed class UiSynchronizationContext(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object? state) => ui.Dispatch(() => callback(state));

        public override void Send(SendOrPostCallback callback, object? state) => ui.Invoke(() => callback(state));

        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class DispatcherTimer(UiThread ui) : IDispatcherTimer
    {
        Timer? timer;
        int run;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            IsRunning = true;
            var thisRun = ++run;
            timer = new Timer(_ => ui.Dispatch(() => OnTick(thisRun)), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            IsRunning = false;
            timer?.Dispose();
            timer = null;
        }

        void OnTick(int tickRun)
        {
            // A tick queued before Stop, or before the timer was started again, is dropped.
            if (!IsRunning || tickRun != run)
            {
                return;
            }

            if (!IsRepeating)
            {
                Stop();
            }

            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
