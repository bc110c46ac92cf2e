/*
 * Builds and wires the running application in one pass. It creates the shared services, applies
 * optional debug overrides to the loaded settings and hooks global exception logging. It then
 * builds the main clock window with its view models and weather controller, followed by the
 * settings window, tray, system-event and shutdown controllers, and finally starts the clock and
 * the weather timer. Objects are created in dependency order. The settings window reaches the tray
 * through a late-bound getter because each needs the other. Start returns an AppStartupRuntime
 * holding the shutdown controller and the weather controller.
 */
using System.Net.Http;
using System.Threading;
using TvWeatherClock.Models;
using TvWeatherClock.ViewModels;

namespace TvWeatherClock.Services;

internal sealed class AppStartupController
{
    private readonly HttpClient _httpClient;
    private readonly CancellationTokenSource _shutdownCts;
    private readonly AppSingleInstanceController _singleInstanceController;
    /// <summary>
    /// The same exit delegate goes to the exception logger and to the tray's exit item, so a fatal
    /// unhandled exception and a user exit take the same path.
    /// </summary>
    private readonly Action _shutdown;

    public AppStartupController(
        HttpClient httpClient,
        CancellationTokenSource shutdownCts,
        AppSingleInstanceController singleInstanceController,
        Action shutdown)
    {
        _httpClient = httpClient;
        _shutdownCts = shutdownCts;
        _singleInstanceController = singleInstanceController;
        _shutdown = shutdown;
    }

    /// <summary>
    /// Milestone labels are reported only when markStartupMilestone is supplied. Null debug options
    /// mean debug mode is off, no settings are overridden and the window gets default flags.
    /// </summary>
    public AppStartupRuntime Start(
        DebugPerformanceOptions? debugPerformanceOptions = null,
        Action<string>? markStartupMilestone = null)
    {
        markStartupMilestone?.Invoke("startup-controller-start");

        var services = AppServicesFactory.Create(_httpClient, debugPerformanceOptions?.Enabled == true);
        markStartupMilestone?.Invoke("services-created");
        // Overrides are applied right after the services are built and before any consumer below
        // reads the settings, so every window and controller sees the debug values.
        debugPerformanceOptions?.ApplyTo(services.Settings);
        markStartupMilestone?.Invoke("settings-loaded");

        // Exception hooks are wired before any window or controller is constructed, so failures
        // during the rest of startup are logged.
        var logging = new AppUnhandledExceptionLogger(services.Log, _shutdown);
        logging.Wire();

        var logFolderController = new AppLogFolderController(services.Log);
        var mainContext = CreateMainClockContext(services, debugPerformanceOptions);
        markStartupMilestone?.Invoke("main-window-created");
        ShowMainWindowIfConfigured(services, mainContext.MainWindow);
        markStartupMilestone?.Invoke("main-window-show-requested");

        // The tray and settings window refer to each other. The settings window is built first and
        // given a lambda that reads trayController when it is called. Before the assignment below
        // it yields null, afterwards the tray instance, which is why the getter returns a nullable
        // type.
        AppTrayController? trayController = null;
        var settingsWindowController = CreateSettingsWindowController(
            services,
            mainContext,
            () => trayController);
        trayController = CreateTrayController(
            services,
            mainContext,
            settingsWindowController,
            logFolderController);

        var systemEventController = CreateSystemEventController(services, mainContext);

        // Gets the same late-bound tray getter and the system event controller; this is the object
        // handed back inside AppStartupRuntime.
        var shutdownController = CreateShutdownController(
            services,
            mainContext,
            systemEventController,
            () => trayController);
        markStartupMilestone?.Invoke("controllers-created");

        // Runtime services start only after every controller exists. ClockService.Start raises its
        // first Tick synchronously, so anything subscribed during construction receives it.
        StartRuntimeServices(services, mainContext);
        markStartupMilestone?.Invoke("runtime-services-started");

        return new AppStartupRuntime(shutdownController, mainContext.WeatherController, markStartupMilestone);
    }

