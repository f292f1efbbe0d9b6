using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Resto.Front.Api.Devices;
using Resto.Front.Api.MivoFen.DAL.Models;
using Resto.Front.Api.MivoFen.VGFiscalRegister.Factory;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.SqlServerCompact;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reactive.Disposables;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Resto.Front.Api.MivoFen.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed class CacheRegisterStates : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.CacheRegisterStates",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Session = c.Int(nullable: false),
                        Cache = c.Decimal(nullable: false, precision: 18, scale: 2),
                        TotalIncome = c.Decimal(nullable: false, precision: 18, scale: 2),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.CacheRegisterStates");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202507151258054_CacheRegisterStates"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(CacheRegisterStates));
    }

    internal sealed class Configuration : DbMigrationsConfiguration<Resto.Front.Api.MivoFen.DAL.PluginDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            ContextKey = "Resto.Front.Api.MivoFen.DAL.PluginDbContext";
        }

        protected override void Seed(Resto.Front.Api.MivoFen.DAL.PluginDbContext context)
        {
        }
    }
}

namespace Resto.Front.Api.MivoFen.Extensions
{
    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    internal static class ExceptionExtension
    {
        private static void RethrowExceptionToMainThread(AggregateException aggregateException)
        {
            if (aggregateException == null)
            {
                return;
            }
            
            var base_exception = aggregateException.GetBaseException();
            var exception = ExceptionDispatchInfo.Capture(base_exception);
            VGEfiskalMain.MainSynchronizationContext.Post(ex => ((ExceptionDispatchInfo)ex).Throw(), exception);
        }

        internal static void RethrowExceptionToMainThread(this Task task)
        {
            task.ContinueWith
            (
                failedTask => RethrowExceptionToMainThread(failedTask.Exception),
                TaskContinuationOptions.OnlyOnFaulted
            );
        }
    }
}

namespace Resto.Front.Api.MivoFen.Extensions
{
    internal static class PluginLog
    {
        private static readonly Newtonsoft.Json.JsonSerializerSettings _jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented,
            Converters = new List<JsonConverter>(1) { new Newtonsoft.Json.Converters.StringEnumConverter() }
        };

        public static void StartMethod(this ILog log, 
                                       [CallerMemberName] string functionName = "",
                                       [CallerLineNumber] long lineNumber = 0,
                                       [CallerFilePath] string filename = "")
        {
            log.DebugInfo("Start", null, functionName, lineNumber, filename);
        }

        public static void FinishMethod(this ILog log, 
                                        [CallerMemberName] string functionName = "",
                                        [CallerLineNumber] long lineNumber = 0,
                                        [CallerFilePath] string filename = "")
        {
            log.DebugInfo("Finish", null, functionName, lineNumber, filename);
        }

        public static void DebugInfo(this ILog log, 
                                     string text = "", 
                                     object data = null, 
                                     [CallerMemberName] string functionName = "",
                                     [CallerLineNumber] long lineNumber = 0,
                                     [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Info);
        }

        public static void DebugWarn(this ILog log, 
                                     string text = "", 
                                     object data = null, 
                                     [CallerMemberName] string functionName = "",
                                     [CallerLineNumber] long lineNumber = 0,
                                     [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ":" + Serialize(data), log.Warn);
        }

        public static void DebugError(this ILog log, 
                                      string text, 
                                      Exception ex, 
                                      [CallerMemberName] string functionName = "",
                                      [CallerLineNumber] long lineNumber = 0, 
                                      [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), text + ": ERROR: " + ex.Message + Environment.NewLine + ex.InnerException?.Message + Environment.NewLine + " StackTrace: " + ex?.StackTrace, log.Error);
        }

        public static void DebugError(this ILog log, 
                                      string errorText = "", 
                                      object data = null, 
                                      [CallerMemberName] string functionName = "",
                                      [CallerLineNumber] long lineNumber = 0, 
                                      [CallerFilePath] string filename = "")
        {
            LogMessage(BaseMessage(functionName, lineNumber, filename), errorText + ": ERROR: " + errorText + ":" + Serialize(data), log.Error);
        }

        private static string Serialize(object data)
        {
            return data == null ? string.Empty : "\n" + JsonConvert.SerializeObject(data, _jsonSerializerSettings);
        }

        private static void LogMessage(string baseMessage, string content, Action<string> logMethod)
        {
            logMethod?.Invoke(baseMessage + " :: " + content);
        }

        private static string BaseMessage(string functionName, long lineNumber, string filename)
        {
            return string.Format("(File: {0}, line: {1}), Function :: {2}", Path.GetFileName(filename), lineNumber, functionName);
        }
    }
}

