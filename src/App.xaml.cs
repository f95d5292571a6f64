/*
 * Application entry point for the Prism and Unity desktop app. It configures NLog statically,
 * registers the database, repositories, services, views and dialogs, and runs data migrations
 * while types are still being registered. It then replaces the region manager with a
 * SafeRegionManager wrapper, so that the shell and every later navigation go through it. It starts
 * the application state keeper, applies the light or dark theme and follows the night-mode setting
 * at run time. Settings and state are written to the log after migrations and on exit, and the
 * state is backed up before the container is disposed.
 */
using System.Text.Json;
using System.Windows;
using GlavSoft.UI.WPF.Data;
using GlavSoft.UI.WPF.MVVM;
using MightyViewer.Data;
using MightyViewer.Data.State;
using MightyViewer.Exceptions;
using MightyViewer.License;
using MightyViewer.Log;
using MightyViewer.Migration;
using MightyViewer.Persistence;
using MightyViewer.Services;
using MightyViewer.Utils;
using MightyViewer.ViewModels;
using MightyViewer.Updates;
using MightyViewer.ViewModels.Settings;
using MightyViewer.ViewModels.WorkstationsList;
using MightyViewer.Views;
using NLog;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Unity;
using Unity.Lifetime;

namespace MightyViewer
{
    public partial class App: PrismApplication
    {
        
        #region PublicMembers

        public static EventHandler<bool> ThemeChanged;

        #endregion
        
        #region ProtectedMethods

        protected override Window CreateShell()
        {
            return Container.Resolve<Shell>();
        }

        /// <summary>
        /// Registers the program's parts, then migrates the database and wraps the region manager,
        /// so that the shell made after this gets the safe manager.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One database object from DbProvider is registered as an instance, so every resolve
            // of ILiteDatabase shares it.
            containerRegistry.RegisterInstance(typeof(LiteDB.ILiteDatabase), DbProvider.Get());
            containerRegistry.RegisterSingleton<ILoggerFactory, LoggerFactory>();
            RegisterSingleEntryRepos(containerRegistry);
            containerRegistry.RegisterSingleton<IGroupRepository, GroupRepository>();
            containerRegistry.RegisterSingleton<IStationsRepository, StationsRepository>();
            CreateMigrationContext(containerRegistry);
            containerRegistry.RegisterSingleton<IMigrationBackup, MigrationBackup>();
            containerRegistry.RegisterSingleton<IMigrationService, MigrationService>();
            containerRegistry.RegisterSingleton<IVersionsInfoProvider, VersionsInfoProvider>();
            containerRegistry.RegisterSingleton<IApplicationStateKeeper, ApplicationStateKeeper>();
            containerRegistry.RegisterSingleton<ILicenseService, LicenseService>();
            containerRegistry.RegisterSingleton<IGroupService, GroupService>();
            containerRegistry.RegisterSingleton<IStationsService, StationsService>();
            containerRegistry.RegisterSingleton<IExchangeService, ExchangeService>();
            containerRegistry.RegisterSingleton<IDialogServiceExt, DialogServiceExt>();
            containerRegistry.RegisterSingleton<IUpdatesProvider, UpdatesProvider>();
            // Plain Register rather than RegisterSingleton, so each resolve builds a new view
            // source.
            containerRegistry.Register<IWorkstationsListViewSource, WorkstationsListViewSource>();
            RegisterSettingSections(containerRegistry);
            RegisterStationsSections(containerRegistry);
            containerRegistry.RegisterForNavigation<DesktopsList>("DesktopsRegion");
            containerRegistry.RegisterForNavigation<StationsManagement>("StationsManagement");
            containerRegistry.RegisterForNavigation<Views.Settings>("SettingsRegion");
            containerRegistry.RegisterForNavigation<RemoteScreenView>("RemoteScreenView");
            containerRegistry.RegisterForNavigation<NotRegisteredStubView>("NotRegisteredStubView");
            containerRegistry.RegisterDialog<NotificationDialog, NotificationDialogViewModel>("NotificationDialog");
            // Placed after the ILoggerFactory registration, because CreateLocalLogger resolves
            // that factory from the same container.
            _localLogger = CreateLocalLogger();
            // Migration runs after the repository and migration types are registered, because it
            // resolves them, and before the region manager is wrapped.
            ProcessMigration();
            SetSafeRegionManager(containerRegistry);
        }

