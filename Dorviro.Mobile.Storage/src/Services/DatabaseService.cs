/*
 * Owns the SQLite connection used across the app. The constructor opens dorviro.db under the
 * configured storage path and creates a table for each entity model. This happens before any
 * repository can be handed out. GetRepository builds a repository around this connection, and the
 * repository takes the file path from it to open its own asynchronous connection. Dispose closes
 * only the connection held here.
 */
using System;
using System.IO;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Storage.Core.Repositories;
using Dorviro.Mobile.Storage.Core.Services;
using Dorviro.Mobile.Storage.Repositories;
using SQLite;

namespace Dorviro.Mobile.Storage.Services
{
    public class DatabaseService : IDatabaseService, IDisposable
    {
        private readonly SQLiteConnection _sqliteConnection;

        public DatabaseService(Dorviro.Mobile.Core.Services.IConfigurationService configurationService)
        {
            // The true flag stores DateTime values as ticks, the same setting the repository
            // connections use, so every connection reads dates in one format.
            _sqliteConnection = new SQLiteConnection(Path.Combine(configurationService.StoragePath, "dorviro.db"), true);
            
            // Schema creation runs inside the constructor so that every table exists before a
            // caller can reach GetRepository.
            InitializeSchema();
        }

        private void InitializeSchema()
        {
            // CreateTable creates a table that is missing and keeps an existing table with its
            // rows, so this runs safely on every start.
            _sqliteConnection.CreateTable<UserIdentity>();
            _sqliteConnection.CreateTable<SyncDate>();
            _sqliteConnection.CreateTable<Currency>();
            _sqliteConnection.CreateTable<Template>();
            _sqliteConnection.CreateTable<GeneralSettings>();
            _sqliteConnection.CreateTable<Agency>();
            _sqliteConnection.CreateTable<Municipality>();
            _sqliteConnection.CreateTable<AccountClassification>();
            _sqliteConnection.CreateTable<Account>();
            _sqliteConnection.CreateTable<ActivityType>();
            _sqliteConnection.CreateTable<Brand>();
            _sqliteConnection.CreateTable<SubBrand>();
            _sqliteConnection.CreateTable<ProductCategory>();
            _sqliteConnection.CreateTable<Product>();
            _sqliteConnection.CreateTable<ConfigurableFields>();
            _sqliteConnection.CreateTable<Content>();
            _sqliteConnection.CreateTable<DynamicQuestionary>();
            _sqliteConnection.CreateTable<Incentive>();
            _sqliteConnection.CreateTable<IncentiveRule>();
            _sqliteConnection.CreateTable<IncentiveRule>();
            _sqliteConnection.CreateTable<AmbassadorRoute>();
            _sqliteConnection.CreateTable<SwitchBoardMatrix>();
            _sqliteConnection.CreateTable<InterfaceField>();
            _sqliteConnection.CreateTable<AmbassadorAccount>();
            _sqliteConnection.CreateTable<Question>();
            _sqliteConnection.CreateTable<QuestionsValues>();
            _sqliteConnection.CreateTable<QuestionAnswer>();
            _sqliteConnection.CreateTable<StockAnalysis>();
            _sqliteConnection.CreateTable<Game>();
            _sqliteConnection.CreateTable<ProductCriteria>();
            _sqliteConnection.CreateTable<Activity>();
            _sqliteConnection.CreateTable<Survey>();
            _sqliteConnection.CreateTable<Region>();
            _sqliteConnection.CreateTable<DistributionChannels>();
            _sqliteConnection.CreateTable<PageConfiguration>();
            _sqliteConnection.CreateTable<PageQuestion>();
            _sqliteConnection.CreateTable<PageValue>();
            _sqliteConnection.CreateTable<CountryPhoneCode>();
            _sqliteConnection.CreateTable<SurveyLog>();
            _sqliteConnection.CreateTable<QuestionTypes>();
            _sqliteConnection.CreateTable<CountryCode>();
            _sqliteConnection.CreateTable<OTP>();
            _sqliteConnection.CreateTable<OTPConfiguration>();
        }

        public IRepository<TEntity> GetRepository<TEntity>()
            where TEntity : class, new()
        {
            // Each call returns a new repository object, and nothing is cached between calls.
            return new SqliteRepository<TEntity>(_sqliteConnection);
        }

        public void Dispose()
        {
            // Closes the connection held here. A repository handed out earlier keeps its own
            // asynchronous connection to the file.
            _sqliteConnection.Dispose();
        }
    }
}