    /// <summary>
    /// The weather controller owns the WeatherViewModel, which is passed into MainClockViewModel
    /// alongside the clock view model. Each debug value given to the window is false or null when
    /// no debug options exist.
    /// </summary>
    private static AppStartupMainContext CreateMainClockContext(
        AppServices services,
        DebugPerformanceOptions? debugPerformanceOptions)
    {
        var clockService = services.ClockService;
        var clockViewModel = new ClockViewModel(clockService, services.Settings.Clock);
        var weatherController = new AppWeatherController(
            services.WeatherService,
            services.CacheService,
            services.Settings,
            services.Log);
        var mainViewModel = new MainClockViewModel(services.Settings, clockViewModel, weatherController.ViewModel);
        return new AppStartupMainContext(
            clockService,
            weatherController,
            mainViewModel,
            new MainClockWindow(
                mainViewModel,
                services.Settings,
                services.SettingsService,
                services.PlacementService,
                debugPerformanceOptions?.OpaqueWindow == true,
                debugPerformanceOptions?.TickerFrameRate,
                debugPerformanceOptions?.TickerStartupDelayMilliseconds,
                debugPerformanceOptions?.TickerBitmapCacheEnabled));
    }

    private static void ShowMainWindowIfConfigured(
        AppServices services,
        MainClockWindow mainWindow)
    {
        // When StartVisible is false the window is still built but left hidden; the tray's
        // visibility toggle can show it later.
        if (services.Settings.Tray.StartVisible)
        {
            mainWindow.Show();
        }
    }

    private static AppSettingsWindowController CreateSettingsWindowController(
        AppServices services,
        AppStartupMainContext mainContext,
        Func<AppTrayController?> getTrayController)
    {
        return new AppSettingsWindowController(
            services.Settings,
            services.SettingsService,
            services.CacheService,
            services.GeocodingService,
            mainContext.ClockService,
            services.PlacementService,
            mainContext.WeatherController,
            mainContext.MainWindow,
            mainContext.MainViewModel,
            getTrayController);
    }

    private AppTrayController CreateTrayController(
        AppServices services,
        AppStartupMainContext mainContext,
        AppSettingsWindowController settingsWindowController,
        AppLogFolderController logFolderController)
    {
        // Weather refresh, settings window and log folder actions are passed as method-group
        // delegates, so the tray holds no reference to those controllers.
        return new AppTrayController(
            services.Settings,
            services.SettingsService,
            mainContext.MainWindow,
            mainContext.WeatherController.RefreshAsync,
            settingsWindowController.OpenWindow,
            logFolderController.OpenFolder,
            _shutdown);
    }

    private static AppSystemEventController CreateSystemEventController(
        AppServices services,
        AppStartupMainContext mainContext)
    {
        return new AppSystemEventController(
            services.Settings,
            services.Log,
            mainContext.ClockService,
            mainContext.WeatherController,
            mainContext.MainWindow,
            services.PlacementService);
    }

    private AppShutdownController CreateShutdownController(
        AppServices services,
        AppStartupMainContext mainContext,
        AppSystemEventController systemEventController,
        Func<AppTrayController?> getTrayController)
    {
        return new AppShutdownController(
            _shutdownCts,
            _httpClient,
            services.Log,
            mainContext.ClockService,
            mainContext.WeatherController,
            systemEventController,
            mainContext.MainWindow,
            getTrayController,
            _singleInstanceController);
    }

    /// <summary>
    /// Starts the clock loop and the periodic weather timer. RestartTimer only schedules the next
    /// refresh and does not fetch immediately.
    /// </summary>
    private static void StartRuntimeServices(AppServices services, AppStartupMainContext mainContext)
    {
        mainContext.ClockService.Start();
        mainContext.WeatherController.RestartTimer();
        services.Log.Info("Application started.");
    }
}
