/*
 * Wires up the WPF application's startup and exit. On startup it rejects performance-measurement
 * options outside Debug builds and claims the single-instance slot. It then optionally starts a
 * debug performance monitor and passes the shared HttpClient, cancellation source and
 * single-instance controller to a startup controller, which begins loading the weather. On exit it
 * either releases only the single-instance controller, when startup produced no shutdown
 * controller, or disposes the monitor and runs the shutdown controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows;
using TvWeatherClock.Services;

namespace TvWeatherClock;

public partial class App : Application
{
    private readonly HttpClient _httpClient = new();
    private CancellationTokenSource _shutdownCts = new();
    private readonly AppSingleInstanceController _singleInstanceController = new();
    private AppShutdownController? _shutdownController;
    private DebugPerformanceMonitor? _debugPerformanceMonitor;

    private void OnStartup(object sender, StartupEventArgs e)
    {
        var args = GetStartupArgs(e);
        // Checked before the options are parsed, so a non-Debug build given measurement flags
        // shows a message and quits without starting anything.
        if (!CanContinueWithPerformanceOptions(args))
        {
            Shutdown();
            return;
        }

        var debugPerformanceOptions = DebugPerformanceOptions.Parse(args);

        if (!_singleInstanceController.TryStart())
        {
            Shutdown();
            return;
        }

        // Shutdown goes through the dispatcher, which runs it on the UI thread whichever thread
        // the monitor calls from.
        _debugPerformanceMonitor = DebugPerformanceMonitor.Start(debugPerformanceOptions, () =>
            Dispatcher.Invoke(Shutdown));
        _debugPerformanceMonitor?.MarkMilestone("monitor-started");

        var startupController = new AppStartupController(
            _httpClient,
            _shutdownCts,
            _singleInstanceController,
            () => Shutdown());
        var startupRuntime = startupController.Start(debugPerformanceOptions, MarkStartupMilestone);
        _shutdownController = startupRuntime.ShutdownController;
        startupRuntime.StartWeatherOnStartupAsync();
    }

    private void OnExit(object sender, ExitEventArgs e)
    {
        // Still null when startup returned early, so only the single-instance controller needs
        // releasing.
        if (_shutdownController is null)
        {
            _singleInstanceController.Dispose();
            return;
        }

        _debugPerformanceMonitor?.Dispose();
        _shutdownController.Run();
    }

    private static string[] GetStartupArgs(StartupEventArgs e)
    {
        // When WPF passed no arguments, falls back to the process command line minus the
        // executable path at index 0.
        if (e.Args.Length > 0)
        {
            return e.Args;
        }

        return Environment.GetCommandLineArgs()
            .Skip(1)
            .ToArray();
    }

    private void MarkStartupMilestone(string name)
    {
        _debugPerformanceMonitor?.MarkMilestone(name);
    }

    private static bool CanContinueWithPerformanceOptions(IReadOnlyList<string> args)
    {
        if (!DebugPerformanceOptions.ContainsPerformanceOption(args))
        {
            return true;
        }

        if (DebugPerformanceOptions.IsDebugBuild)
        {
            return true;
        }

        MessageBox.Show(
            "パフォーマンス計測用のコマンドラインオプションはDebugビルドの実行ファイルでのみ使用できます。",
            "テレビ天気時計",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
        return false;
    }
}