namespace Resto.Front.Api.MivoFen.Extensions
{
    internal static class StringExtensions
    {
        internal static TResponse TryDeserialize<TResponse>(this string jsonString) where TResponse : class
        {
            try
            {
                return JsonConvert.DeserializeObject<TResponse>(jsonString);
            }
            catch (Exception ex)
            {
                PluginLog.DebugError(PluginContext.Log, "TryDeserialize :: " + ex.Message, ex);
                throw;
            }
        }
    }
}

namespace Resto.Front.Api.MivoFen.Extensions
{
    internal static class SubscriptionExtention
    {
        private static readonly IOperationService operationService = PluginContext.Operations;
        private static readonly INotificationService notificationService = PluginContext.Notifications;

        internal static void Subscribe(this CompositeDisposable subscriptions)
        {
            subscriptions.Add(DIContainer.Instance);
            subscriptions.Add(notificationService.CurrentCultureChanged.Subscribe(x => ReinitializeCultureSubscribe(x.Item1, x.Item2)));

            var serviceProvider = DIContainer.Instance.ServiceHost.Services;
            subscriptions.Add(operationService.RegisterCashRegisterFactory(serviceProvider.GetService<IVGFRFactory>()));
            subscriptions.Add(operationService.RegisterChequeTaskProcessor(serviceProvider.GetService<IChequeTaskProcessor>()));
        }

        private static void ReinitializeCultureSubscribe(CultureInfo culture = null, CultureInfo uiCulture = null)
        {
            if (culture == null && uiCulture == null)
            {
                var settings = operationService.GetHostTerminalSettings();
                culture = settings.Culture;
                uiCulture = settings.UICulture;
            }
            
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        }

        internal static void Unsubscribe(this CompositeDisposable subscriptions)
        {
            subscriptions.Dispose();
        }
    }
}

namespace Resto.Front.Api.MivoFen.DAL
{
    [DbConfigurationType(typeof(DBContextConfig))]
    internal class PluginDbContext : DbContext
    {
        #region private members
        private const string ConnectionStringFormat = @"Persist Security Info = False; Data Source = {0}; File Mode = 'Read Write'; Max Database Size = 2048; SSCE:Default Lock Timeout=300000; Flush interval = 1";
        private static string _storageFolderPath = null;

        private static string ConnectionString => string.Format(ConnectionStringFormat, DatabaseFileFullPath);
        private static string DatabaseFileFullPath => Path.Combine(StorageFolderPath, DbFileName);
        private static string StorageFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(_storageFolderPath))
                {
                    _storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
                }
                
                Directory.CreateDirectory(_storageFolderPath);
                return _storageFolderPath;
            }
        }
        private static string SubFolderName => typeof(PluginDbContext).Assembly.GetName().Name;
        private static string DbFileName => Assembly.GetExecutingAssembly().GetName().Name + ".sdf";
        private static string RootFolderName => PluginContext.Integration.GetDataStorageDirectoryPath();
        #endregion
        
        public DbSet<CacheRegisterState> CacheRegisterStates { get; set; }

        public PluginDbContext() : base(ConnectionString)
        {
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<PluginDbContext, Migrations.Configuration>());
            Database.CreateIfNotExists();
        }
    }
    
    internal class DBContextConfig : DbConfiguration
    {
        public DBContextConfig()
        {
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
        }
    }
}

namespace Resto.Front.Api.MivoFen.DAL.Models
{
    internal class CacheRegisterState
    {
        [Key]
        public int Id { get; set; }
        public int Session { get; set; }
        public decimal Cache { get; set; }
        public decimal TotalIncome { get; set; }
    }
}

namespace Resto.Front.Api.MivoFen.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    internal sealed class BuildDateTimeAttribute : Attribute
    {
        private readonly string _date;

        public DateTime BuildDateTime => DateTime.ParseExact(_date, "dd.MM.yyyy", new CultureInfo("ru-Ru"));

        public BuildDateTimeAttribute(string buildDateTime)
        {
            _date = buildDateTime;
        }
    }
}