        /// <summary>
        /// Without a usable licence the settings open at the licence section.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (!CheckLicense())
            {
                // IRegionManager is resolved here after RegisterTypes replaced it, so this
                // navigation of the ShellTabs region goes through the SafeRegionManager wrapper
                // and passes the section name as a navigation parameter.
                Container.Resolve<IRegionManager>().RequestNavigate("ShellTabs", "SettingsRegion",
                    new NavigationParameters { { "SectionName", "License Key" } });
            }
        }

        #endregion
        
        #region PrivateMembers

        /// <summary>
        /// Static NLog logger, usable in OnStartup before the container and the local logger exist.
        /// </summary>
        private static readonly ILogger Logger;
        /// <summary>
        /// Created in OnStartup before base.OnStartup, which in Prism runs RegisterTypes, so
        /// ProcessMigration can already show an error window with it.
        /// </summary>
        private static GlobalExceptionHandler _globalExceptionHandler;
        // Логгер приложения
        private IAppLogger _localLogger;
        /// <summary>
        /// Theme currently applied, kept so the settings handler reapplies dictionaries only when
        /// the flag really changes.
        /// </summary>
        private bool _nightMode = false;
        
        #endregion

        static App()
        {
            // Runs before any instance is built, so logging is configured before the first App log
            // line.
            Logger = LogManager.GetLogger("App");
            SetupLogging();
        }
        
        #region PrivateMethods

        private static void SetupLogging()
        {
            LogManager.Configuration = LoggerProvider.GetDefaultConfiguration();
        }

        protected override void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors)
        {
            base.ConfigureDefaultRegionBehaviors(regionBehaviors);
            // Регистрируем поведение для очистки закрытых регионов
            regionBehaviors.AddIfMissing("DisposeClosedViewsBehavior", typeof(DisposeClosedViewsBehavior));
        }

        private IAppLogger CreateLocalLogger()
        {
            // Requires ILoggerFactory to be registered already, since it resolves from the
            // container during RegisterTypes.
            var logFactory = Container.Resolve<ILoggerFactory>();
            return logFactory.GetLogger("App");
        }
        
        /// <summary>
        /// Логирует состояние приложения и пользовательских настроек в трейс
        /// </summary>
        /// <param name="forced">Принудительное выполнение</param>
        private void AppStateLog(bool forced = false)
        {
            // Before CreateLocalLogger has run there is no logger, so nothing is logged and the
            // container is not touched.
            if (_localLogger == null) return;
            AppSettingsLog(forced);
            // The visual state and station list are logged only when app tracing is on, unless the
            // call is forced.
            if (_localLogger.IsAppTraceEnabled() || forced)
            {
                VisualKeeperLog(forced);
            }
        }

        private void AppSettingsLog(bool forced)
        {
            var appSettingsRepo = Container.Resolve<ISingleEntryRepository<AppSettings>>();
            
            // The forced flag is passed on to GetData. A null from the serializer is logged as an
            // empty string.
            var appSettingsJson = JsonSerializer.Serialize(appSettingsRepo.GetData(forced));
            _localLogger?.Info("DB Application settings:", forcedLog: forced);
            _localLogger?.Info(appSettingsJson ?? "", forcedLog: forced);
        }

        private void VisualKeeperLog(bool forced)
        {
            var apKeeper = Container.Resolve<IApplicationStateKeeper>();
            // When forced, the keeper's cache is cleared first, so CurrentState is built again
            // rather than taken from the cache.
            if (forced) apKeeper.ResetCache();
            var apVisJson = JsonSerializer.Serialize(apKeeper.CurrentState);
            _localLogger?.Trace("DB Application visual state:", forcedLog: forced);
            _localLogger?.Trace(apVisJson ?? "", forcedLog: forced);
            var stationsRepo = Container.Resolve<IStationsRepository>();
            var stations = stationsRepo.GetAll();
            var stationsCount = stations.Count;
            var enabledStationsCount = stations.Count(s => s.Enabled);
            // Enabled count comes first: 3 enabled of 5 stations logs "3/5".
            _localLogger?.Trace($"DB Stations count: {enabledStationsCount}/{stationsCount} (enabled/total):", forcedLog: forced);
            // The doubled braces are literal braces, so two stations log as "{a, b}" with each
            // station's ToTrace text, and a null trace becomes empty.
            _localLogger?.Trace($"{{{string.Join(", ", stations.Select(s => s.ToTrace() ?? ""))}}}", forcedLog: forced);
        }

        /// <summary>
        /// Called after a migration touched the data, so the singleton settings repository and
        /// state keeper drop copies cached before it.
        /// </summary>
        private void ResetAppStateCache()
        {
            _localLogger?.Trace("Reset application state cache");
            var appSettingsRepo = Container.Resolve<ISingleEntryRepository<AppSettings>>();
            appSettingsRepo.ResetCache();
            var appStateKeeper = Container.Resolve<IApplicationStateKeeper>();
            appStateKeeper.ResetCache();
        }

        private void CreateMigrationContext(IContainerRegistry containerRegistry)
        {
            // A Unity factory registration, so DbProvider.Get() is called whenever a
            // MigrationContext is built rather than once at registration.
            containerRegistry.GetContainer().RegisterFactory<MigrationContext>(_ =>
            {
                return new MigrationContext
                {
                    Database = DbProvider.Get()
                };
            });
        }

        /// <summary>
        /// Заменяет менеджер регионов Prism на безопасный, 
        /// берется существующий менеджер и извлекаются все регионы, 
        /// далее создается безопасный менеджер с этими регионами, 
        /// и менеджер Prism заменяется на безопасный через регистрацию экземпляра
        /// </summary>
        /// <param name="containerRegistry">Контейнер регистрации</param>
        private void SetSafeRegionManager(IContainerRegistry containerRegistry)
        {
            // This resolves the region manager Prism already registered. The wrapper takes it as
            // its inner manager together with the licence service and logger factory.
            var regionManager = Container.Resolve<IRegionManager>();
            var licenseService = Container.Resolve<ILicenseService>();
            var loggerFactory = Container.Resolve<ILoggerFactory>();
            var safeRegionManager = new SafeRegionManager(regionManager, licenseService, loggerFactory);
            // The instance registration overrides the earlier IRegionManager mapping, so later
            // resolves, including the shell's, get the wrapper.
            containerRegistry.RegisterInstance(typeof(IRegionManager), safeRegionManager);
        }
        
        private static void RegisterSingleEntryRepos(IContainerRegistry containerRegistry)
        {
            // Singletons, so every consumer of one entry type shares one repository and one
            // ResetCache call affects them all.
            containerRegistry.RegisterSingleton<ISingleEntryRepository<VersionData>, SingleEntryRepository<VersionData>>();
            containerRegistry.RegisterSingleton<ISingleEntryRepository<AppSettings>, SingleEntryRepository<AppSettings>>();
            containerRegistry.RegisterSingleton<ISingleEntryRepository<LicenseString>, SingleEntryRepository<LicenseString>>();
            containerRegistry.RegisterSingleton<ISingleEntryRepository<ApplicationState>, SingleEntryRepository<ApplicationState>>();
        }

        private static void RegisterSettingSections(IContainerRegistry containerRegistry)
        {
            // Each section is registered under its own class name for the same interface, so they
            // can coexist and be resolved individually or together.
            containerRegistry.RegisterSingleton<ISideSectionViewModel, CommonSettingsSectionViewModel>(nameof(CommonSettingsSectionViewModel));
            containerRegistry.RegisterSingleton<ISideSectionViewModel, UserInterfaceSectionViewModel>(nameof(UserInterfaceSectionViewModel));
            containerRegistry.RegisterSingleton<ISideSectionViewModel, SecuritySectionViewModel>(nameof(SecuritySectionViewModel));
            containerRegistry.RegisterSingleton<ISideSectionViewModel, DisplaySectionViewModel>(nameof(DisplaySectionViewModel));
            containerRegistry.RegisterSingleton<ISideSectionViewModel, ConnectionSectionViewModel>(nameof(ConnectionSectionViewModel));
            containerRegistry.RegisterSingleton<ISideSectionViewModel, LicenseKeySectionViewModel>(nameof(LicenseKeySectionViewModel));
            containerRegistry.RegisterSingleton<ISideSectionViewModel, AboutSectionViewModel>(nameof(AboutSectionViewModel));
        }
        
        private static void RegisterStationsSections(IContainerRegistry containerRegistry)
        {
            // Both stations tab sections are registered under their class names for the same
            // interface, like the settings sections.
            containerRegistry.RegisterSingleton<IStationsTabSection, StationsViewModel>(nameof(StationsViewModel));
            containerRegistry.RegisterSingleton<IStationsTabSection, GroupsViewModel>(nameof(GroupsViewModel));
        }

        private bool CheckLicense()
        {
            _localLogger?.Info("Checking license");
            var licenseService = Container.Resolve<ILicenseService>();
            // The licence counts as valid whenever its info is not restricted, and a false result
            // sends OnInitialized to the licence section.
            return !licenseService.LicenseInfo.IsRestricted;
        }

        private void ProcessMigration()
        {
            _localLogger?.Info("Checking migration state");
            var versionsInfoProvider = Container.Resolve<IVersionsInfoProvider>();
            var migrationService = Container.Resolve<IMigrationService>();
            // AppStateLog is handed to the migration service as a callback.
            var result = migrationService.ApplyMigrations(AppStateLog);
            // Any outcome other than AlreadyApplied means the data may have changed, including a
            // failed run, so caches are dropped and state is logged with forced output.
            if (result != MigrationResult.AlreadyApplied)
            {
                ResetAppStateCache();
                AppStateLog(true);
            }

            // The error window is shown after the forced log, so the log holds the state at the
            // time of the failure.
            if (result == MigrationResult.Error)
            {
                var exception = new Exception("An error occurred during the update. Please contact support.");
                // The null-conditional call skips the window if the handler has not been created.
                _globalExceptionHandler?.ShowExceptionWindow(exception, "MightyViewer Migration Error");
            }
        }

        #endregion

        #region ProtectedMethods

        protected override void OnStartup(StartupEventArgs e)
        {
            Logger.Info("Starting application");
            _globalExceptionHandler = new GlobalExceptionHandler(this, Logger);
            base.OnStartup(e);
            Logger.Info("OnStartup is processed. Starting application state keeper");
            var applicationStateKeeper = Container.Resolve<IApplicationStateKeeper>();
            // Runs after base.OnStartup, when the container is built.
            applicationStateKeeper.StartKeeper();
            //Установить флаг _nightMode
            var appSettingsRepo = Container.Resolve<ISingleEntryRepository<AppSettings>>();
            var settings = appSettingsRepo.GetData();
            var nightMode = settings.IsNightModeEnabled;
            _nightMode = nightMode;
            SetThemeDictionaries(nightMode);
            // PropertyChanged fires for any settings property. The comparison with _nightMode
            // keeps unrelated changes from reloading the theme dictionary.
            settings.PropertyChanged += (_, _) =>
            {
                var v = settings.IsNightModeEnabled;
                if (v == _nightMode) return;
                _nightMode = v;
                SetThemeDictionaries(v);
            };
        }
        #endregion

        #region ProtectedMethods

        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Info("Closing application");
            var applicationStateKeeper = Container.Resolve<IApplicationStateKeeper>();
            // The state is backed up and logged before the container is disposed, because both
            // steps resolve services from it.
            applicationStateKeeper.BackupState();
            AppStateLog();
            Container.GetContainer().Dispose();
            // base.OnExit runs only after the container is disposed.
            base.OnExit(e);
            Logger.Info("OnExit is processed");
        }

        #endregion

        #region PrivateMethods

        private void OnThemeChanged(object? sender, bool e)
        {
            SetThemeDictionaries(e);
        }

        private void SetThemeDictionaries(bool nightMode = false)
        {
            var themeDictionaryPath = "pack://application:,,,/GlavSoft.UI.WPF;component/Resources/LightTheme.xaml";
            if (nightMode)
            {
                themeDictionaryPath = "pack://application:,,,/GlavSoft.UI.WPF;component/Resources/DarkTheme.xaml";
            }
            // Only the first merged dictionary is replaced, so the application's resources must
            // keep the theme dictionary at index 0.
            Current.Resources.MergedDictionaries[0].Source = new Uri(themeDictionaryPath, UriKind.RelativeOrAbsolute);
        }

        #endregion
    }
}
